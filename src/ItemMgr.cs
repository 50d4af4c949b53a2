/*
 * Keeps the player's item inventory as Item objects keyed by item ID, and saves it through
 * CryptoPrefs as a list of "id,count" pairs joined by '|'. Update ticks each item's cooldown and
 * effect timer. UseItem checks CanUseItem, counts the use for the current level, lowers the count,
 * starts the effect, saves and reports the use. Per-level use counts go back to zero each time the
 * scene named "Game" loads. Count changes fire ItemCountChanged, which the item buttons listen
 * for. Icons are looked up by ID in an array set in the inspector.
 */
using UnityEngine;
using System.Text;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

//
//-------------------------------------
[System.Serializable]
public class ItemSpriteData
{
	/// <summary>
	/// GetItemBigIcon and GetItemSmallIcon search the array linearly, and the first entry with a
	/// matching ID wins.
	/// </summary>
	public ushort m_ItemID;
	public Sprite m_SmallIcon;
	public Sprite m_BigIcon;	
}

//-------------------------------------
public class ItemMgr : MonoBehaviour
{
    /// <summary>
    /// This is set in Start; the static icon helpers return null until then.
    /// </summary>
    static public ItemMgr mInstance;

    /// <summary>
    /// The map is keyed by int, so ushort IDs passed to the methods convert to it implicitly.
    /// </summary>
    public Dictionary<int, Item> mItemDataMap = new Dictionary<int, Item>();
    
    public ItemSpriteData[] m_ItemSprites;

    // Use this for initialization
    void Start()
    {
        mInstance = this;
        LoadItemData();
    }

	void OnEnable()
	{
		SceneManager.sceneLoaded += OnSceneLoaded;

	}

