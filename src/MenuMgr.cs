/*
 * Hides each assigned sub-state UI; if the one-shot static flag is set, clears it and starts the
 * state machine in "Level" instead.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using LitJson;

public class MenuMgr : LogicStateMachine 
{
	public static bool sJumpToLevelPageAtStartup = false;

	public GameObject[] m_SubStateUIs;

	protected override void Start () 
	{
		foreach( GameObject o in m_SubStateUIs )
		{
			if( o != null )
			{
				o.SetActive(false);
			}
		}

		if( sJumpToLevelPageAtStartup )
		{
			sJumpToLevelPageAtStartup = false;
			mStartupStateName = "Level";
		}
		base.Start();
	}
}
