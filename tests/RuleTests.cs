/*
 * Checks the cluster geometry and the rules that GameMap, UnlockMgr and StaticDataMgr apply. Most
 * tests build a cluster ball by ball on an empty map from PlayTests.Play(). Slots are keyed by
 * GameMap.BallID(layer, phase, index), with the layer first, and Ids turns a set of balls into the
 * sorted, space-joined form the asserts compare. The geometry tests measure distances from the
 * balls' transforms and compare them with the map's own answers, so they hold at any rotation of
 * the cluster.
 */
using System.Collections.Generic;
using System.Linq;
using StaticData;
using StaticData.Data;
using UnityEngine;
using Xunit;

public class RuleTests
{
    /// <summary>
    /// Sorting makes the result independent of the order in which the balls are enumerated.
    /// </summary>
    static string Ids(IEnumerable<Ball> balls)
    {
        return string.Join(" ", balls.Select(b => GameMap.BallID(b.mLayer, b.mPhase, b.mIndex)).OrderBy(s => s));
    }

    [Fact]
    public void SlotIdsAndPositionsMatchInATurnedCluster()
    {
        GameMap map = PlayTests.Play();
        Transform center = map.GetCenter().transform;
        // The centre is turned before the layers are created, so every slot position lies in the
        // rotated frame.
        center.rotation = Quaternion.Euler(0, 0, 37);
        for (int layer = 0; layer < 3; ++layer)
        {
            map.CreateANewLayerBalls(EBallType.Color, EColorType.Red);
        }
        // Ring n holds 6n slots: 6 + 12 + 18 = 36. Creating at an occupied slot returns null.
        Assert.Equal(36, map.GetBallCount());
        Assert.Null(map.CreateANewBall(EBallType.Color, EColorType.Red, 2, 1, 1));
        foreach (KeyValuePair<string, Ball> kvp in map.mBallDic)
        {
            Vector3 p = kvp.Value.transform.position;
            // A point shifted by (0.1, -0.1) from a ball's centre still maps to that ball's id.
            Assert.Equal(kvp.Key, map.GetBallIDByPosition(p + new Vector3(0.1f, -0.1f, 0)));
        }
        // ring 1, phase 0 lies along the turned x axis, one ball out
        Vector3 d = map.GetBall("1_0_0").transform.position - center.position;
        Assert.Equal(GameMap.BallDiameter, d.magnitude, 3);
        Assert.Equal(37f, Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg, 1);
        // Empty string, not null, both for the centre itself and for a point in no slot.
        Assert.Equal(string.Empty, map.GetBallIDByPosition(center.position));
        Assert.Equal(string.Empty, map.GetBallIDByPosition(center.position + new Vector3(3, 0, 0)));
    }

    [Fact]
    public void NeighboursAreTheSlotsOneBallAway()
    {
        GameMap map = PlayTests.Play();
        for (int layer = 0; layer < 4; ++layer)
        {
            map.CreateANewLayerBalls(EBallType.Color, EColorType.Red);
        }
        foreach (Ball ball in map.mBallDic.Values.Where(b => b.mLayer < 4))
        {
            // Neighbours are measured as balls whose centres are one diameter away, within 0.01.
            List<Ball> near = map.mBallDic.Values.Where(b => Mathf.Abs((b.transform.position - ball.transform.position).magnitude - GameMap.BallDiameter) < 0.01f).ToList();
            // A ring-1 ball has only five neighbours because its sixth adjacent place is the
            // centre, which is not in mBallDic; layers below 4 are fully surrounded by the ring-4
            // balls.
            Assert.Equal(ball.mLayer == 1 ? 5 : 6, near.Count);
            Assert.Equal(Ids(near), string.Join(" ", map.GetNeighbourBalls(ball.mLayer, ball.mPhase, ball.mIndex, false).OrderBy(s => s)));
        }
        map.DeleteBall(map.GetBall("2_0_0"), false);
        // With true only occupied slots come back: after 2_0_0 is deleted, 1_0_0 keeps four; with
        // false the empty 2_0_0 is still listed.
        Assert.Equal("1_1_0 1_5_0 2_0_1 2_5_1", string.Join(" ", map.GetNeighbourBalls("1_0_0", true).OrderBy(s => s)));
        Assert.Contains("2_0_0", map.GetNeighbourBalls("1_0_0", false));
    }

    [Fact]
    public void UnlinkedBallsAreThoseNoChainJoinsToTheCentre()
    {
        GameMap map = PlayTests.Play();
        // 1_0_0, 2_0_1 and 3_0_2 form a chain that reaches ring 1, while the other three touch no
        // ring-1 ball, so only those three are unlinked.
        foreach (string id in new string[] { "1_0_0", "2_0_1", "3_0_2", "2_3_0", "3_3_0", "3_2_1" })
        {
            string[] s = id.Split('_');
            map.CreateANewBall(EBallType.Color, EColorType.Red, int.Parse(s[0]), int.Parse(s[1]), int.Parse(s[2]));
        }
        Assert.Equal("2_3_0 3_2_1 3_3_0", Ids(map.GetUnlinkedBalls()));
    }

