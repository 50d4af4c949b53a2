using UnityEngine;

namespace StaticData
{
    /// <summary>
    /// Texts of String.xml in the system's language (Chinese or English).
    /// </summary>
    public static class StringMgr
    {
        public static bool IsChinese
        {
            get
            {
                SystemLanguage language = Application.systemLanguage;
                return language == SystemLanguage.Chinese
                    || language == SystemLanguage.ChineseSimplified
                    || language == SystemLanguage.ChineseTraditional;
            }
        }

        // string.Empty for an unknown id.
        public static string Get(string id)
        {
            string text;
            if (StaticDataMgr.mInstance.mStringMap.TryGetValue(id, out text))
            {
                return text;
            }
            return string.Empty;
        }
    }
}
