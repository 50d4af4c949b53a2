/*
 * Holds the runtime state of one owned item, such as its count, cooldown and per-level use count,
 * linked to its static prototype. ItemMgr creates it through InitItem, ticks its timers, and calls
 * OnUseItemBegin on each use.
 */
using UnityEngine;

//-------------------------------------
[System.Serializable]
public class Item
{
    public ushort mItemID;
    public int mItemCnt;
    public float mCDLeft;
    public float mItemEffectTime;
    public int mItemUseCntCurLevel; // record the usage in game of current level

    public StaticData.Data.ItemData mProtoData;

    public void InitItem(ushort itemID)
    {
        mItemID = itemID;
        // When the ID is missing from the static item table, mProtoData stays null and both use
        // hooks return at once.
        mProtoData = null;

        if (StaticData.StaticDataMgr.mInstance.mItemDataMap.ContainsKey(mItemID))
            mProtoData = StaticData.StaticDataMgr.mInstance.mItemDataMap[mItemID];

        mItemCnt = 0;
        mCDLeft = 0;
        mItemEffectTime = 0;

    }

    // use item once
    public void OnUseItemBegin()
    {
        if (mProtoData == null)
            return;

        // The cooldown restarts from the prototype's full time on every use; ItemMgr.Update then
        // counts it down to zero.
        mCDLeft = mProtoData.mCDTime;

        switch (mProtoData.mItemType)
        {
            case GlobalDefine.EItemFunctionType.RotateCenter:
                // The effect time is set to zero for both types, so ItemMgr.Update never reaches
                // OnUseItemEnd for them.
                mItemEffectTime = 0;
                if (GS_Game.mInstance != null)
                    GS_Game.mInstance.SpinWheel();
                break;
            case GlobalDefine.EItemFunctionType.AimingLine:
                mItemEffectTime = 0;

                // The aiming line is turned on only while a game scene instance exists.
                if (GS_Game.mInstance != null)
                    Shooter.SetShootingLineReflection(true);

                break;
        }
    }

    public void OnUseItemEnd()
    {
        if (mProtoData == null)
            return;

        switch (mProtoData.mItemType)
        {
            case GlobalDefine.EItemFunctionType.RotateCenter:
                break;
            case GlobalDefine.EItemFunctionType.AimingLine:

                break;
        }
    }

}
