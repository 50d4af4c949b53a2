using UnityEngine;

public class LevelSplitLine : MonoBehaviour 
{
	public TextMesh m_StarCountText;
	public GameObject m_Tip_En;
	public GameObject m_Tip_Cn;

	private int mNextLevelNumber;
	// Use this for initialization
	void Start () 
	{
		// Shows the tip that matches the language; star count or route state may hide both below.
		if( StaticData.StringMgr.IsChinese )
		{
			m_Tip_Cn.SetActive(true);
			m_Tip_En.SetActive(false);
		}
		else
		{
			m_Tip_Cn.SetActive(false);
			m_Tip_En.SetActive(true);
		}
		// The parent's name must hold a number after its first underscore, read as the route
		// index. Example: "Route_2" gives 2.
		string[] splitString = transform.parent.name.Split("_".ToCharArray());
		int routeIndex = int.Parse(splitString[1]);
		mNextLevelNumber = routeIndex * GlobalDefine.LEVEL_PER_ROUTE + 1;
		ushort routeLastLevel = (ushort)(routeIndex * GlobalDefine.LEVEL_PER_ROUTE);
		StaticData.Data.LockData nextLockData = UnlockMgr.GetNextLevelLockData(routeLastLevel, 10000);
		if( nextLockData != null )
		{
			// The next lock lies beyond the next route's levels, so this line has no star gate to
			// show.
			if (nextLockData.mLockParam1 > routeLastLevel + GlobalDefine.LEVEL_PER_ROUTE)
			{
				m_StarCountText.gameObject.SetActive(false);
				m_Tip_En.SetActive(false);
				m_Tip_Cn.SetActive(false);
			}
			else
			{
				m_StarCountText.gameObject.SetActive(true);
				// Can be zero or negative once enough stars are held; the number is shown as is.
				int needCount = nextLockData.mNeedStarCount - GlobalData.StarCount;
				m_StarCountText.text = needCount.ToString();
			}
		}
		else
		{
			// No lock data means nothing is gated, so the divider is hidden.
			this.gameObject.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
}
