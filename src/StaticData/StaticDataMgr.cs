/*
 * Fills in-memory lookup tables from XML text assets under Resources/Data, to be read through
 * mInstance once LoadData has run. LoadData clears every table first, then fills Level, Item,
 * Guide, IAP, Lock and String in that order. LoadRows parses each table, and the small Get helpers
 * turn attributes into keys and numbers. A missing attribute reads as an empty string, so numeric,
 * bool and enum parses throw on it. A throw partway leaves the earlier tables filled and the later
 * ones empty.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;
using StaticData.Data;

namespace StaticData
{
    /// <summary>
    /// The data tables of Resources/Data. A table is an XML file whose root holds one Row element
    /// per row, the columns as attributes; ID is the row's key.
    /// </summary>
    public class StaticDataMgr
    {
        /// <summary>
        /// Created with the class; every map stays empty until LoadData runs.
        /// </summary>
        public static StaticDataMgr mInstance = new StaticDataMgr();

        /// <summary>
        /// Keyed by the row's ID attribute, so an ID outside 0..65535 makes GetID throw before the
        /// row is added.
        /// </summary>
        public Dictionary<ushort, LevelData> mLevelDataMap = new Dictionary<ushort, LevelData>();
        public Dictionary<ushort, ItemData> mItemDataMap = new Dictionary<ushort, ItemData>();
        public Dictionary<ushort, GuideData> mGuideDataMap = new Dictionary<ushort, GuideData>();
        public Dictionary<ushort, IAPData> mIAPDataMap = new Dictionary<ushort, IAPData>();
        public Dictionary<ushort, LockData> mLockDataMap = new Dictionary<ushort, LockData>();
        // String id -> text in the current language.
        public Dictionary<string, string> mStringMap = new Dictionary<string, string>();

        public void LoadData()
        {
            // May run again (the map editor reloads), so each table starts empty.
            mLevelDataMap.Clear();
            mItemDataMap.Clear();
            mGuideDataMap.Clear();
            mIAPDataMap.Clear();
            mLockDataMap.Clear();
            mStringMap.Clear();

            foreach (XmlElement row in LoadRows("Level"))
            {
                LevelData data = new LevelData();
                data.mMapName = row.GetAttribute("MapName");
                // e.g. "0.7,0.4,0.1"
                string[] ratios = row.GetAttribute("StarBallCntRatio").Split(',');
                // The loop runs over the fixed three slots, not ratios.Length: "0.7,0.4" throws
                // IndexOutOfRangeException at i = 2, and a fourth value is ignored.
                for (int i = 0; i < data.mStarBallCntRatio.Length; ++i)
                {
                    // The invariant culture keeps "0.7" meaning 0.7 on systems whose decimal
                    // separator is a comma.
                    data.mStarBallCntRatio[i] = float.Parse(ratios[i], CultureInfo.InvariantCulture);
                }
                data.mRotateSpeedRatio = GetFloat(row, "RotateSpeedRatio");
                data.mAddBallCount = GetInt(row, "AddBallCount");
                data.mShootBallCount = GetInt(row, "ShootBallCount");
                data.mBallColorCount = GetInt(row, "BallColorCount");
                mLevelDataMap.Add(GetID(row), data);
            }

            foreach (XmlElement row in LoadRows("Item"))
            {
                ItemData data = new ItemData();
                // Enum.Parse matches member names case-sensitively ("AimingLine"), and an unknown
                // name throws ArgumentException. A numeric string such as "5" is also accepted,
                // giving that value even if no member has it.
                data.mItemType = Enum.Parse<GlobalDefine.EItemFunctionType>(row.GetAttribute("ItemType"));
                data.mCDTime = GetFloat(row, "CDTime");
                data.mMaxUseCntPerLevel = GetInt(row, "MaxUseCntPerLevel");
                data.mDispName = row.GetAttribute("DispName");
                data.mDesc = row.GetAttribute("Desc");
                mItemDataMap.Add(GetID(row), data);
            }

            foreach (XmlElement row in LoadRows("Guide"))
            {
                GuideData data = new GuideData();
                data.mGuideName = row.GetAttribute("GuideName");
                // bool.Parse accepts "True" or "false" in any case, but throws on "1", "yes" or an
                // empty attribute.
                data.mShowOnlyOnce = bool.Parse(row.GetAttribute("ShowOnlyOnce"));
                data.mDesc = row.GetAttribute("Desc");
                // A missing attribute reads as empty: no next guide.
                data.mNextGuideName = row.GetAttribute("NextGuideName");
                mGuideDataMap.Add(GetID(row), data);
            }

            foreach (XmlElement row in LoadRows("IAP"))
            {
                IAPData data = new IAPData();
                data.mIAPID = row.GetAttribute("IAPID");
                data.mRefName = row.GetAttribute("RefName");
                data.mChannel = row.GetAttribute("Channel");
                data.mPrice = GetFloat(row, "Price");
                data.mParamID = ushort.Parse(row.GetAttribute("ParamID"));
                data.mParamCount = GetInt(row, "ParamCount");
                data.mIAPFunction = Enum.Parse<GlobalDefine.EIAPFunction>(row.GetAttribute("IAPFunction"));
                data.mRemoveAd = bool.Parse(row.GetAttribute("RemoveAd"));
                // Dictionary.Add throws ArgumentException on a repeated ID instead of overwriting,
                // so each table needs unique IDs.
                mIAPDataMap.Add(GetID(row), data);
            }

            foreach (XmlElement row in LoadRows("Lock"))
            {
                LockData data = new LockData();
                data.mLockType = Enum.Parse<GlobalDefine.ELockType>(row.GetAttribute("LockType"));
                data.mLockParam1 = GetInt(row, "LockParam1");
                data.mNeedStarCount = GetInt(row, "NeedStarCount");
                mLockDataMap.Add(GetID(row), data);
            }

            // Each string row has its text in both languages: En and Cn.
            string language = StringMgr.IsChinese ? "Cn" : "En";
            foreach (XmlElement row in LoadRows("String"))
            {
                // Strings are keyed by their ID text, not a number. A row lacking the chosen
                // language's attribute stores an empty string, which StringMgr.Get returns just as
                // it does for an unknown id.
                mStringMap.Add(row.GetAttribute("ID"), row.GetAttribute(language));
            }
        }

        static XmlNodeList LoadRows(string tableName)
        {
            XmlDocument doc = new XmlDocument();
            // Resources.Load gives null for a missing asset, so reading .text then throws
            // NullReferenceException.
            doc.LoadXml(Resources.Load<TextAsset>("Data/" + tableName).text);
            // GetElementsByTagName searches all descendants, so Row elements nested at any depth
            // under the root are counted.
            return doc.DocumentElement.GetElementsByTagName("Row");
        }

        static ushort GetID(XmlElement row)
        {
            return ushort.Parse(row.GetAttribute("ID"));
        }

        static int GetInt(XmlElement row, string name)
        {
            // An empty or non-integer attribute throws FormatException, and a value past the int
            // range throws OverflowException.
            return int.Parse(row.GetAttribute(name), CultureInfo.InvariantCulture);
        }

        static float GetFloat(XmlElement row, string name)
        {
            return float.Parse(row.GetAttribute(name), CultureInfo.InvariantCulture);
        }
    }
}