    [Fact]
    public void ColourListTakesColourSplitAndChangeBalls()
    {
        GameMap map = PlayTests.Play();
        EBallType[] types = { EBallType.Color, EBallType.Split, EBallType.Change, EBallType.Ice, EBallType.Stone, EBallType.Bomb };
        for (int i = 0; i < types.Length; ++i)
        {
            // Enum arithmetic gives each of the six types a different colour.
            map.CreateANewBall(types[i], EColorType.Yellow + i, 1, i, 0);
        }
        map.CreateANewBall(EBallType.IcyBomb, EColorType.White, 2, 0, 0);
        map.CreateANewBall(EBallType.Color, EColorType.Red, 2, 0, 1);
        // Exactly three colours are expected, so Ice, Stone, Bomb and IcyBomb add none to the
        // list.
        Assert.Equal(new EColorType[] { EColorType.Yellow, EColorType.Red, EColorType.Green }, map.GetBallsColorList().OrderBy(c => c));
        Assert.Equal(5, map.GetComboableBallCount());
        // in the game a RAND ball gets a colour
        Assert.NotEqual(EColorType.None, map.CreateANewBall(EBallType.Color, EColorType.RAND, 2, 1, 0).mColorType);
    }

    [Fact]
    public void SpinLosesTheBallsAFullTurnCarriesIntoAWall()
    {
        GameMap map = PlayTests.Play();
        // up-left at 60 degrees; the nearest walls, left and right, are 3.5 from the centre
        for (int layer = 1; layer <= 9; ++layer)
        {
            map.CreateANewBall(EBallType.Color, EColorType.Red, layer, 1, 0);
        }
        // Of the nine balls in one row, only rings 7 to 9 are reported; the inner six clear the
        // walls over a full turn.
        Assert.Equal("7_1_0 8_1_0 9_1_0", Ids(map.FindSpinLosingBalls()));
    }

    [Fact]
    public void NextLevelLockIsTheNearestLevelLockAboveUpToTheMax()
    {
        TestGame.Boot();
        TestGame.Run("wait 1");
        // the Item lock (param 2) is never one
        Assert.Equal(11, UnlockMgr.GetNextLevelLockData(1, 10000).mLockParam1);
        Assert.Equal(11, UnlockMgr.GetNextLevelLockData(10, 11).mLockParam1);
        Assert.Null(UnlockMgr.GetNextLevelLockData(1, 10));
        Assert.Equal(21, UnlockMgr.GetNextLevelLockData(11, 10000).mLockParam1);
        Assert.Null(UnlockMgr.GetNextLevelLockData(21, 10000));
    }

    [Fact]
    public void LocksOpenOnceWhenTheStarsReachThem()
    {
        TestGame.Boot();
        TestGame.Run("wait 1");
        List<int> opened = new List<int>();
        // Records the star requirement of each lock reported by the event.
        System.Action<object> handler = o => opened.Add(((LockData)o).mNeedStarCount);
        EventMgr.AddEventHandler("LockStateChanged", handler);
        GlobalData.SetLevelStars(1, 2);
        UnlockMgr.UpdateLockStates();
        GlobalData.SetLevelStars(1, 3);
        // Two stars open nothing, three open the 3-star lock, and the repeated update opens
        // nothing more, so each lock is reported only once.
        UnlockMgr.UpdateLockStates();
        UnlockMgr.UpdateLockStates();
        for (int i = 2; i <= 5; ++i)
        {
            GlobalData.SetLevelStars(i, 3);
        }
        // Five levels at three stars total 15, which opens the 15-star lock.
        UnlockMgr.UpdateLockStates();
        EventMgr.RemoveEventHandler("LockStateChanged", handler);
        Assert.Equal(new int[] { 3, 15 }, opened);
        Assert.True(UnlockMgr.IsUnlocked(0));
        Assert.False(UnlockMgr.IsUnlocked(2));
        // an open lock is no next lock, and stays open after a restart
        Assert.Equal(21, UnlockMgr.GetNextLevelLockData(1, 10000).mLockParam1);
        TestGame.Boot(restart: true);
        TestGame.Run("wait 1");
        // Open states are saved and read back after the restart.
        Assert.True(UnlockMgr.IsUnlocked(1) && UnlockMgr.IsUnlocked(3));
    }

    [Fact]
    public void TablesReloadInTheSystemLanguage()
    {
        TestGame.Boot();
        TestGame.Run("wait 1");
        StaticDataMgr data = StaticDataMgr.mInstance;
        data.LoadData();
        // Table sizes: 11 levels, 2 items, 5 guides, 3 IAP products and 3 locks; a missing string
        // key yields an empty string.
        Assert.Equal(new int[] { 11, 2, 5, 3, 3 }, new int[] { data.mLevelDataMap.Count, data.mItemDataMap.Count, data.mGuideDataMap.Count, data.mIAPDataMap.Count, data.mLockDataMap.Count });
        Assert.Equal("Spin", StringMgr.Get("Item_Spin_Name"));
        Assert.Equal(string.Empty, StringMgr.Get("NoSuchString"));
        Application.systemLanguage = SystemLanguage.ChineseSimplified;
        data.LoadData();
        // The language is read when the data loads, so the Chinese strings stay until the next
        // LoadData; the final reload puts the English tables back.
        Application.systemLanguage = SystemLanguage.English;
        Assert.Equal("旋转", StringMgr.Get("Item_Spin_Name"));
        data.LoadData();
    }
}
