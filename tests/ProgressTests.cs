using UnityEngine;
using Xunit;

public class ProgressTests
{
    [Fact]
    public void VoiceWheelGrantsItsItemAtTheThreshold()
    {
        TestGame.Boot();
        TestGame.Run("wait 1");
        // hidden first, so that it saves its own counts before the test's
        TestGame.Find<SoundGame>().gameObject.SetActive(false);
        CryptoPrefs.SetInt("SG:CurRotationCount", 150);
        CryptoPrefs.Save();
        TestGame.Boot(restart: true);
        TestGame.Run("wait 1");
        SoundGame game = TestGame.Find<SoundGame>();
        int spins = ItemMgr.mInstance.GetItemCnt(1);
        TestGame.Run("wait 5");
        Assert.Equal("150", game.m_RotationCount.text);
        // half the loudest level: 55 degrees a second, a turn in 6.5 s, then the award takes 2.7 s;
        // the item comes 1 s in, and the level map hides the wheel before the award ends
        TestGame.Run("mic 0.5", "wait 8", "press Menu_Start.OnStartBtn", "wait 2", "press Menu_Level.OnMenuReturnBtn", "wait 10");
        Assert.Equal(spins + 1, ItemMgr.mInstance.GetItemCnt(1));
        Assert.Equal("52", game.m_RotationCount.text);
        Assert.Equal(52f / 200f, game.m_Progress.value, 3);
        Assert.Same(game.m_ProtuctionItemIcons[1], game.m_ItemIcon.sprite);
        Assert.Equal(1, CryptoPrefs.GetInt("SG:CurAwardCount", 0));
    }

    [Fact]
    public void ShowOnceGuideStaysClosedAfterRestart()
    {
        TestGame.Boot();
        // the level map's guide shows when the state changes, 0.75 s into the blackout
        TestGame.Run("wait 1", "press Menu_Start.OnStartBtn", "wait 1", "tap 10 10");
        Assert.True(GuideMgr.IsShowing);
        TestGame.Run("wait 1", "tap 10 10");
        Assert.False(GuideMgr.IsShowing);
        TestGame.Boot(restart: true);
        TestGame.Run("wait 1", "press Menu_Start.OnStartBtn", "wait 2");
        Assert.True(TestGame.Find<Menu_Level>().gameObject.activeInHierarchy);
        Assert.False(GuideMgr.IsShowing);
    }

    [Fact]
    public void ProgressSurvivesARestart()
    {
        TestGame.Boot("Game");
        TestGame.Run("wait 3", "tap 10 10");
        // the centre bared and three stars: a shot at it wins level 1
        TestGame.Find<GameMap>().DeleteAllBalls();
        GameLogic.mInstance.UpdateStars(0);
        TestGame.Run("tap 360 640", "wait 2");
        Assert.Equal(EGameResult.Win, GameLogic.mInstance.mGameResult);
        AdManager.ShowAwardedAd();
        int spins = ItemMgr.mInstance.GetItemCnt(1);
        int ads = AdManager.GetShowAwardedAdLeftCount();
        TestGame.Boot(restart: true);
        TestGame.Run("wait 1", "press Menu_Start.OnStartBtn", "wait 2");
        Assert.Equal("3", TestGame.Find<Menu_Level>().m_StarCountText.text);
        foreach (GameObject go in Host.AllObjects)
        {
            LevelIcon icon = go.GetComponent<LevelIcon>();
            if (icon != null && icon.levelNumber <= 2)
            {
                Assert.Equal(icon.levelNumber == 1, icon.stars.gameObject.activeSelf);
                Assert.Equal(1f, go.GetComponent<SpriteRenderer>().color.a);
            }
        }
        Assert.Equal(spins, ItemMgr.mInstance.GetItemCnt(1));
        Assert.Equal(ads, AdManager.GetShowAwardedAdLeftCount());
        GuideMgr.ShowGuide("引导-发射球提示");
        Assert.False(GuideMgr.IsShowing);
    }
}
