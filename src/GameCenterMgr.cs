/*
 * Unity component that keeps a static reference to itself while enabled and holds the leaderboard
 * id constant RankName for score reporting.
 */
using UnityEngine;

public class GameCenterMgr : MonoBehaviour {
    static GameCenterMgr mInstance = null;

    public const string RankName = "com.example.game.scorerank1";

    void Start()
    {
    }

    void OnEnable()
    {
        mInstance = this;
    }

    void OnDisable()
    {
        mInstance = null;
    }

    public static void ShowLeaderBoardUI()
    {

    }

    public static void ReportScore(long score, string leaderboardName)
    {

    }
}
