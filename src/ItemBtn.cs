/*
 * Drives an in-game item button. It shows the owned count, counts the cooldown down after a use,
 * and greys the button out when the item is locked or cannot be used. Clicks go to
 * ItemMgr.UseItem. On failure the button opens the shop when the count is zero, or shows a tip
 * when the per-level limit is reached. The count is refreshed on each ItemCountChanged event.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemBtn : MonoBehaviour
{
    public int m_ItemID;
    public ushort m_LockID;
    public Text m_CDText;
    public Text mCountText;
    
    public UseItemTip m_ItemTip;
    
    private bool mIsItemUnlocked = true;
    
    // Use this for initialization
    private Image mItemBtnImage;


    void Start()
    {
	    mItemBtnImage = gameObject.GetComponent<Image>();
		
        m_CDText.gameObject.SetActive(false);
        UpdateCount();
        
        // This runs after UpdateCount, so a locked item ends up grey even if UpdateCount set it to
        // white.
        mIsItemUnlocked = UnlockMgr.IsUnlocked(m_LockID);
        if(!mIsItemUnlocked)
			mItemBtnImage.color = new Color(0.5f, 0.5f, 0.5f);
    }

    void OnEnable()
    {
        EventMgr.AddEventHandler("ItemCountChanged", OnItemCountChanged);
    }

    void OnDisable()
    {
        EventMgr.RemoveEventHandler("ItemCountChanged", OnItemCountChanged);
    }

    // Update is called once per frame
    void Update()
    {
        // The cooldown text is shown only after a successful use, so this per-frame work runs only
        // during a cooldown.
        if (!m_CDText.gameObject.activeInHierarchy)
            return;

        float fCDTime = ItemMgr.mInstance.GetItemCD(m_ItemID);
        if (fCDTime > 0)
        {
            mItemBtnImage.color = new Color(0.5f, 0.5f, 0.5f);
            // The displayed seconds are truncated; for example, 2.7 seconds left shows "2".
            int iTime = (int)fCDTime;
            m_CDText.text = iTime.ToString();
        }
        else
        {
            // When the cooldown is over, the text is hidden again, which stops this work on the
            // next frames.
            m_CDText.gameObject.SetActive(false);
            UpdateCount();
        }
        
        if (mIsItemUnlocked)
        {
            if (ItemMgr.mInstance.CanUseItem((ushort)m_ItemID))
		    {
			    mItemBtnImage.color = Color.white;
		    }
		    else
		    {
			    mItemBtnImage.color = new Color(0.5f, 0.5f, 0.5f);
		    }
	    }
	    else
	    {
		    mItemBtnImage.color = new Color(0.5f, 0.5f, 0.5f);
	    }
	    
	    // Debug mode always shows the button at full colour, whatever the lock or cooldown state.
	    if(DebugMode.IsDebugMode)
			    mItemBtnImage.color = Color.white;
    }

    public void OnItemClicked()
    {
        // Debug mode lets locked items be used.
        if(mIsItemUnlocked || DebugMode.IsDebugMode)
		{
			
	        if (ItemMgr.mInstance.UseItem((ushort)m_ItemID))
	        {
	            m_CDText.gameObject.SetActive(true);
				UpdateCount();
	        }
	        else
	        {
	        	if (ItemMgr.mInstance.GetItemCnt((ushort)m_ItemID) <= 0)
	        	{
					// The shop's first callback refreshes the count, so items bought there show at
					// once.
					ShopMgr.Show(()=>{UpdateCount(); }, ()=>{});
	        	}
	        	else if(ItemMgr.mInstance.IsItemUseLimit((ushort)m_ItemID))
                {
                    if (m_ItemTip != null)
                        m_ItemTip.Show("达到本关最大使用次数提示");
                }
	        }
		}
		else
		{
			if (m_ItemTip != null)
		        m_ItemTip.Show("道具未解锁");
		}

    }


    /// <summary>
    /// The tint follows the same rules as in Update: white only when the item is unlocked and
    /// CanUseItem allows a use.
    /// </summary>
    void UpdateCount()
    {
        int iCount = ItemMgr.mInstance.GetItemCnt(m_ItemID);
        mCountText.text = iCount.ToString();

        if (mIsItemUnlocked)
        {
	        if (ItemMgr.mInstance.CanUseItem((ushort)m_ItemID))
	        {
		        mItemBtnImage.color = Color.white;
	        }
	        else
	        {
		        mItemBtnImage.color = new Color(0.5f, 0.5f, 0.5f);
	        }
        }
        else
        {
	        mItemBtnImage.color = new Color(0.5f, 0.5f, 0.5f);
        }
    }

    public void OnItemCountChanged(object param)
    {
        UpdateCount();
    }

}
