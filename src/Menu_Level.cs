/*
 * Level-select menu state. A deferred pass registers each child LevelIcon with the next locked
 * level and puts a glow on the level after the last one passed. While enabled, the instance is
 * stored statically so LevelScroller can mark the next icon click to be skipped; any other click
 * loads that level behind a blackout transition.
 */
using UnityEngine;
using System.Collections; using System.Collections.Generic;
using LitJson;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Menu_Level : LogicStateBase 
{
	public GameObject m_UIRoot;

	public Text m_StarCountText;
	public GameObject m_CurLevelGlow;

	/// <summary>
	/// Stays zero when no lock lies ahead and no level is passed.
	/// </summary>
	private int mNextLockedLevel;
	private Dictionary<int, LevelIcon> mLevelIconDic = new Dictionary<int, LevelIcon>();

	private bool mIgnoreNextLevelIconClick;

	private static Menu_Level mInstance = null;

	public GameObject m_SoundGameCanvas;

	private void Start()
	{
		// Invoke runs after this Start returns, so every icon receives the mNextLockedLevel set
		// below.
		Invoke("AddAllIcons", 0.01f);
		m_StarCountText.text = GlobalData.StarCount.ToString();
		StaticData.Data.LockData nextLockData = UnlockMgr.GetNextLevelLockData((ushort)GlobalData.sCurPassedLevel, 10000);
		if( nextLockData != null )
		{
			mNextLockedLevel = nextLockData.mLockParam1;
		}
		else if( GlobalData.sCurPassedLevel > 0 )
		{
			// With no lock ahead, the level after the passed one is the last playable.
			mNextLockedLevel = GlobalData.sCurPassedLevel + 2;
		}
	}

	void OnEnable()
	{
		mInstance = this;
		m_SoundGameCanvas.SetActive(false);
        AdManager.ShowBanner();
	}

	void OnDisable()
	{
		mInstance = null;
        AdManager.CloseBanner();
	}

	void AddLevelIcon(int level, LevelIcon icon)
	{
		// Dictionary.Add throws on a duplicate level number, which ends registration of the
		// remaining icons.
		mLevelIconDic.Add(level, icon);
		icon.mNextLockedLevel = mNextLockedLevel;
		icon.UpdateLevelState();
	}

	void AddAllIcons()
	{
		LevelIcon[] icons = this.gameObject.transform.GetComponentsInChildren<LevelIcon>();
		m_CurLevelGlow.SetActive(false);
		foreach( LevelIcon icon in icons )
		{
			AddLevelIcon( icon.levelNumber, icon );
			// The glow goes to the icon of the level after the last passed; with several matches
			// the last one keeps it.
			if( icon.levelNumber == GlobalData.sCurPassedLevel + 1 )
			{
				m_CurLevelGlow.SetActive(true);
				m_CurLevelGlow.transform.parent = icon.gameObject.transform;
				m_CurLevelGlow.transform.localScale = Vector3.one;
				// Centred on the icon, 0.1 units along negative Z.
				m_CurLevelGlow.transform.localPosition = Vector3.zero - 0.1f * Vector3.forward;
			}
		}
	}

	public override void OnStateEnter(string param)
	{
		m_UIRoot.SetActive(true);
        if (GlobalData.StarCount == 0)
        {
            GuideMgr.ShowGuide("引导-关卡界面提示");
        }
        if(GlobalData.sCurPassedLevel == 10)
        {
            GuideMgr.ShowGuide("引导-关卡解锁提示");
        }
	}

	public override void OnStateExit(string param)
	{
		m_UIRoot.SetActive(false);
	}

	public void OnLevelIconClick(string strLevel)
	{
		// A flagged click is swallowed once, then normal clicks resume.
		if (mIgnoreNextLevelIconClick)
		{
			mIgnoreNextLevelIconClick = false;
			return;
		}
		SoundMgr.PlaySoundEffect("ButtonClick");
		ScreenSwitchBlackout.Show(1.5f, delegate() { 
			// The level string is parsed only when the blackout callback runs, and its data loads
			// before the Game scene.
			GlobalData.sCurLevel = ushort.Parse(strLevel);
			GameLogic.LoadLevelData(GlobalData.sCurLevel);
			SceneManager.LoadScene("Game");
		});
	}

	public static void IgnoreNextIconClick()
	{
		// With no enabled instance the call does nothing.
		if (mInstance == null)
		{
			return;
		}
		mInstance.mIgnoreNextLevelIconClick = true;
	}

	public static void CancelIgnoreNextIconClick()
	{
		if (mInstance == null)
		{
			return;
		}
		mInstance.mIgnoreNextLevelIconClick = false;
	}


	public void OnMenuReturnBtn()
	{
		ScreenSwitchBlackout.Show( 1.5f, delegate() {
			this.mStateMachine.ChangeState("Start", string.Empty);
		});
	}

	public void OnMenuShareBtn()
	{
		Application.OpenURL(VersionInfo.CurChannelInfo().mShareUrl);
	}

	public void OnMenuShopBtn()
	{
		ShopMgr.Show(delegate () 
		{
			Debug.Log("Buy Success");
		}, delegate () 
		{
			Debug.Log("Buy Failed");
		});
	}
}
