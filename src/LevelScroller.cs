/*
 * Scrolls a vertical level map by dragging with the mouse or the first touch, moving an icon layer
 * directly and a background layer in proportion. Start measures how far each layer may travel by
 * comparing its edge markers with the viewport's top and bottom, then clamps the icons and scrolls
 * to the level after the last one passed. Update follows press, drag and release, and after
 * release a decaying speed keeps the icons moving. Every move ends in UpdateBgPos, and drags past
 * 10 pixels make Menu_Level skip its next icon click.
 */
using UnityEngine;
using System.Collections; using System.Collections.Generic;
using LitJson;
using UnityEngine.EventSystems;
using UnityEngine.SocialPlatforms;
using UnityEngine.SceneManagement;

public class LevelScroller : MonoBehaviour
{
	public GameObject m_LevelIconRoot;
	public Transform m_IconUpEdge;
	public Transform m_IconDownEdge;
	/// <summary>
	/// Clamp range for the icon root's local Y, set once in Start; every later move of the icons is
	/// clamped into it.
	/// </summary>
	private float m_LevelIconRoot_MinY;
	private float m_LevelIconRoot_MaxY;

	public GameObject m_LevelBgRoot;
	public Transform m_BgUpEdge;
	public Transform m_BgDownEdge;
	private float m_LevelBgRoot_MinY;
	private float m_LevelBgRoot_MaxY;

	private Vector3 mMouseDownPos;
	private Vector3 mMouseOldPos;
	private bool mIsMouseDown;
	private float mScrollRatio = 0.01f;
	/// <summary>
	/// Twice the last frame's vertical pointer movement in pixels; after release UpdateInertia uses
	/// it as a speed and decays it to zero.
	/// </summary>
	private float mMoveSpeed;
	private Vector3 mLevelIconRoot_MouseDownPos;
	private Vector3 mLevelBgRoot_MouseDownPos;
	private bool mStarted;

