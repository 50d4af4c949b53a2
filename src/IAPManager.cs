using UnityEngine;
using System.Collections.Generic;


public class IAPManager : MonoBehaviour
{
	public static IAPManager mInstance = null;

	public GameObject m_BlackMask;

	/// <summary>
	/// Keyed by mRefName and filled only with entries whose mChannel equals VersionInfo.mCurChannel;
	/// a duplicate ref name within one channel makes Add throw.
	/// </summary>
	private Dictionary<string, StaticData.Data.IAPData> mIapDic = new Dictionary<string, StaticData.Data.IAPData>();
	// Use this for initialization
	void Start ()
	{
		mInstance = this;
		m_BlackMask.SetActive(false);
		EventMgr.AddEventHandler("UpdateProductPrice", UpdateProductPrice);
		// Runs InitIAP 0.1 seconds later instead of inside Start, so mIapDic stays empty until
		// then and GetIAPID and GetIAPData return empty or null during that window.
		Invoke("InitIAP", 0.1f);  // necessary to delays for initialization, since we may disable ad through IAP.

	}

	void InitIAP()
	{
		foreach (KeyValuePair<ushort, StaticData.Data.IAPData> itr in StaticData.StaticDataMgr.mInstance.mIAPDataMap)
		{
			StaticData.Data.IAPData iapData = itr.Value;
			if (iapData.mChannel != VersionInfo.mCurChannel)
				continue;
			
			mIapDic.Add(iapData.mRefName, iapData);

		}
	}

	public static string GetIAPID(string refName)
	{
		if (mInstance == null)
			return string.Empty;

		if (mInstance.mIapDic.ContainsKey(refName))
			return mInstance.mIapDic[refName].mIAPID;
		else
			return string.Empty;
	}

	public static StaticData.Data.IAPData GetIAPData(string refName)
	{
		if (mInstance == null)
			return null;

		if (mInstance.mIapDic.ContainsKey(refName))
			return mInstance.mIapDic[refName];

		return null;
	}

	/// <summary>
	/// Linear scan over the current channel's entries; the first match wins if two entries share an
	/// IAP id.
	/// </summary>
	StaticData.Data.IAPData GetIAPDataByID(string iapID)
	{
		foreach(var itr in mIapDic)
		{
			if (itr.Value.mIAPID == iapID)
				return itr.Value;
		}
		
		return null;
	}

	/// <summary>
	/// With no instance the "IapFailed" event still fires, so listeners waiting on a purchase are
	/// always answered.
	/// </summary>
	public static void BuyIAP(string iapID)
	{
		if(mInstance == null)
		{
			EventMgr.FireEvent("IapFailed", null);
			return;
		}
		
		mInstance._BuyIAP(iapID);
	}

	private void _BuyIAP(string iapID)
	{
		m_BlackMask.SetActive(true);
		IOSIAPPluginUtil.PLBuy(iapID);
	}

	// A shop item has been successfully purchased
	public void OnIAPSucceeded(string iapID)
	{
		m_BlackMask.SetActive(false);
		
		StaticData.Data.IAPData iapData = GetIAPDataByID(iapID);
		if (iapData == null)
		{
			EventMgr.FireEvent("IapFailed", iapID);
			return;
		}
		
		// Only AddGameItem grants anything; any other function type still reaches "IapSuccess"
		// without a grant.
		switch (iapData.mIAPFunction)
		{
			case GlobalDefine.EIAPFunction.AddGameItem:
				ItemMgr.mInstance.AddItem(
							          iapData.mParamID,
							          iapData.mParamCount);
				
				UmengMgr.Pay(
					iapData.mPrice,
					ItemMgr.GetItemNameForAnalyze(iapData.mParamID),
					iapData.mParamCount,
					0, //source
					EUmengPaySource.AppStore_Or_GooglePay
				);
				
				// The ad flag is read only inside the AddGameItem case.
				if (iapData.mRemoveAd)
					AdManager.SetAdOff();
				
				break;
	
		}
			
		EventMgr.FireEvent("IapSuccess", iapID);
	}
	
	// A shop purchased item has failed
	public void OnIAPFailed(string iapID)
	{
		
		m_BlackMask.SetActive(false);
		
		EventMgr.FireEvent("IapFailed", iapID);
		
	}
	
	// Updates item prices
	public void UpdateProductPrice(object param)
	{
		try // Use a try/catch block to handle arbitrary IAP issues out of your control
		{
			// Expects "iapID|price"; a missing part or an unparsable price throws and is logged by
			// the catch, leaving prices unchanged.
			string[] strs = ((string)param).Split("|".ToCharArray());
			string iapID = strs[0];
			// float.Parse follows the current culture, so a "," decimal separator in the incoming
			// text can fail under some locales.
			float price = float.Parse(strs[1]);
			
			// Find item in the shop with matching ID and just update the price
			StaticData.Data.IAPData iapData = GetIAPDataByID(iapID);
			if (iapData != null)
			{
				iapData.mPrice = price;
				EventMgr.FireEvent("ItemPriceUpdated", null);
			}
			else
				Debug.LogError("UpdateProductPrice: iap id not found:" + iapID);
		}
		catch (System.Exception e){
			Debug.LogError(e.ToString());
		}
		
	}


}
