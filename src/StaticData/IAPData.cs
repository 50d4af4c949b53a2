namespace StaticData.Data
{
    // A row of IAP.xml: a product of the store for one channel.
    public class IAPData
    {
        public string mIAPID;
        // Name the shop buttons use.
        public string mRefName;
        public string mChannel;
        public float mPrice;
        // Item id and count that AddGameItem grants.
        public ushort mParamID;
        public int mParamCount;
        public GlobalDefine.EIAPFunction mIAPFunction;
        public bool mRemoveAd;
    }
}
