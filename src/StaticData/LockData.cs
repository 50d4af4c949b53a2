namespace StaticData.Data
{
    // A row of Lock.xml: opens when the player's stars reach mNeedStarCount.
    public class LockData
    {
        public GlobalDefine.ELockType mLockType;
        // The level number or item id held back.
        public int mLockParam1;
        public int mNeedStarCount;
    }
}
