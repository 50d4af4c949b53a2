using System.Collections.Generic;
using StaticData;
using StaticData.Data;

/// <summary>
/// Opens the locks of Lock.xml as the player's stars reach them. Opened locks are kept in
/// CryptoPrefs ("Lock:<id>").
/// </summary>
public static class UnlockMgr
{
    // Fires "LockStateChanged" with the LockData of each lock opened now.
    public static void UpdateLockStates()
    {
        int starCount = GlobalData.StarCount;
        foreach (KeyValuePair<ushort, LockData> itr in StaticDataMgr.mInstance.mLockDataMap)
        {
            if (!IsUnlocked(itr.Key) && starCount >= itr.Value.mNeedStarCount)
            {
                CryptoPrefs.SetBool("Lock:" + itr.Key, true);
                CryptoPrefs.Save();
                EventMgr.FireEvent("LockStateChanged", itr.Value);
            }
        }
    }

    // Lock id 0 means no lock.
    public static bool IsUnlocked(ushort lockId)
    {
        return lockId == 0 || CryptoPrefs.GetBool("Lock:" + lockId, false);
    }

    /// <summary>
    /// The still-locked Level lock with the smallest level in (level, maxLevel], or null.
    /// </summary>
    public static LockData GetNextLevelLockData(ushort level, int maxLevel)
    {
        LockData nextLockData = null;
        foreach (KeyValuePair<ushort, LockData> itr in StaticDataMgr.mInstance.mLockDataMap)
        {
            LockData lockData = itr.Value;
            if (lockData.mLockType != GlobalDefine.ELockType.Level || IsUnlocked(itr.Key))
            {
                continue;
            }
            if (lockData.mLockParam1 > level && lockData.mLockParam1 <= maxLevel
                && (nextLockData == null || lockData.mLockParam1 < nextLockData.mLockParam1))
            {
                nextLockData = lockData;
            }
        }
        return nextLockData;
    }
}
