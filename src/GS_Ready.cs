/*
 * Ready state shown before play. Start puts the level's background under m_SceneBg, registers its
 * fish, and shows the star total and the padded level number. It also reports the level start.
 * Entering the state switches to the "Game" state after one second.
 */
using UnityEngine;

public class GS_Ready : LogicStateBase {


    public SpriteRenderer m_SceneBg;
    public UnityEngine.UI.Text m_TotalStarText;
    public UnityEngine.UI.Text m_LevelNumber;

	// Use this for initialization
	void Start () {
        // Loads the "SceneBg" prefab for the current map and places it at the local origin of
        // m_SceneBg, at unit scale.
        GameObject sceneBgTemplate = H.GetResource(GameLogic.sLevelData.mMapName, "SceneBg") as GameObject;
        GameObject newbg = GameObject.Instantiate(sceneBgTemplate);
        newbg.transform.parent = m_SceneBg.transform;
        newbg.transform.localPosition = Vector3.zero;
        newbg.transform.localScale = Vector3.one;

        m_SceneBg.GetComponent<SceneBg>().InitFishes();

        m_TotalStarText.text = GlobalData.StarCount.ToString();
        string levelStr = GlobalData.sCurLevel.ToString();
        // Pads the level number to three digits: 7 becomes "007" and 42 becomes "042"; 100 and
        // above stay as they are.
        if (GlobalData.sCurLevel < 10)
            levelStr = "00" + levelStr;
        else if (GlobalData.sCurLevel < 100)
            levelStr = "0" + levelStr;
        m_LevelNumber.text = levelStr;

        UmengMgr.StartLevel("Level_" + GlobalData.sCurLevel);
	}


	// Update is called once per frame
	void Update () {
	    
	}

    public override void OnStateEnter(string param)
    {
        // SwitchToGameState is called by name, so renaming it breaks this delay.
        Invoke("SwitchToGameState", 1.0f);
    }

    public override void OnStateExit(string param)
    {
    }
    
    public void SwitchToGameState()
    {
        mStateMachine.ChangeState("Game", string.Empty);
    }
}
