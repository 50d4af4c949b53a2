/*
 * Holds the current level's static data and turns a ball count into a rating of one to three
 * stars. LoadLevelData copies a level from StaticDataMgr into static fields, SetMapBallCount turns
 * that level's ratios into per-star ball thresholds, and UpdateStars recomputes the rating and
 * fires StarChanged when it moves.
 */
using UnityEngine;
using StaticData.Data;
using StaticData;

public class GameLogic : LogicStateMachine {

    public static GameLogic mInstance = null;

    [HideInInspector]
    public int mCurStar = 0;

    /// <summary>
    /// Per-star thresholds filled by SetMapBallCount; UpdateStars counts how many of them the ball
    /// count does not exceed.
    /// </summary>
    public int[] mStarBallCount = new int[3];
    public int mInitialBallCount = 10;

    // game result info
    [HideInInspector]
    public EGameResult mGameResult;

    [HideInInspector]
    public ushort mAwardItemID;

    public ushort mAwardItemCount;

    [HideInInspector]
    public int[] mComplimentCount = new int[3];
    
    [HideInInspector]
    public static int       sLevelID = 0;

    public static LevelData sLevelData = new LevelData();

    void Awake()
    {
        mInstance = this;
    }

    void OnDestroy()
    {
        mInstance = null;
    }

    protected override void Start()
    {
        base.Start();
    }

    public static void LoadLevelData(ushort levelID)
    {
        if (!StaticDataMgr.mInstance.mLevelDataMap.ContainsKey(levelID))
        {
            Debug.LogError("Can't find level for id:" + levelID);
            // An unknown id leaves both the previous sLevelID and sLevelData in place.
            return;
        }

        GameLogic.sLevelID = levelID;
        GameLogic.sLevelData = StaticDataMgr.mInstance.mLevelDataMap[levelID];
    }

    public static void SetMapBallCount(int ballcount)
    {
        // Needs a live instance and sLevelData already loaded.
        mInstance.mInitialBallCount = ballcount;

        for (int i = 0; i < mInstance.mStarBallCount.Length; ++i)
        {
            // The cast truncates: a ratio of 0.75 with 10 balls gives 7.5, stored as 7.
            mInstance.mStarBallCount[i] = (int)(GameLogic.sLevelData.mStarBallCntRatio[i] * ballcount);
        }
    }

    public void UpdateStars(int ballCount)
    {
        int preStar = mCurStar;

        mCurStar = 0;
        for (int i = 0; i < mStarBallCount.Length; ++i)
        {
            if (ballCount <= mStarBallCount[i])
            {
                mCurStar++;
            }
        }

        // Floors the rating at one star, so a count above every threshold still rates 1. The event
        // fires only on a real change; for example, going from 2 to 1 sends Decrease.
        mCurStar = Mathf.Max(1, mCurStar);

        if (preStar != mCurStar)
        {
            EventMgr.FireEvent("StarChanged", (mCurStar > preStar) ? "Increase" : "Decrease");
        }
    }


}
