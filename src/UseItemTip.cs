/*
 * Shows a tip whose background and text fade in, stay about two seconds and fade out. It shows at
 * most m_MaxShowCount times for the component's lifetime. Show sets the text, counts the showing
 * and restarts the fade coroutine. Hide, which also runs on each enable, stops the fade and hides
 * both parts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UseItemTip : MonoBehaviour
{
    public string m_StringRefName;
    public Image m_TipBg;
    public Text m_TipText;

    public int m_MaxShowCount;

    private int mShowedCount;

    // Use this for initialization
    void Start()
    {
        m_TipText.text = StaticData.StringMgr.Get(m_StringRefName);
    }

    private void OnEnable()
    {
        Hide();
    }

    public void Show()
    {
        Show(m_StringRefName);
    }

    public void Show(string strRef)
    {
        // The text is replaced even when the limit is reached and nothing is shown.
        m_TipText.text = StaticData.StringMgr.Get(strRef);

        if (mShowedCount >= m_MaxShowCount)
        {
            return;
        }

        mShowedCount++;
        // Stops a fade already running so the new one starts from transparent.
        Hide();
        StartCoroutine(_ShowProcess());
    }

    IEnumerator _ShowProcess()
    {
        m_TipBg.enabled = true;
        m_TipText.gameObject.SetActive(true);

        Color bgColor = m_TipBg.color;
        Color textColor = m_TipText.color;

        bgColor.a = 0.0f;
        textColor.a = 0.0f;
        // Alpha rises at 2 per second until it reaches at least 0.9, taking about 0.45 seconds;
        // the last step may overshoot toward 1.
        while (bgColor.a < 0.9f)
        {
            bgColor.a = Mathf.Min(1.0f, bgColor.a + 2.0f * Time.deltaTime);
            textColor.a = bgColor.a;
            m_TipBg.color = bgColor;
            m_TipText.color = textColor;
            yield return 0;
        }

        yield return new WaitForSeconds(2.0f);

        // The fade out takes about 0.5 seconds. Both parts stay enabled at zero alpha until the
        // next Hide.
        while (bgColor.a > 0.0f)
        {
            bgColor.a = Mathf.Max(0.0f, bgColor.a - 2.0f * Time.deltaTime);
            textColor.a = bgColor.a;
            m_TipBg.color = bgColor;
            m_TipText.color = textColor;
            yield return 0;
        }
    }

    public void Hide()
    {
        StopAllCoroutines();
        m_TipText.gameObject.SetActive(false);
        m_TipBg.enabled = false;
    }
}
