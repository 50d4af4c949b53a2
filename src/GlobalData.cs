/*
 * Keeps game progress in static fields: the current level, the highest passed level, and stars and
 * best score for each of 60 levels. Start loads them through CryptoPrefs, then asks StaticDataMgr
 * to load its data and subscribes to scene changes. Progress is written back on each scene change,
 * except when leaving "Start", and when the object is destroyed. Level ids are 1-based, the
 * setters keep the higher of the old and new values, and ids out of range are ignored.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GlobalData : MonoBehaviour {
    private static GlobalData mInstance = null;

    public static ushort sCurLevel = 1;
    public static int sCurPassedLevel = 0;

    public static int sMaxLevelCnt = 60;
    /// <summary>
    /// Sized from sMaxLevelCnt when the type initializes. Level id n is stored at index n-1.
    /// </summary>
    static int[] sLevelStars = new int[sMaxLevelCnt];
    static int[] sLevelScore = new int[sMaxLevelCnt];

    /// <summary>
    /// Sum of all 60 star slots; levels never played add 0.
    /// </summary>
    public static int StarCount
    {
        get
        {
            int starCount = 0;
            for (int i = 0; i < sMaxLevelCnt; ++i)
            {
                starCount += sLevelStars[i];
            }
            return starCount;
        }
    }

    public static int TotalScore
    {
        get
        {
            int score = 0;
            for (int i = 0; i < sMaxLevelCnt; ++i)
            {
                score += sLevelScore[i];
            }
            return score;
        }
    }

    void Awake()
    {
        mInstance = this;
    }

    void Start()
    {
        Load();

        StaticData.StaticDataMgr.mInstance.LoadData();

        // Subscribed after Load, so no save can run before the saved values are read.
        SceneManager.activeSceneChanged += OnSceneChanged;
    }

    void OnDestroy()
    {
        Save();
    }

    private void OnSceneChanged(Scene from, Scene to)
    {
        if (from.name != "Start")
        {
            // Together with OnDestroy, this writes progress at scene boundaries and at teardown.
            Save();
        }
    }
    
    void Load()
    {
        // Stored as an int and narrowed back to ushort here.
        sCurLevel = (ushort)CryptoPrefs.GetInt("CurLevel", 1);
        sCurPassedLevel = CryptoPrefs.GetInt("CurPassedLevel", 0);

        for (int i = 0; i < sMaxLevelCnt; ++i)
        {
            sLevelStars[i] = CryptoPrefs.GetInt("StarCnt_" + (i + 1), 0);
            sLevelScore[i] = CryptoPrefs.GetInt("LevelScore_" + (i + 1), 0);

            // A level with stars but no stored score gets a score from stars alone. For example, 3
            // stars gives 300.
            if (sLevelStars[i] > 0 && sLevelScore[i] == 0)
            {
                sLevelScore[i] = CalculateLevelScore(sLevelStars[i], 0, 0, 0);
            }
        }
    }

    /// <summary>
    /// Does nothing until Awake has set mInstance.
    /// </summary>
    public static void Save()
    {
        if (mInstance != null)
        {
            mInstance._Save();
        }
    }

    void _Save()
    {
        CryptoPrefs.SetInt("CurLevel", sCurLevel);
        CryptoPrefs.SetInt("CurPassedLevel", sCurPassedLevel);

        for (int i = 0; i < sMaxLevelCnt; ++i)
        {
            // Keys run from StarCnt_1 and LevelScore_1 through _60, matching the 1-based level
            // ids.
            CryptoPrefs.SetInt("StarCnt_" + (i + 1), sLevelStars[i]);
            CryptoPrefs.SetInt("LevelScore_" + (i + 1), sLevelScore[i]);
        }
        CryptoPrefs.Save();
        Debug.Log("Game Data saved");
    }

    /// <summary>
    /// 3 stars, 5 perfect, 2 great and 1 good give 300 + 75 + 20 + 5 = 400.
    /// </summary>
    public static int CalculateLevelScore(int starCnt, int perfectCnt, int greatCnt, int goodCnt)
    {
        int levelScore = starCnt * 100 + perfectCnt*15 + greatCnt*10 + goodCnt*5;
        return levelScore;
    }

    /// <summary>
    /// Returns true only when the new score is strictly above the stored one; an equal score
    /// returns false. For an id out of range the stored score reads 0, so any positive score
    /// returns true even though SetLevelScore ignores it.
    /// </summary>
    public static bool UpdateLevelScore(int levelId, int starCnt, int perfectCnt, int greatCnt, int goodCnt)
    {
        int score = CalculateLevelScore(starCnt, perfectCnt, greatCnt, goodCnt);
        int curScore = GetLevelScore(levelId);
        if (score > curScore)
        {
            SetLevelScore(levelId, score);
            return true;
        }
        return false;
    }

    public static int GetLevelScore(int levelId)
    {
        if (levelId > 0 && levelId <= sMaxLevelCnt)
        {
            return sLevelScore[levelId-1];
        }
        return 0;
    }

    public static void SetLevelScore(int levelId, int score)
    {
        if (levelId > 0 && levelId <= sMaxLevelCnt)
        {
            sLevelScore[levelId - 1] = Mathf.Max(score, sLevelScore[levelId - 1]);
        }
    }

    public static int GetLevelStars(int levelId)
    {
        if (levelId > 0 && levelId <= sMaxLevelCnt)
        {
            return sLevelStars[levelId - 1];
        }
        return 0;
    }

    public static void SetLevelStars(int levelId, int stars)
    {
        if (levelId > 0 && levelId <= sMaxLevelCnt)
        {
            sLevelStars[levelId - 1] = Mathf.Max(stars, sLevelStars[levelId - 1]);
        }
    }
}
