/*
 * Shows a randomly chosen sprite from the list on this object's Image at its native size.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuStartBtnBg : MonoBehaviour
{
	public Sprite[] m_BgSpriteList;

	void Start ()
	{
		Sprite s = m_BgSpriteList[ Random.Range(0, m_BgSpriteList.Length) ];
		this.GetComponent<Image>().sprite = s;
		this.GetComponent<Image>().SetNativeSize();
	}
	
	void Update ()
	{
	}
}
