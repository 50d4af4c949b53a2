/*
 * Animates a fan of submenu buttons that fold into, and spread out from, the position of the last
 * button in the array. Start records each button's layout position and hides them all.
 * ToggleSubmenu then alternates between the show and hide coroutines and flips the visibility
 * flag. The array must hold at least one button, because both coroutines index its last element.
 */
using UnityEngine;
using System.Collections;

public class GameMenuBtn : MonoBehaviour {

    public GameObject[] m_SubMenuBtns;

    Vector3[] mSubMenuBtnInitPosList;

    bool mSubMenuVisible = false;

	// Use this for initialization
	void Start ()
    {
        mSubMenuBtnInitPosList = new Vector3[m_SubMenuBtns.Length];
        for (int i = 0; i < mSubMenuBtnInitPosList.Length; ++i)
        {
            // Home positions are captured before hiding so that ShowShootingBtns has targets to
            // tween back to.
            mSubMenuBtnInitPosList[i] = m_SubMenuBtns[i].transform.position;
            m_SubMenuBtns[i].SetActive(false);
        }

        mSubMenuVisible = false;
	}

    public void ToggleSubmenu()
    {
        // Cancels a pending hide coroutine so its delayed deactivation cannot switch buttons off
        // after a show starts.
        StopAllCoroutines();
        if (mSubMenuVisible)
        {
            StartCoroutine(HideSubMenuBtns());
        }
        else 
        { 
            StartCoroutine(ShowSubMenuBtns());
        }
        mSubMenuVisible = !mSubMenuVisible;
    }

    IEnumerator HideSubMenuBtns()
    {
        GameObject lastBtn = m_SubMenuBtns[m_SubMenuBtns.Length - 1];

        float moveTime = 0.1f;

        // The last button is the anchor and stays put; each other button departs 0.05 s after the
        // one before it.
        for (int i = 0; i < m_SubMenuBtns.Length - 1; ++i)
        {
            GameObject go = m_SubMenuBtns[i];
            iTween.MoveTo(go, iTween.Hash("position", lastBtn.transform.position,
                                        "time", moveTime,
                                        "delay", moveTime * 0.5f * i,
                                        "easetype", iTween.EaseType.easeInBack));
        }

        // The wait covers the stagger plus one move. With 4 buttons it is 0.3 s, while the last
        // tween (i = 2) starts at 0.1 s and ends at 0.2 s.
        yield return new WaitForSeconds(m_SubMenuBtns.Length * moveTime * 0.5f + moveTime);
        foreach (GameObject go in m_SubMenuBtns)
        {
            go.SetActive(false);
        }
    }

    IEnumerator ShowSubMenuBtns()
    {
        GameObject lastBtn = m_SubMenuBtns[m_SubMenuBtns.Length - 1];

        float moveTime = 0.1f;

        for (int i = 0; i < m_SubMenuBtns.Length; ++i)
        {
            GameObject go = m_SubMenuBtns[i];
            go.SetActive(true);
            // Every button starts stacked on the anchor, and the anchor itself skips the tween.
            go.transform.position = lastBtn.transform.position;

            if (i == m_SubMenuBtns.Length - 1)
            {
                continue;
            }
            iTween.MoveTo(go, iTween.Hash("position", mSubMenuBtnInitPosList[i],
                                        "time", moveTime,
                                        "delay", moveTime * 0.5f * (m_SubMenuBtns.Length - i - 1),
                                        "easetype", iTween.EaseType.easeOutBack));
        }

        yield return null;
    }
}
