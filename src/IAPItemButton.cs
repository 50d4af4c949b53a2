/*
 * Shows the price and item count of one configured purchase on a UI button, and starts that
 * purchase when it is clicked. The data comes from IAPManager.GetIAPData by m_IapRefName. The
 * texts are filled in Start and again on each ItemPriceUpdated event, which the button listens for
 * only while it is enabled. SetEnable greys out the button and all its children, and blocks clicks
 * on them.
 */
using UnityEngine;
using UnityEngine.UI;

public class IAPItemButton : MonoBehaviour
{
	[Tooltip("Iap引用名称，查询Iap.xml表")]
	public string m_IapRefName;
    public Text m_ItemCountText;
    public Text m_ItemPriceText;
    
    // Use this for initialization
    void Start()
    {
		RefreshInfo();
    }
    
    
    /// <summary>
    /// Subscribing here and removing the handler in OnDisable means a disabled or destroyed button
    /// gets no price events.
    /// </summary>
    void OnEnable()
    {
    	EventMgr.AddEventHandler("ItemPriceUpdated", OnItemPriceUpdated);
    }
    
    void OnDisable()
	{
		EventMgr.RemoveEventHandler("ItemPriceUpdated", OnItemPriceUpdated);
	}
	
	public void OnClick()
	{
		StaticData.Data.IAPData iapData = IAPManager.GetIAPData(m_IapRefName);
		// Only purchases whose function is AddGameItem are started; for an unknown ref name or any
		// other function the click does nothing.
		if (iapData != null && iapData.mIAPFunction == GlobalDefine.EIAPFunction.AddGameItem)
			IAPManager.BuyIAP(iapData.mIAPID);
	}
	
	public void OnItemPriceUpdated(object param)
	{
		RefreshInfo();
	}
	
	void RefreshInfo()
	{
		StaticData.Data.IAPData iapData = IAPManager.GetIAPData(m_IapRefName);
		// GetIAPData returns null before the manager has filled its table, so the texts keep their
		// previous value until an ItemPriceUpdated event arrives.
		if (iapData == null)
			return;
				
		if (m_ItemPriceText != null)
			m_ItemPriceText.text = iapData.mPrice.ToString();
		
        if (m_ItemCountText != null)
            m_ItemCountText.text = iapData.mParamCount.ToString();
        
    }
    
    public void SetEnable(bool enable)
    {
	    _SetEnable(this.gameObject, enable);    	
		Debug.Log("SetEnable:" + enable);
    }
    
    /// <summary>
    /// Walks the hierarchy depth-first. On each object it sets Button.interactable and tints any
    /// Image or Text white when enabled or to 0.8 grey when disabled.
    /// </summary>
    void _SetEnable(GameObject obj, bool enable)
	{
		Color tintColor = Color.white;
		if (enable)
			tintColor *= 1.0f;
		else
			tintColor *= 0.8f;
		
		var button = obj.GetComponent<Button>();
		if (button != null)
		  button.interactable = enable;
		  
		var image = obj.GetComponent<Image>();
		if (image != null)
		  image.color = tintColor;
	
		var text = obj.GetComponent<Text>();
		if(text)
			text.color = tintColor;
			
		for (int i = 0; i < obj.transform.childCount; ++i)
		{
			Transform child = obj.transform.GetChild (i);
			_SetEnable(child.gameObject, enable);
		}
	}

}