	void Start ()
	{
		if( Application.isMobilePlatform )
		{
			mScrollRatio *= 0.5f;
		}
		// The parent setter keeps world position, so each marker moves up one level of the
		// hierarchy and no longer follows its old parent when the layers scroll.
		m_BgUpEdge.transform.parent = m_BgUpEdge.transform.parent.parent;
		m_BgDownEdge.transform.parent = m_BgDownEdge.transform.parent.parent;
		m_IconUpEdge.transform.parent = m_IconUpEdge.transform.parent.parent;
		m_IconDownEdge.transform.parent = m_IconDownEdge.transform.parent.parent;
		// Temporary markers at the top and bottom of the viewport, reparented so their local Y can
		// be compared with the edge markers, and destroyed once the limits are set.
		GameObject screenUpEdgeObj = new GameObject("screenUpEdgeObj");
		screenUpEdgeObj.transform.position = Camera.main.ViewportToWorldPoint(new Vector3(0, 1, 0));
		screenUpEdgeObj.transform.parent = m_BgDownEdge.parent;
		GameObject screenDownEdgeObj = new GameObject("screenDownEdgeObj");
		screenDownEdgeObj.transform.position = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, 0));
		screenDownEdgeObj.transform.parent = m_BgDownEdge.parent;
		// MaxY puts the layer's bottom marker on the screen's bottom edge and MinY puts its top
		// marker on the top edge; e.g. root at 0, screen bottom at -5 and marker at -12 give MaxY
		// 7.
		m_LevelBgRoot_MaxY = m_LevelBgRoot.transform.localPosition.y + screenDownEdgeObj.transform.localPosition.y - m_BgDownEdge.transform.localPosition.y;
		m_LevelBgRoot_MinY = m_LevelBgRoot.transform.localPosition.y + screenUpEdgeObj.transform.localPosition.y - m_BgUpEdge.transform.localPosition.y;
		m_LevelIconRoot_MaxY = m_LevelIconRoot.transform.localPosition.y + screenDownEdgeObj.transform.localPosition.y - m_IconDownEdge.transform.localPosition.y;
		m_LevelIconRoot_MinY = m_LevelIconRoot.transform.localPosition.y + screenUpEdgeObj.transform.localPosition.y - m_IconUpEdge.transform.localPosition.y;
		Destroy(screenUpEdgeObj);
		Destroy(screenDownEdgeObj);
		Vector3 v3Tmp = m_LevelIconRoot.transform.localPosition;
		v3Tmp.y = Mathf.Min( v3Tmp.y, m_LevelIconRoot_MaxY );
		v3Tmp.y = Mathf.Max( v3Tmp.y, m_LevelIconRoot_MinY );
		m_LevelIconRoot.transform.localPosition = v3Tmp;
		UpdateBgPos();
		mStarted = true;
		AutoScrollToLevel(GlobalData.sCurPassedLevel);
	}
	
	private float Lerp(float min, float max, float t)
	{
		return min + t / (max - min);
	}

	void OnEnable()
	{
		// The first enable comes before Start sets the scroll limits; Start scrolls then.
		if (mStarted)
		{
			AutoScrollToLevel(GlobalData.sCurPassedLevel);
		}
	}

	void Update ()
	{
		if( Application.isMobilePlatform )
		{
			// A press that starts over a UI element begins no drag.
			if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began && mIsMouseDown == false && !EventSystem.current.IsPointerOverGameObject())
			{
				mIsMouseDown = true;
				mMouseDownPos = Input.GetTouch(0).position;
				mMouseOldPos = mMouseDownPos;
				mLevelBgRoot_MouseDownPos = m_LevelBgRoot.transform.localPosition;
				mLevelIconRoot_MouseDownPos = m_LevelIconRoot.transform.localPosition;
			}
			else if( mIsMouseDown == true && Input.GetTouch(0).phase == TouchPhase.Ended )
			{
				mIsMouseDown = false;
				// A release more than 10 pixels from the press clears the skip flag that
				// OnMouseMove set.
				if (Mathf.Abs(Input.GetTouch(0).position.y - mMouseDownPos.y) > 10)
				{
					Menu_Level.CancelIgnoreNextIconClick();
				}
			}
			if (mIsMouseDown == true && Input.touchCount > 0)
			{
				if (Input.GetTouch(0).phase == TouchPhase.Moved)
				{
					OnMouseMove(Input.GetTouch(0).position);
				}
			}
		}
		else
		{
			if (Input.GetMouseButtonDown(0) && mIsMouseDown == false && !EventSystem.current.IsPointerOverGameObject())
			{
				mIsMouseDown = true;
				mMouseDownPos = Input.mousePosition;
				mMouseOldPos = mMouseDownPos;
				mLevelBgRoot_MouseDownPos = m_LevelBgRoot.transform.localPosition;
				mLevelIconRoot_MouseDownPos = m_LevelIconRoot.transform.localPosition;
			}
			else if (mIsMouseDown == true && Input.GetMouseButtonUp(0))
			{
				mIsMouseDown = false;
				if( Mathf.Abs(Input.mousePosition.y - mMouseDownPos.y) > 10 )
				{
					Menu_Level.CancelIgnoreNextIconClick();
				}
			}
			else if (mIsMouseDown == true)
			{
				OnMouseMove(Input.mousePosition);
			}
		}
		// Inertia runs only after release, so a held pointer keeps the layers where it put them.
		if (mMoveSpeed != 0 && mIsMouseDown == false)
		{
			UpdateInertia();
		}
	}

	void OnMouseMove(Vector3 position)
	{
		// The offset is measured from the press position; e.g. a 200-pixel drag upward adds 2
		// units to the icons' press-time Y, or 1 on mobile, before clamping.
		Vector3 deltaPos = (position - mMouseDownPos) * mScrollRatio;
		deltaPos.x = 0f;
		deltaPos.z = 0f;
		Vector3 v3Tmp = mLevelIconRoot_MouseDownPos + deltaPos;
		v3Tmp.y = Mathf.Min( v3Tmp.y, m_LevelIconRoot_MaxY );
		v3Tmp.y = Mathf.Max( v3Tmp.y, m_LevelIconRoot_MinY );
		m_LevelIconRoot.transform.localPosition = v3Tmp;
		UpdateBgPos();
		// Per-move pointer delta doubled; the value left when the pointer is released becomes the
		// inertia speed.
		mMoveSpeed = 2 * (position.y - mMouseOldPos.y);
		mMouseOldPos = position;
		float distance = Mathf.Abs(position.y - mMouseDownPos.y);
		if (distance > 10)
		{
			Menu_Level.IgnoreNextIconClick();
		}
	}

	void UpdateBgPos()
	{
		// Example: icon range -20 to 0 with icons at -5 gives ratio 0.75; a background range of
		// -10 to 0 then puts the background at -2.5.
		float iconLength = m_LevelIconRoot_MaxY - m_LevelIconRoot_MinY;
		float bgLength = m_LevelBgRoot_MaxY - m_LevelBgRoot_MinY;
		float ratio = (m_LevelIconRoot.transform.localPosition.y - m_LevelIconRoot_MinY) / iconLength;
		float bgY = m_LevelBgRoot_MinY + bgLength * ratio;
		Vector3 v3Tmp = m_LevelBgRoot.transform.localPosition;
		v3Tmp.y = Mathf.Max(bgY, m_LevelBgRoot_MinY);
		v3Tmp.y = Mathf.Min(bgY, m_LevelBgRoot_MaxY);
		m_LevelBgRoot.transform.localPosition = v3Tmp;
	}

	/// <summary>
	/// Moves the icons by speed times frame time, scaled by 0.3 on mobile, then cuts the speed by
	/// 10% per frame; a speed of 20 drops under 0.1 and snaps to zero after 51 frames.
	/// </summary>
	void UpdateInertia()
	{
		if (mMoveSpeed == 0)
		{
			return;
		}
		Vector3 tmpV3 = m_LevelIconRoot.transform.localPosition;
		if( Application.isMobilePlatform )
		{
			tmpV3.y += mMoveSpeed * Time.deltaTime * 0.3f;
		}
		else
		{
			tmpV3.y += mMoveSpeed * Time.deltaTime;
		}
		tmpV3.y = Mathf.Min(tmpV3.y, m_LevelIconRoot_MaxY);
		tmpV3.y = Mathf.Max(tmpV3.y, m_LevelIconRoot_MinY);
		m_LevelIconRoot.transform.localPosition = tmpV3;
		UpdateBgPos();
		mMoveSpeed *= 0.9f;
		if (mMoveSpeed > -0.1f && mMoveSpeed < 0f)
		{
			mMoveSpeed = 0;
		}
		else if (mMoveSpeed < 0.1f && mMoveSpeed > 0f)
		{
			mMoveSpeed = 0;
		}
	}

	/// <summary>
	/// With 20 levels per route, toLevel 25 selects Route_2/Level_6, the 26th level, and 20 selects
	/// Route_2/Level_1; zero or less, or a missing route or level, leaves the position unchanged.
	/// </summary>
	void AutoScrollToLevel(int toLevel)
	{
		Debug.Log("Scroll to level:" + toLevel);
		if (toLevel > 0)
		{
			int routeIdx = toLevel / GlobalDefine.LEVEL_PER_ROUTE + 1;
			int levelIdx = toLevel % GlobalDefine.LEVEL_PER_ROUTE + 1;
			Transform routeObj = m_LevelIconRoot.transform.Find("Route_" + routeIdx);
			if (routeObj == null)
			{
				return;
			}
			Transform levelObj = routeObj.Find("Level_" + levelIdx);
			if (levelObj == null)
			{
				return;
			}
			// The level icon and the screen centre become local positions under one ancestor, so
			// their Y difference is the shift that brings the level to mid-screen.
			GameObject tmpOrgObject = new GameObject("tmpLevelIcon");
			tmpOrgObject.transform.position = levelObj.position;
			tmpOrgObject.transform.parent = routeObj.parent.parent;
			// Screen centre one unit in front of the camera, then moved to the level's depth.
			Vector3 mainCenterPos = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height / 2, 1));
			mainCenterPos.z = levelObj.position.z;
			GameObject tmpDestObject = new GameObject("tmpDestObject");
			tmpDestObject.transform.position = mainCenterPos;
			tmpDestObject.transform.parent = routeObj.parent.parent;
			float deltaY = tmpDestObject.transform.localPosition.y - tmpOrgObject.transform.localPosition.y;
			Destroy(tmpDestObject);
			Destroy(tmpOrgObject);
			Vector3 tmpV3 = m_LevelIconRoot.transform.localPosition;
			tmpV3.y += deltaY;
			tmpV3.y = Mathf.Min( tmpV3.y, m_LevelIconRoot_MaxY );
			tmpV3.y = Mathf.Max( tmpV3.y, m_LevelIconRoot_MinY );
			m_LevelIconRoot.transform.localPosition = tmpV3;
			UpdateBgPos();
		}
	}
}
