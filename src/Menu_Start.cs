/*
 * Start-screen state: enabling shows its UI and the sound-game canvas and hides the banner ad,
 * disabling hides both, and the start button moves to the "Level" state after a 1.5-second
 * blackout.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Menu_Start : LogicStateBase 
{
	public GameObject m_UIRoot;
	public GameObject m_SoundGameCanvas;

	void Start () 
	{
	}
	
	void Update () 
	{
	}

	void OnEnable()
	{
		if( m_UIRoot != null )
		{
			m_UIRoot.SetActive(true);
		}
		m_SoundGameCanvas.SetActive(true);
        AdManager.CloseBanner();
	}

	void OnDisable()
	{
		if( m_UIRoot != null )
		{
			m_UIRoot.SetActive(false);
		}
		m_SoundGameCanvas.SetActive(false);
	}

	public void OnStartBtn()
	{
		ScreenSwitchBlackout.Show( 1.5f, delegate() {
			this.mStateMachine.ChangeState("Level", string.Empty);
		});
	}

	public override void OnStateEnter(string param)
	{
	}

	public override void OnStateExit(string param)
	{
	}

	public void OnClickGameCenterBtn()
	{
		GameCenterMgr.ShowLeaderBoardUI();
	}
}
