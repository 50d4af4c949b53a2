namespace StaticData.Data
{
    // A row of Item.xml, keyed by item id.
    public class ItemData
    {
        public GlobalDefine.EItemFunctionType mItemType;
        // Seconds before the item can be used again.
        public float mCDTime;
        public int mMaxUseCntPerLevel;
        // String ids of the name and the description.
        public string mDispName;
        public string mDesc;
    }
}