	void OnDisable()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}
    
    // Update is called once per frame
    void Update()
    {
        foreach (KeyValuePair<int, Item> itr in mItemDataMap)
        {
            if (itr.Value.mCDLeft > 0)
            {
                // Timers are clamped at zero; for example, 0.05 seconds left with a deltaTime of
                // 0.1 becomes 0 instead of -0.05.
                itr.Value.mCDLeft -= Time.deltaTime;
                if (itr.Value.mCDLeft < 0)
                    itr.Value.mCDLeft = 0;
            }

            if (itr.Value.mItemEffectTime > 0)
            {
                itr.Value.mItemEffectTime -= Time.deltaTime;
                // Resetting to zero makes OnUseItemEnd run once per effect, because a zero timer
                // is no longer checked.
                if (itr.Value.mItemEffectTime <= 0)
                {
                    itr.Value.mItemEffectTime = 0;
                    itr.Value.OnUseItemEnd();
                }
            }

        }

    }
    
    public void AddItem(ushort itemID, int count)
    {
        // The first add for an ID creates an entry with a count of zero, and the amount is then
        // added on top.
        if (!mItemDataMap.ContainsKey(itemID))
        {
            var oldItem = new Item();
            oldItem.InitItem(itemID);
            mItemDataMap.Add(itemID, oldItem);
        }
        
        Item curItem = mItemDataMap[itemID];
        curItem.mItemCnt += count;

        // Each call saves the whole map and fires ItemCountChanged, so the buttons and the stored
        // data follow every change.
        SaveItemData();

        EventMgr.FireEvent("ItemCountChanged", null);
    }
    
    void ReduceItemCnt(int itemID, int cnt)
    {
        if (mItemDataMap.ContainsKey(itemID))
        {
            Item curItem = mItemDataMap[itemID];

            // The count never drops below zero; for example, 1 owned minus 3 gives 0.
            if (curItem.mItemCnt >= cnt)
            {
                curItem.mItemCnt -= cnt;
                
            }
            else
            {
            	curItem.mItemCnt = 0;                
            }

        }

        EventMgr.FireEvent("ItemCountChanged", null);
    }
    
    public bool UseItem(ushort itemID)
    {
        if (!CanUseItem(itemID))
            return false;

        // CanUseItem has already confirmed that the entry exists, so this lookup finds it.
        Item curItem = mItemDataMap[itemID];

        curItem.mItemUseCntCurLevel += 1;  // record the usage in game of current level

        // The use is counted before the effect starts, so the per-level limit already includes
        // this use.
        ReduceItemCnt(itemID, 1);

        curItem.OnUseItemBegin();
        
        SaveItemData();
        
        UmengMgr.Use(
			ItemMgr.GetItemNameForAnalyze(itemID), 
			1, 
			0
		);
        
        return true;
    }
    
    /// <summary>
    /// Returns false outside a game, for IDs that are missing from the inventory or the static
    /// table, when none are owned, during a cooldown, or once the per-level cap is reached. For
    /// example, with a cap of 2 and 2 uses this level, it returns false.
    /// </summary>
    public bool CanUseItem(ushort itemID)
    {
        if (GS_Game.mInstance == null) return false;

        if (!mItemDataMap.ContainsKey(itemID))
            return false;

        if (!StaticData.StaticDataMgr.mInstance.mItemDataMap.ContainsKey(itemID))
            return false;

        Item curItem = mItemDataMap[itemID];
        if (curItem.mItemCnt <= 0)
            return false;
        
        if(curItem.mCDLeft > 0)
			return false;
		
		if(curItem.mItemUseCntCurLevel >= curItem.mProtoData.mMaxUseCntPerLevel)
			return false;

        return true;
    }

    /// <summary>
    /// Checks only the per-level cap, without the game and table checks that the next method makes.
    /// </summary>
    public bool IsItemUseLimit(ushort itemID)
    {
    	Item curItem = mItemDataMap[itemID];
    	if(curItem.mItemUseCntCurLevel >= curItem.mProtoData.mMaxUseCntPerLevel)
			return true;
		
		return false;
    	
    }
    
    public bool IsItemUseCountCurLevelReachedLimitation(ushort itemID)
    {
        // Without a game, or for an unknown ID, the limit counts as reached.
        if (GS_Game.mInstance == null) return true;

        if (!mItemDataMap.ContainsKey(itemID))
            return true;

        if (!StaticData.StaticDataMgr.mInstance.mItemDataMap.ContainsKey(itemID))
            return true;

        Item curItem = mItemDataMap[itemID];
        
        if (curItem.mItemUseCntCurLevel >= curItem.mProtoData.mMaxUseCntPerLevel)
            return true;

        return false;
    }

    // fun get
    public float GetItemCD(int itemID)
    {
        // Unknown IDs report a cooldown of 0; GetItemCnt likewise reports a count of 0.
        float fCDTime = 0;
        if (mItemDataMap.ContainsKey(itemID))
        {
            Item item = mItemDataMap[itemID];
            fCDTime = item.mCDLeft;
        }

        return fCDTime;
    }
    
    public int GetItemCnt(int itemID)
    {
        int iCnt = 0;
        if (mItemDataMap.ContainsKey(itemID))
        {
            Item item = mItemDataMap[itemID];
            iCnt = item.mItemCnt;
        }

        return iCnt;
    }

    //--------------------------------load save
    public void LoadItemData()
    {
        mItemDataMap.Clear();

        // An empty saved string means a first run: the player gets 3 Spin and 3 Laser,
        // which AddItem then saves.
        string itemData = CryptoPrefs.GetString("ItemData", string.Empty);
        if (itemData == string.Empty)
        {
        	AddItem(ItemId.Spin, 3);
            AddItem(ItemId.Laser, 3);
            return;
        }
        // For example, "1,3|2,5" adds 3 of item 1 and 5 of item 2. Empty segments are skipped, and
        // each AddItem saves the map again.
        string[] strs = itemData.Split("|".ToCharArray());
        foreach (string str in strs)
        {
            if (str == string.Empty)
                continue;

            string[] strNums = str.Split(",".ToCharArray());

            ushort itemID = ushort.Parse(strNums[0]);
            int itemcnt = int.Parse(strNums[1]);
            AddItem(itemID, itemcnt);
        }
    }
    
    public void SaveItemData()
    {
        string itemData = string.Empty;

        foreach (KeyValuePair<int, Item> itr in mItemDataMap)
        {
            if (itemData != string.Empty)
                itemData += "|";

            // This writes the format that LoadItemData reads back: pairs in the dictionary's
            // order, with no trailing separator.
            itemData += itr.Value.mItemID + "," + itr.Value.mItemCnt;

        }

        CryptoPrefs.SetString("ItemData", itemData);
        CryptoPrefs.Save();
    }

	void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		// Loading the Game scene starts a new level, so the per-level use counts are cleared
		// there.
		if (scene.name == "Game")
		{
			foreach (KeyValuePair<int, Item> itr in mItemDataMap)
			{				
				//item relative
				itr.Value.mItemUseCntCurLevel = 0;
			}
		}
	}
	public static Sprite GetItemBigIcon(ushort itemID)
	{
		if(mInstance == null)
			return null;
		
		Sprite icon = null;
		foreach(ItemSpriteData sprData in mInstance.m_ItemSprites)
		{
			if(sprData.m_ItemID == itemID)
			{
				icon = sprData.m_BigIcon;
				break;
			}
		}
		
		return icon;
	}
	
	public static Sprite GetItemSmallIcon(ushort itemID)
	{
		if(mInstance == null)
			return null;
		
		Sprite icon = null;
		foreach(ItemSpriteData sprData in mInstance.m_ItemSprites)
		{
			if(sprData.m_ItemID == itemID)
			{
				icon = sprData.m_SmallIcon;
				break;
			}
		}
		
		return icon;
	}
	
	
	/// <summary>
	/// Returns the analytics name "Laser" or "Spin" by item type, falls back to the enum name with
	/// a warning for other types, and returns an empty string for IDs missing from the static
	/// table.
	/// </summary>
	public static string GetItemNameForAnalyze(ushort itemID)
	{
		string name = string.Empty;
		
		if(StaticData.StaticDataMgr.mInstance.mItemDataMap.ContainsKey(itemID))
		{
			StaticData.Data.ItemData itemData = StaticData.StaticDataMgr.mInstance.mItemDataMap[itemID];
			switch(itemData.mItemType)
			{
				case GlobalDefine.EItemFunctionType. AimingLine: // 瞄准     A0002
					name = "Laser";
					break;
				case GlobalDefine.EItemFunctionType.RotateCenter: // 旋转整体 A0001
					name = "Spin";
					break;
				default:
					name = itemData.mItemType.ToString();
					Debug.LogWarning("Not set a type name for item" + itemID);
					break;
					
			}
		}
		
		return name;
	}
}
