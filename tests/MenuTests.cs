/*
 * Tests the menu through what a player sees. Icon finds a level's LevelIcon among all live
 * objects, and On turns its world position into screen coordinates with Camera.main to build tap
 * or drag commands. One test walks from the start button into level 1; the theory writes level
 * progress into GlobalData, saves it, reboots, and reads each icon's look.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// This is a linear scan over every live object. It returns null for a level with no icon, and
    /// On would then throw on Icon(level).transform.
    /// </summary>
    public static LevelIcon Icon(int level)
    {
        foreach (GameObject go in Host.AllObjects)
        {
            LevelIcon icon = go.GetComponent<LevelIcon>();
            if (icon != null && icon.levelNumber == level)
            {
                return icon;
            }
        }
        return null;
    }

    // "tap X Y" (or "drag X Y X Y-dy") at the icon's place on screen
    static string On(string command, int level, int dy = 0)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(Icon(level).transform.position);
        string at = Mathf.RoundToInt(p.x) + " " + Mathf.RoundToInt(p.y);
        // With dy, the drag ends dy pixels lower on screen. An icon at (360.4, 812.6) with dy 50
        // gives "drag 360 813 360 763".
        return command + " " + at + ((dy != 0) ? " " + Mathf.RoundToInt(p.x) + " " + Mathf.RoundToInt(p.y - dy) : string.Empty);
    }

    [Fact]
    public void StartButtonThenLevelOneIconPlaysLevelOne()
    {
        TestGame.Boot();
        TestGame.Run("wait 1", "press Menu_Start.OnStartBtn", "wait 2");
        Assert.True(TestGame.Find<Menu_Level>().gameObject.activeInHierarchy);
        Assert.False(TestGame.Find<SoundGame>().gameObject.activeInHierarchy);
        Assert.True(GuideMgr.IsShowing);
        // a greyed icon, then a drag released on level 1's icon: neither opens a level
        TestGame.Run(On("tap", 2), "wait 2", On("drag", 1, 50), "wait 2");
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        // a double tap opens the level once
        string tapOne = On("tap", 1);
        TestGame.Run(tapOne, "wait 0.3", tapOne, "wait 0.6");
        GameLogic game = TestGame.Find<GameLogic>();
        TestGame.Run("wait 2");
        // The same GameLogic two seconds later shows that the second tap, 0.3 s after the first,
        // did not load the level again.
        Assert.Same(game, TestGame.Find<GameLogic>());
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        Assert.Equal(1, GameLogic.sLevelID);
        Assert.Equal(6, TestGame.Find<GameMap>().GetBallCount());
    }

    // Per icon: its stars when passed, F the next level (flashing), L greyed
    [Theory]
    [InlineData(3, 3, "3 3 3 F L L L L L L L", "6")]
    [InlineData(10, 1, "1 1 1 1 1 1 1 1 1 1 L", "5")]
    [InlineData(10, 2, "2 2 2 2 2 2 2 2 2 2 F", null)]
    public void LevelIconsFollowProgressAndLocks(int passed, int stars, string icons, string starsNeeded)
    {
        TestGame.Boot();
        TestGame.Run("wait 1");
        GlobalData.sCurPassedLevel = passed;
        for (int i = 1; i <= passed; ++i)
        {
            GlobalData.SetLevelStars(i, stars);
        }
        // Lock states are updated before the save, and the restart rebuilds the menu from what was
        // saved.
        UnlockMgr.UpdateLockStates();
        GlobalData.Save();
        TestGame.Boot(restart: true);
        TestGame.Run("wait 1", "press Menu_Start.OnStartBtn", "wait 2");
        List<string> states = new List<string>();
        for (int i = 1; i <= Scenes.LevelCount; ++i)
        {
            LevelIcon icon = Icon(i);
            Color c = icon.GetComponent<SpriteRenderer>().color;
            // A passed icon shows its stars sprite, named here from its seventh character on;
            // otherwise alpha below 1 means locked, red below 1 the flashing next level, and "?"
            // anything else.
            states.Add(icon.stars.gameObject.activeSelf ? icon.stars.sprite.name.Substring(6) : (c.a < 1) ? "L" : (c.r < 1) ? "F" : "?");
        }
        Assert.Equal(icons, string.Join(" ", states));
        Menu_Level menu = TestGame.Find<Menu_Level>();
        // For example, three levels with three stars each gives "9".
        Assert.Equal((passed * stars).ToString(), menu.m_StarCountText.text);
        Assert.Equal(passed + 1, menu.m_CurLevelGlow.transform.parent.GetComponent<LevelIcon>().levelNumber);
        // the map opened from the boot has scrolled to the next level
        float y = Camera.main.WorldToScreenPoint(Icon(passed + 1).transform.position).y;
        // This holds only if the menu scrolled so that the next level's icon is within the
        // screen's height.
        Assert.InRange(y, 0, Screen.height);
        TextMesh need = TestGame.Find<LevelSplitLine>().m_StarCountText;
        // An inactive count text reads as null, which the all-two-stars case expects.
        Assert.Equal(starsNeeded, need.gameObject.activeSelf ? need.text : null);
    }
}
