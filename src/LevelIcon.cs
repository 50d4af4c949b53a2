/*
 * Sets up one level button on the level map. Start reads the level within the route from the
 * object's "Level_x" name and the route from its parent's "Route_X" name. It then combines them
 * into a global level number, which it writes to the label and the SpriteButton parameter.
 * UpdateLevelState picks the icon, stars and clickability from the passed level and
 * mNextLockedLevel. For the next level to play, it starts a coroutine that pulses the icon's red
 * channel until the state is updated again.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 此脚本为每一关有个，需在编辑器里设置对应sprite
/// </summary>
public class LevelIcon : MonoBehaviour
{

    [HideInInspector]
    public int levelNumber;

	[HideInInspector]
	public int mNextLockedLevel;
    public TextMesh levelNumberText;
    public SpriteRenderer stars;
    public Sprite[] starsSprites;
    public Sprite normalLevelIcon, greyLevelIcon;

    /// <summary>
    /// FlashBtn loops while this is true, so clearing it in UpdateLevelState ends any running
    /// flash.
    /// </summary>
    bool mIsCurLevel;
    // Use this for initialization
    void Start()
    {
	    string[] ss = this.gameObject.name.Split("_".ToCharArray());
	    if (ss.Length < 2)
	    {
		    Debug.LogError("Level btn name has to be with format of Level_x");
		    return;
	    }
	    
        // This is the position inside the route; it is checked against the range 1 to
        // LEVEL_PER_ROUTE before routes are applied.
        levelNumber = int.Parse(ss[1]);


        if (levelNumber > GlobalDefine.LEVEL_PER_ROUTE 
	        || levelNumber < 1)
        {
	        Debug.LogError("Levelbtn name has to be with format of level_x where x is in [1,"+GlobalDefine.LEVEL_PER_ROUTE+"]");
	        return;
        }
	    
	    if (!this.transform.parent.name.Contains("Route") || !this.transform.parent.name.Contains("_"))
	    {
		    Debug.LogError("Level btn's parent must be with a name like 'Route_X' where X is greater than 0");
		    return;
	    }
	    string[] splitString = this.transform.parent.name.Split("_".ToCharArray());
	    
	    int routeIndex = int.Parse(splitString[1]);
	    // For example, if LEVEL_PER_ROUTE were 20, then Level_3 under Route_2 would become
	    // (2-1)*20+3 = 23.
	    levelNumber = (routeIndex-1) * GlobalDefine.LEVEL_PER_ROUTE  + levelNumber;
	    
	    
	    // reset level title
        levelNumberText.text = levelNumber.ToString();
	    
	    // Numbers with more digits get a smaller label placed lower: below 10, below 100, and 100
	    // or more.
	    if(levelNumber < 10)
	    {
		    levelNumberText.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		    levelNumberText.transform.localPosition = new Vector3(0f, 0.29f, -0.01f);
	    }
	    else if(levelNumber < 100)
	    {
		    levelNumberText.transform.localScale = new Vector3(0.08f, 0.08f, 0.08f);
		    levelNumberText.transform.localPosition = new Vector3(0f, 0.22f, -0.01f);
	    }
	    else
	    {
		    levelNumberText.transform.localScale = new Vector3(0.06f, 0.06f, 0.06f);
		    levelNumberText.transform.localPosition = new Vector3(0f, 0.18f, -0.01f);
	    }

		//levelnumber is correct
        this.gameObject.GetComponent<SpriteButton>().msgParam = levelNumber.ToString();
          
	    
    }
    
    public void UpdateLevelState()
    {
	    SpriteRenderer spriteRenderer = this.gameObject.GetComponent<SpriteRenderer>();
	    
	    mIsCurLevel = false;
	    // In debug mode every level is clickable and shows the first star sprite.
	    if (DebugMode.IsDebugMode)
	    {
		    stars.gameObject.SetActive(true);
		    stars.sprite = starsSprites[0];
		    
		    spriteRenderer.sprite = normalLevelIcon;
		    this.gameObject.GetComponent<SpriteButton>().SetDisabled(false);
	    }
	    else if(levelNumber < mNextLockedLevel)
	    {
		    if (levelNumber <= GlobalData.sCurPassedLevel)
		    {
			    stars.gameObject.SetActive(true);
			    // The star count from GlobalData is used directly as an index into starsSprites.
			    stars.sprite = starsSprites[GlobalData.GetLevelStars (levelNumber)];
			    
			    spriteRenderer.sprite = normalLevelIcon;
			    this.gameObject.GetComponent<SpriteButton>().SetDisabled(false);
			    spriteRenderer.color = Color.white;
		    }
		    else if(levelNumber == GlobalData.sCurPassedLevel + 1)
		    {
			    stars.gameObject.SetActive(false);
			    spriteRenderer.sprite = greyLevelIcon;
			    this.gameObject.GetComponent<SpriteButton>().SetDisabled(false);
			    spriteRenderer.color = Color.white;
			    mIsCurLevel = true;
			    // An earlier flash is stopped, so one coroutine runs on the icon.
			    StopAllCoroutines();
			    StartCoroutine(FlashBtn());
		    }
		    else
		    {
			    stars.gameObject.SetActive(false);
			    this.gameObject.GetComponent<SpriteButton>().SetDisabled(true);
			    spriteRenderer.sprite = greyLevelIcon;
			    spriteRenderer.color = new Color(0.9f,0.9f,0.9f, 0.6f);
		    }
	    }
	    else
	    {
		    stars.gameObject.SetActive(false);
		    this.gameObject.GetComponent<SpriteButton>().SetDisabled(true);
		    spriteRenderer.sprite = greyLevelIcon;
		    spriteRenderer.color = new Color(0.9f,0.9f,0.9f, 0.6f);
	    }
	    
    }
		
		
	
	/// <summary>
	/// Moves the red channel between 0.5 and 1 at one unit per second, starting downward. From
	/// white, it reaches 0.5 after half a second and is back at 1 after one second. It stops on the
	/// first frame after mIsCurLevel becomes false.
	/// </summary>
	IEnumerator FlashBtn()
	{
		SpriteRenderer sprRender = this.gameObject.GetComponent<SpriteRenderer>();
		if (sprRender != null)
		{
			Color color = sprRender.color;
			bool add = false;
			float speed = 1.0f;
			while(mIsCurLevel)
			{
				float delta = Time.deltaTime * speed;
				if(add)
				{
					if(color.r + delta >= 1.0f)
					{
						color.r = 1;
						add = !add;
					}
					else
					{
						color.r += delta;
					}
				}
				else
				{
					if(color.r - delta <= 0.5f)
					{
						color.r = 0.5f;
						add = !add;
					}
					else
					{
						color.r -= delta;
					}
				}
				sprRender.color = color;
				yield return null;
			}
		}
	}
}
