/*
 * Drives a progress slider and star markers from the remaining ball count; progress rises as balls
 * run out. SetMaxBallCount places each star along the slider at its threshold from
 * GameLogic.mStarBallCount, then sets the full count. SetBallCount lights stars whose threshold
 * has been reached and sets the target progress to 1 - current/max. Update moves the slider toward
 * that target.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreBar : MonoBehaviour
{
    static ScoreBar mInstance = null;

    public Slider m_ScoreProgress;
    public Image[] m_StarList;

    public GameObject m_ScorePassStarEffectPrefab;

    /// <summary>
    /// Target slider value. Update raises the slider toward it at 1.0 per second and snaps down to
    /// it at once.
    /// </summary>
    private float mProgressValue;
    private int mCurBallCount;
    private int mMaxBallCount;

    void Awake()
    {
        mInstance = this;
    }

    void OnDestroy()
    {
        mInstance = null;
    }

    // Use this for initialization
    void Start()
    {
        m_ScoreProgress.value = 0.0f;
        foreach (Image starImg in m_StarList)
        {
            starImg.gameObject.SetActive(false);
        }
    }

    public static void SetMaxBallCount(int maxCount)
    {
        if (mInstance != null)
        {
            mInstance._SetMaxBallCount(maxCount);
        }
    }

    /// <summary>
    /// Must run before SetBallCount, which divides by mMaxBallCount. A max of 0 gives non-finite
    /// positions and progress under float division.
    /// </summary>
    private void _SetMaxBallCount(int maxCount)
    {
        mMaxBallCount = maxCount;

        RectTransform slideRT = m_ScoreProgress.transform as RectTransform;
        Vector3[] slideRTCorners = new Vector3[4];
        slideRT.GetWorldCorners(slideRTCorners);
        // Width runs from the bottom-left corner [0] to the top-right corner [2]. slideRTHeight is
        // the world y of the slider's vertical middle, where the stars sit.
        float slideRTWidth = slideRTCorners[2].x - slideRTCorners[0].x;
        float slideRTHeight = slideRTCorners[0].y + (slideRTCorners[1].y - slideRTCorners[0].y) / 2;
        Vector3 starPos = m_StarList[0].transform.position;
        for (int i = 0; i < GameLogic.mInstance.mStarBallCount.Length; ++i)
        {
            if (i >= m_StarList.Length)
            {
                continue;
            }
            // Each star sits where the progress will be when the count falls to its threshold. For
            // a slider 300 wide starting at x=0, a threshold of 20 and a max of 40, x = 300 * (1 -
            // 20/40) = 150.
            starPos.x = slideRTCorners[0].x + slideRTWidth * (1.0f - (float)GameLogic.mInstance.mStarBallCount[i] / (float)mMaxBallCount);
            starPos.y = slideRTHeight;
            m_StarList[i].rectTransform.position = starPos;
            m_StarList[i].gameObject.SetActive(true);
        }
        // Starts the bar at progress 0. mCurBallCount is still 0 here, so no star effect fires on
        // the first call.
        _SetBallCount(maxCount);
    }

    public static void SetBallCount(int ballCount)
    {
        if (mInstance != null)
        {
            mInstance._SetBallCount(ballCount);
        }
    }

    private void _SetBallCount(int ballCount)
    {
        int oldBallCount = mCurBallCount;
        mCurBallCount = ballCount;
        // Starts at index 1, so star 0 keeps its colour.
        for (int i = 1; i < GameLogic.mInstance.mStarBallCount.Length; ++i)
        {
            if (i >= m_StarList.Length)
            {
                continue;
            }
            if (ballCount <= GameLogic.mInstance.mStarBallCount[i])
            {
                m_StarList[i].color = Color.white;

                // The effect and the "AddStar" event fire only on the call where the count crosses
                // from above the threshold to at or below it. With a threshold of 20, going from
                // 21 to 20 fires, and going from 20 to 19 does not.
                if (oldBallCount > GameLogic.mInstance.mStarBallCount[i])
                {
                    GameObject effect = Instantiate(m_ScorePassStarEffectPrefab);
                    effect.transform.position = m_StarList[i].transform.position + new Vector3(0, 0, -1.0f);
                    // The effect object is destroyed after one second.
                    Destroy(effect, 1.0f);
                    EventMgr.FireEvent("AddStar", null);
                }
            }
            else
            {
                m_StarList[i].color = Color.gray;
            }
        }

        mProgressValue = 1.0f - (float)mCurBallCount / (float)mMaxBallCount;
    }

    void Update()
    {
        if (m_ScoreProgress.value < mProgressValue)
        {
            // Rises by 1.0 per second, clamped so it never passes the target. A target below the
            // current value is set directly in the else branch.
            float changeVal = 1.0f * Time.deltaTime;
            if (m_ScoreProgress.value + changeVal > mProgressValue)
            {
                changeVal = mProgressValue - m_ScoreProgress.value;
            }
            m_ScoreProgress.value += changeVal;
        }
        else
        {
            m_ScoreProgress.value = mProgressValue;
        }
    }

    public static Vector3 GetStarWorldPos(int idx)
    {
        // Accepts only indices 0 to 2. mInstance is used without a null check.
        if (idx >= 0 && idx < 3)
        {
            return mInstance.m_StarList[idx].transform.position;
        }

        Debug.LogError("GetStarWorldPos:idx error");
        return Vector3.zero;
    }
}
