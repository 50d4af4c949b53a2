using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests
{
    // Level 1 of a fresh boot in play, its queue ready, the cluster held still and holding only the
    // given balls, "layer_phase_index Type Colour"; colour Head is the queue head's, Other another
    public static GameMap Play(params string[] balls)
    {
        return Play(true, balls);
    }

    // boot false: the same in the level now loading
    public static GameMap Play(bool boot, params string[] balls)
    {
        if (boot)
        {
            TestGame.Boot("Game");
        }
        TestGame.Run("wait 2.5");
        return Set(balls);
    }

    static GameMap Set(string[] balls)
    {
        GameMap map = TestGame.Find<GameMap>();
        map.DeleteAllBalls();
        map.GetCenter().GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        map.GetCenter().transform.rotation = Quaternion.identity;
        EColorType head = Enum.Parse<EColorType>(TestGame.Find<Shooter>().m_ShootingQueue[0].GetComponent<SpriteRenderer>().sprite.name);
        foreach (string b in balls)
        {
            string[] s = b.Split('_', ' ');
            EColorType c = (s[4] == "Head") ? head : (s[4] == "Other") ? (head == EColorType.Red ? EColorType.Blue : EColorType.Red) : Enum.Parse<EColorType>(s[4]);
            map.CreateANewBall(Enum.Parse<EBallType>(s[3]), c, int.Parse(s[0]), int.Parse(s[1]), int.Parse(s[2]));
        }
        return map;
    }

    static string Balls(GameMap map)
    {
        return string.Join(" ", map.mBallDic.OrderBy(k => k.Key).Select(k => k.Key + " " + k.Value.mBallType));
    }

    [Fact]
    public void ShotAtTwoBallsOfTheHeadColourClearsThemAndFillsTheScoreBar()
    {
        TestGame.Boot("Game");
        TestGame.Run("wait 0.5");
        GS_Ready ready = TestGame.Find<GS_Ready>();
        Assert.True(ready.gameObject.activeInHierarchy);
        Assert.Equal("001", ready.m_LevelNumber.text);
        Assert.Equal(3, TestGame.Find<SceneBg>().GetComponentsInChildren<Fish>().Length);
        TestGame.Run("wait 2");
        Assert.True(GuideMgr.IsShowing);
        Assert.Equal(GameLogic.sLevelData.mShootBallCount, Shooter.QueueCount);
        Assert.NotEqual(0f, TestGame.Find<BallCenter>().GetComponent<Rigidbody>().angularVelocity.z);
        List<object> starEvents = new List<object>();
        Action<object> onStar = starEvents.Add;
        EventMgr.AddEventHandler("StarChanged", onStar);
        GameMap map = Set(new string[] { "1_4_0 Color Head", "1_5_0 Color Head", "1_1_0 Color Other" });
        EColorType other = map.GetBall("1_1_0").mColorType;
        TestGame.Run("tap 360 900", "wait 2");
        Assert.Equal("1_1_0 Color", Balls(map));
        // the hit turned the cluster
        Assert.NotEqual(0f, map.GetCenter().GetComponent<Rigidbody>().angularVelocity.z);
        // one comboable ball of six left: two stars, and the bar at 5/6
        Assert.Equal(2, GameLogic.mInstance.mCurStar);
        EventMgr.RemoveEventHandler("StarChanged", onStar);
        Assert.Equal(new object[] { "Increase" }, starEvents);
        Assert.Equal(5f / 6, TestGame.Find<ScoreBar>().m_ScoreProgress.value, 3);
        // the queue's balls all take the colour left on the map
        Assert.All(TestGame.Find<Shooter>().m_ShootingQueue.Where(q => q.activeSelf), q => Assert.Equal(other.ToString(), q.GetComponent<SpriteRenderer>().sprite.name));
        TestGame.Run("press GS_Game.OnReturnBtn", "wait 2");
        Assert.True(TestGame.Find<Menu_Level>().gameObject.activeInHierarchy);
    }

    [Fact]
    public void AQueueLongerThanItsSlotsTakesTheColourLeftAndFiresOn()
    {
        // level 1 with seven balls ready, two more than the slots
        TestGame.Boot("Game");
        TestGame.Run("wait 1");
        StaticData.StaticDataMgr.mInstance.mLevelDataMap[1].mShootBallCount = 7;
        GameLogic.LoadLevelData(1);
        UnityEngine.SceneManagement.SceneManager.LoadScene("Game");
        GameMap map = Play(false, "1_4_0 Color Head", "1_5_0 Color Head", "1_1_0 Color Other");
        string other = map.GetBall("1_1_0").mColorType.ToString();
        Assert.DoesNotContain("Error", TestGame.Out("tap 360 900", "wait 2"));
        Assert.All(TestGame.Find<Shooter>().m_ShootingQueue, q => Assert.Equal(other, q.GetComponent<SpriteRenderer>().sprite.name));
        TestGame.Run("tap 360 900");
        Assert.NotNull(TestGame.Find<FlyBall>());
    }

    [Fact]
    public void ChainStopsAtIceAndStoneThenCutOffBallsDrop()
    {
        // the shot lands at 2_4_1 between 1_4_0 and 1_5_0; the ice and the stone each hold a ball
        // of the colour beyond them, and four balls from 2_5_0 out hang on the chain alone
        GameMap map = Play("1_4_0 Color Head", "1_5_0 Color Head", "1_3_0 Ice Head", "2_3_0 Color Head",
            "1_0_0 Stone Head", "2_0_1 Color Head", "2_5_0 Color Other", "3_5_0 Color Head", "3_5_1 Color Other", "4_5_1 Color Other");
        TestGame.Run("tap 360 900", "wait 1.5");
        Assert.Equal("1_0_0 Stone 1_3_0 Color 2_0_1 Color 2_3_0 Color", Balls(map));
        // seven balls gone: the first compliment
        Assert.Equal(new int[] { 1, 0, 0 }, GameLogic.mInstance.mComplimentCount);
    }

    [Fact]
    public void IcyBombFreezesItsNeighboursAndEachTurnChangeAndSplitBallsAct()
    {
        GameMap map = Play("1_4_0 IcyBomb Yellow", "1_5_0 Color Head", "1_3_0 Color Head", "1_0_0 Change Other", "1_1_0 Split Yellow", "1_2_0 Color Green");
        EColorType other = map.GetBall("1_0_0").mColorType;
        TestGame.Run("tap 360 900", "wait 1.5");
        // the shot's ball too is frozen; the turn's Change ball takes another of the map's colours, the
        // Split ball fills one empty slot beside it
        Assert.NotEqual(other, map.GetBall("1_0_0").mColorType);
        Assert.Contains(map.GetBall("1_0_0").mColorType, new EColorType[] { EColorType.Yellow, EColorType.Green });
        KeyValuePair<string, Ball> split = map.mBallDic.Single(k => k.Key != "1_4_0" && k.Value.mColorType == EColorType.Yellow && k.Value.mBallType == EBallType.Color);
        Assert.Contains(split.Key, map.GetNeighbourBalls("1_1_0", false));
        map.DeleteBall(split.Value, false);
        Assert.Equal("1_0_0 Change 1_1_0 Split 1_2_0 Color 1_3_0 Ice 1_4_0 Color 1_5_0 Ice 2_4_1 Ice", Balls(map));
    }

    [Fact]
    public void BombShotAndWallTouchLoseWithTheirReason()
    {
        Play("1_4_0 Bomb White", "1_5_0 Bomb White");
        TestGame.Run("tap 360 900", "wait 2");
        Assert.Equal(EGameResult.Lose, GameLogic.mInstance.mGameResult);
        Assert.True(TestGame.Find<GS_Result>().m_Lose_Tip1_HitBomb.activeInHierarchy);

        // a ball placed on the right wall is taken off at once; one near it shows the Spin tip,
        // and loses when the turning cluster brings it to the wall
        GameMap map = Play("1_0_0 Color Red", "7_0_0 Color Red", "8_0_4 Color Red");
        TestGame.Run("wait 0.6");
        Assert.Equal("1_0_0 Color 8_0_4 Color", Balls(map));
        Assert.True(GS_Game.mInstance.m_UseSpinTip.m_TipText.gameObject.activeSelf);
        Assert.Equal(EGameResult.NotYet, GameLogic.mInstance.mGameResult);
        map.GetCenter().GetComponent<Rigidbody>().angularVelocity = new Vector3(0, 0, -0.5f);
        TestGame.Run("wait 2");
        GS_Result result = TestGame.Find<GS_Result>();
        Assert.True(result.m_Lose_Tip1_HitWall.activeInHierarchy);
        Assert.False(result.m_Lose_Tip1_HitBomb.activeInHierarchy);
    }

    [Fact]
    public void CentreShotWinsOnlyWithAStar()
    {
        GameMap map = Play();
        TestGame.Run("tap 360 900", "wait 1.5");
        // no star yet: a miss, its ball left by the centre
        Assert.Equal(EGameResult.NotYet, GameLogic.mInstance.mGameResult);
        Assert.Equal(1, map.GetBallCount());
        Assert.Equal(4, Shooter.QueueCount);
        map.DeleteAllBalls();
        GameLogic.mInstance.UpdateStars(4);
        TestGame.Run("tap 360 900", "wait 2");
        Assert.Equal(EGameResult.Win, GameLogic.mInstance.mGameResult);
        Assert.Equal(1, GlobalData.GetLevelStars(1));
        Assert.Equal(1, GlobalData.sCurPassedLevel);
        Assert.True(TestGame.Find<GS_Result>().m_WinUI.activeInHierarchy);
    }

    [Fact]
    public void AimLineThenMissesUntilTheQueueEmptiesBringThePunishVolley()
    {
        GameMap map = Play("1_0_0 Color Red", "1_3_0 Color Blue");
        LineRenderer line = TestGame.Find<Shooter>().m_ShootingLine;
        // held towards the right wall: the line ends there; with Laser it bounces twice more
        Host.mousePosition = new Vector3(700, 700, 0);
        Host.SetMouseButton(0, true);
        Host.Step();
        Assert.True(line.gameObject.activeInHierarchy);
        Assert.Equal(2, line.positionCount);
        Assert.Equal(3.5f, line.GetPosition(1).x, 2);
        Shooter.SetShootingLineReflection(true);
        Host.Step();
        Assert.Equal(4, line.positionCount);
        Host.SetMouseButton(0, false);
        Host.Step();
        // each shot bounces off the right, top and left walls and is lost at the bottom
        for (int shot = 1; ; ++shot)
        {
            Assert.NotNull(TestGame.Find<FlyBall>());
            while (TestGame.Find<FlyBall>() != null)
            {
                Host.Step();
            }
            if (shot == 5)
            {
                break;
            }
            Assert.Equal(5 - shot, Shooter.QueueCount);
            TestGame.Run("wait 0.6", "tap 700 700");
        }
        Assert.Equal(2, map.GetBallCount());
        Assert.Equal(GameLogic.sLevelData.mAddBallCount, Host.AllObjects.Count(go => go.GetComponent<PunishBall>() != null));
        TestGame.Run("wait 1.5");
        Assert.DoesNotContain(Host.AllObjects, go => go.GetComponent<PunishBall>() != null);
        Assert.InRange(map.GetBallCount(), 3, 5);
        Assert.Equal(5, Shooter.QueueCount);
    }
}
