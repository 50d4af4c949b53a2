namespace StaticData.Data
{
    // A row of Guide.xml.
    public class GuideData
    {
        public string mGuideName;
        public bool mShowOnlyOnce;
        // String id of the text.
        public string mDesc;
        // Guide shown when this one closes; empty for none.
        public string mNextGuideName;
    }
}
