using System;
using System.IO;
using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void BootReachesTheMenuStartState()
    {
        TestGame.Boot();
        TestGame.Run("wait 2");
        Assert.Equal("Menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.True(TestGame.Find<Menu_Start>().gameObject.activeInHierarchy);
        Assert.False(TestGame.Find<MenuMgr>().transform.Find("Level").gameObject.activeSelf);
        Assert.Equal(11, StaticData.StaticDataMgr.mInstance.mLevelDataMap.Count);

        // The start itself, in the same save folder: its first screen is whole, and its quit saves what the game
        // saves on its way out (the wheel's count), so the next boot shows it
        Host.Reset();
        Console.SetIn(new StringReader("screen\nmic 1\nwait 40\nscreen\nquit\n"));
        string output = TestGame.Out(() => Program.Main(new string[0]));
        Assert.DoesNotContain("Error", output);
        Assert.Contains("> screen\nscene Menu, MenuMgr state Start\n", output);
        Assert.Contains("slider SoundGameUI/m_Progress 0.11", output);
        CryptoPrefs.Reload();
        Assert.Equal(11, CryptoPrefs.GetInt("SG:CurRotationCount", 0));
        TestGame.Boot(restart: true);
        TestGame.Run("wait 1");
        Assert.Equal("11", TestGame.Find<SoundGame>().m_RotationCount.text);
    }
}
