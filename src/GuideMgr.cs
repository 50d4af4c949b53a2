/*
 * Shows text guides on a canvas and remembers how many times each was finished. Start builds a
 * name-to-GuideData map from StaticDataMgr's guide map and loads each finish count from
 * CryptoPrefs under "guide:" plus the name. ShowGuide fills and activates the canvas. After more
 * than one second, Update closes the guide on a touch end or mouse-button release. Closing adds
 * one to the guide's count, then either shows the next guide in the chain, passing along the
 * target and finish action, or runs the finish action. Every count is saved after each close.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using StaticData.Data;

public class GuideMgr : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. The static ShowGuide, CloseGuide and IsShowing do nothing, or return false,
    /// while it is null.
    /// </summary>
    private static GuideMgr mInstance = null;

    public Canvas m_Canvas;
    public Text m_Text;

    private System.Action mFinishAction;

    /// <summary>
    /// Keyed by mGuideName. Dictionary.Add in Start throws if two guides share a name.
    /// </summary>
    private Dictionary<string, GuideData> mGuideDataDic = new Dictionary<string, GuideData>();
    private Dictionary<string, int> mGuideFinishCountDic = new Dictionary<string, int>();

    private GuideData mCurGuideData;
    /// <summary>
    /// Only stored and passed on to the next guide in a chain.
    /// </summary>
    private GameObject mTargetObj;

    /// <summary>
    /// Seconds since the current guide appeared. Input before one second has passed does not close
    /// it.
    /// </summary>
    private float mShowTime;

    void Awake()
    {
        mInstance = this;
    }

    // Use this for initialization
    void Start()
    {
        m_Canvas.gameObject.SetActive(false);
        mGuideDataDic.Clear();
        mGuideFinishCountDic.Clear();
        foreach (var guideDataMapPair in StaticData.StaticDataMgr.mInstance.mGuideDataMap)
        {
            mGuideDataDic.Add(guideDataMapPair.Value.mGuideName, guideDataMapPair.Value);
            int guideFinishCount = CryptoPrefs.GetInt("guide:" + guideDataMapPair.Value.mGuideName, 0);
            mGuideFinishCountDic.Add(guideDataMapPair.Value.mGuideName, guideFinishCount);
        }
    }

    void Save()
    {
        foreach (var guideFinishCountPair in mGuideFinishCountDic)
        {
            int finishCount = guideFinishCountPair.Value;
            CryptoPrefs.SetInt("guide:" + guideFinishCountPair.Key, finishCount);
        }

        CryptoPrefs.Save();
    }
    
    public void Update()
    {
        // While the canvas is hidden, the timer does not advance and input is ignored.
        if (!m_Canvas.gameObject.activeInHierarchy)
        {
            return;
        }

        mShowTime += Time.deltaTime;
        if (mShowTime > 1.0f)
        {
            if (Application.isMobilePlatform)
            {
                if (Input.touchCount > 0)
                {
                    // Only the first touch is checked, and only its Ended phase closes the guide.
                    Touch touch = Input.GetTouch(0);
                    if (touch.phase == TouchPhase.Ended)
                    {
                        CloseGuide();
                    }
                }
            }
            else
            {
                if (Input.GetMouseButtonUp(0))
                {
                    CloseGuide();
                }
            }
        }
    }

    public static void ShowGuide(string guideName, GameObject targetObj = null, System.Action finishAction = null)
    {
        if (mInstance == null)
        {
            return;
        }

        mInstance._ShowGuide(guideName, targetObj, finishAction);
    }

    void _ShowGuide(string guideName, GameObject targetObj, System.Action finishAction)
    {
        if (mGuideDataDic.ContainsKey(guideName) == false)
        {
            Debug.LogError("Guide name not exist:" + guideName);
            return;
        }

        GuideData guideData = mGuideDataDic[guideName];
        int guideFinishCount = 0;
        if (mGuideFinishCountDic.ContainsKey(guideName))
        {
            guideFinishCount = mGuideFinishCountDic[guideName];
        }
        // Once-only guides are skipped after their first completion; finishAction runs as if
        // the guide closed, so a chain's callback is not lost.
        if (guideData.mShowOnlyOnce && guideFinishCount > 0)
        {
            if (finishAction != null)
            {
                finishAction();
            }
            return;
        }

        string text = StaticData.StringMgr.Get(guideData.mDesc);
        // A guide whose text lookup returns empty is not shown, and its finishAction is not run.
        if (text == string.Empty)
        {
            Debug.LogError("Guide text is null:" + guideData.mGuideName);
            return;
        }

        // Showing replaces the data, target and finish action of any guide already on screen
        // without counting it as finished.
        m_Canvas.gameObject.SetActive(true);
        m_Text.text = text;
        mCurGuideData = guideData;
        mShowTime = 0;
        mFinishAction = finishAction;
        mTargetObj = targetObj;
    }

    public static void CloseGuide()
    {
        if (mInstance != null) 
        {
            mInstance._CloseGuide();
        }
    }

    public void _CloseGuide()
    {
        // Guard against closing twice; once the canvas is hidden, later calls change nothing.
        if (!m_Canvas.gameObject.activeInHierarchy)
        {
            return;
        }
        // Hidden before chaining, so a following ShowGuide can activate it again.
        m_Canvas.gameObject.SetActive(false);

        if (mCurGuideData == null)
        {
            return;
        }

        if (mGuideFinishCountDic.ContainsKey(mCurGuideData.mGuideName))
        {
            int guideFinishCount = mGuideFinishCountDic[mCurGuideData.mGuideName] + 1;
            mGuideFinishCountDic[mCurGuideData.mGuideName] = guideFinishCount;
        }
        else
        {
            mGuideFinishCountDic[mCurGuideData.mGuideName] = 1;
        }

        // The next guide inherits the target and finish action, so the action runs once at the end
        // of the chain. For example, in a chain A then B, closing A shows B and closing B runs the
        // action. If B is once-only and already finished, _ShowGuide runs the action at once.
        if (mCurGuideData.mNextGuideName != string.Empty)
        {
            ShowGuide(mCurGuideData.mNextGuideName, mTargetObj, mFinishAction);
        }
        else if (mFinishAction != null)
        {
            mFinishAction();
        }

        // Runs after chaining, so each close writes every count.
        Save();
    }

    public static bool IsShowing
    {
        get
        {
            if (mInstance == null)
            {
                return false;
            }
            return mInstance.m_Canvas.gameObject.activeInHierarchy;
        }
    }
}
