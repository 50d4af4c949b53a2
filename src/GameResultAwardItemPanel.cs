/*
 * Modal panel that shows one unlocked or awarded item. OnEnable resets the backdrop to 30% black
 * and Update darkens it to 0.85. LoadUnlockItem or LoadAwardItem sets the title and count, fills
 * the icon and text from the static item table, then runs ShowProcess to reveal the parts in turn.
 * OnReturnBtn deactivates the panel; GS_Result polls for that to move on to the next panel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using StaticData.Data;
using StaticData;

public class GameResultAwardItemPanel : MonoBehaviour
{
    public Image m_BlackBg;
    public GameObject m_AwardTitle;
    public GameObject m_UnlockTitle;
    public Image m_ItemIcon;
    public Text m_ItemCont;
    public GameObject[] m_Glows;
    public GameObject m_TextBg;
    public Text m_Text;
    public GameObject m_ReturnBtn;

    private Color mBlackColor;
	// Use this for initialization
	void Start()
    {
	
	}

    void OnEnable()
    {
        mBlackColor = Color.black;
        mBlackColor.a = 0.3f;
        m_BlackBg.color = mBlackColor;
    }

	// Update is called once per frame
	void Update ()
    {
        // At 3 per second, alpha goes from 0.3 to about 0.85 in roughly 0.18 s, each time the
        // panel is enabled.
        if (mBlackColor.a < 0.85f)
        {
            mBlackColor.a += 3 * Time.deltaTime;
            m_BlackBg.color = mBlackColor;
        }
	}

    public void LoadUnlockItem(ushort itemID)
    {
        m_AwardTitle.SetActive(false);
        m_UnlockTitle.SetActive(true);
        m_ItemCont.gameObject.SetActive(false);
        LoadItemData(itemID);
        StartCoroutine(ShowProcess(m_UnlockTitle));
    }

    public void LoadAwardItem(ushort itemID)
    {
        m_AwardTitle.SetActive(true);
        m_UnlockTitle.SetActive(false);
        m_ItemCont.gameObject.SetActive(true);
        m_ItemCont.text = GameLogic.mInstance.mAwardItemCount.ToString();
        LoadItemData(itemID);
        StartCoroutine(ShowProcess(m_AwardTitle));
    }

    void LoadItemData(ushort itemID)
    {
        // An unknown item id hides the icon and leaves the text from the previous item.
        if (!StaticData.StaticDataMgr.mInstance.mItemDataMap.ContainsKey(itemID))
        {
            m_ItemIcon.gameObject.SetActive(false);
            return;
        }

        ItemData itemData = StaticData.StaticDataMgr.mInstance.mItemDataMap[itemID];
        m_ItemIcon.gameObject.SetActive(true);
        m_ItemIcon.sprite = ItemMgr.GetItemBigIcon(itemID);
        m_ItemIcon.SetNativeSize();

        string text = string.Empty;
        // Unity rich text: the name is shown large and yellow on its own line, with the
        // description under it.
        text += "<size=30><color=yellow>" + StaticData.StringMgr.Get(itemData.mDispName) + "</color></size>\n";
        text += StaticData.StringMgr.Get(itemData.mDesc);
        m_Text.text = text;
    }

    public void OnReturnBtn()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides every part, then reveals the title, the glows and icon, the text background, and
    /// finally the return button, about 0.5 s in all.
    /// </summary>
    IEnumerator ShowProcess(GameObject title)
    {
        title.SetActive(false);
        foreach (GameObject glow in m_Glows)
        {
            glow.SetActive(false);
        }
        m_ItemIcon.gameObject.SetActive(false);
        m_TextBg.SetActive(false);
        m_ReturnBtn.SetActive(false);

        yield return new WaitForSeconds(0.1f);
        title.SetActive(true);

        yield return new WaitForSeconds(0.1f);
        foreach (GameObject glow in m_Glows)
        {
            glow.SetActive(true);
        }
        m_ItemIcon.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.15f);
        m_TextBg.SetActive(true);

        yield return new WaitForSeconds(0.15f);
        m_ReturnBtn.SetActive(true);
    }
}
