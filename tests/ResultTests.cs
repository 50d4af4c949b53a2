/*
 * Plays whole rounds through the TestGame harness and checks what comes after them: the result
 * screen, saved progress, level locks and the item buttons. Each test boots a scene with
 * PlayTests.Play or TestGame.Boot and drives it with typed commands through TestGame.Run. It then
 * reads state straight from static singletons such as GameLogic.mInstance, GlobalData and
 * ItemMgr.mInstance. That state is shared, so these tests depend on the assembly-wide setting in
 * TestGame.cs that stops xunit running them in parallel.
 */
using System.Linq;
using StaticData;
using UnityEngine;
using Xunit;

public class ResultTests
{
    /// <summary>
    /// Finds a button by GameObject name among all live objects; First throws when no object has
    /// both that name and an ItemBtn, so a renamed button fails here and not later as a null.
    /// </summary>
    static ItemBtn Item(string name)
    {
        return Host.AllObjects.First(go => go.name == name && go.GetComponent<ItemBtn>() != null).GetComponent<ItemBtn>();
    }

    [Fact]
    public void WinSavesTheStarsAndContinueOpensTheNextLevel()
    {
        PlayTests.Play("1_4_0 Color Head", "1_5_0 Color Head");
        // One shot, then 1.5 s of game time; the next asserts expect the pair cleared, three stars
        // and level 1's guide on screen.
        TestGame.Run("tap 360 900", "wait 1.5");
        // the cluster is gone: three stars, and level 1's guide to shoot the centre
        Assert.Equal(3, GameLogic.mInstance.mCurStar);
        Assert.True(GuideMgr.IsShowing);
        // This tap closes the guide, and the asserts after the wait show the win already stored in
        // GlobalData: three stars for level 1 and 1 as the passed level.
        TestGame.Run("tap 360 900", "wait 1");
        Assert.Equal(3, GlobalData.GetLevelStars(1));
        Assert.Equal(1, GlobalData.sCurPassedLevel);
        GS_Result result = TestGame.Find<GS_Result>();
        // Nine seconds covers the star and award sequence; the continue button stays hidden while
        // the unlock panel is up.
        TestGame.Run("wait 9");
        // the stars, then the panel of the Laser whose lock three stars open, and no buttons yet
        Assert.All(result.m_Win_Stars, s => Assert.True(s.activeSelf));
        Assert.True(result.m_AwardPanel.m_UnlockTitle.activeInHierarchy);
        Assert.False(result.m_Win_ContinueBtn.activeSelf);
        // The award panel must be closed before Continue; after it, level 2 loads with 18 balls
        // and sLevelID and sCurLevel both read 2.
        TestGame.Run("press GameResultAwardItemPanel.OnReturnBtn", "wait 1.5", "press GS_Result.OnContinueButton", "wait 3");
        Assert.Equal(2, GameLogic.sLevelID);
        Assert.Equal(2, GlobalData.sCurLevel);
        Assert.Equal(18, TestGame.Find<GameMap>().GetBallCount());
    }

    [Fact]
    public void ThreeStarsOnLevelTenAwardTwoItemsAndTheLockedNextLevelLeadsToTheMap()
    {
        TestGame.Boot("Game");
        TestGame.Run("wait 1");
        GlobalData.sCurLevel = 10;
        // Points GlobalData and GameLogic at level 10 and reloads the scene, so the round that
        // follows plays level 10's data.
        GameLogic.LoadLevelData(10);
        UnityEngine.SceneManagement.SceneManager.LoadScene("Game");
        PlayTests.Play(false, "1_4_0 Color Head", "1_5_0 Color Head");
        // Sums items 1 and 2 before the round, so the check that follows needs only the total to
        // rise by the two awarded items, whichever of the two ids they go to.
        int items = ItemMgr.mInstance.GetItemCnt(1) + ItemMgr.mInstance.GetItemCnt(2);
        TestGame.Run("tap 360 900", "wait 1.5", "tap 360 900", "wait 10");
        GS_Result result = TestGame.Find<GS_Result>();
        Assert.Equal(2, GameLogic.mInstance.mAwardItemCount);
        Assert.Equal(items + 2, ItemMgr.mInstance.GetItemCnt(1) + ItemMgr.mInstance.GetItemCnt(2));
        // the Laser's unlock first, then the award
        Assert.True(result.m_AwardPanel.m_UnlockTitle.activeInHierarchy);
        // The same panel shows twice: first the unlock, then, after a return press, the award with
        // its count of 2.
        TestGame.Run("press GameResultAwardItemPanel.OnReturnBtn", "wait 1");
        Assert.True(result.m_AwardPanel.m_AwardTitle.activeInHierarchy);
        Assert.Equal("2", result.m_AwardPanel.m_ItemCont.text);
        TestGame.Run("press GameResultAwardItemPanel.OnReturnBtn", "wait 1.5", "press GS_Result.OnContinueButton", "wait 0.5");
        // level 11 waits behind the lock at 11
        Assert.True(result.m_Win_NextLevelLockedTip.m_TipText.gameObject.activeSelf);
        TestGame.Run("wait 4");
        Assert.True(TestGame.Find<Menu_Level>().gameObject.activeInHierarchy);
    }

    [Fact]
    public void WithNoLockAheadTheLevelAfterThePassedOneIsPlayable()
    {
        TestGame.Boot("Game");
        TestGame.Run("wait 1");
        // every level lock open: level 11, next after the passed 10, is held back by none
        CryptoPrefs.SetBool("Lock:1", true);
        CryptoPrefs.SetBool("Lock:2", true);
        GlobalData.sCurLevel = 10;
        GlobalData.sCurPassedLevel = 10;
        TestGame.Find<GS_Result>().OnContinueButton();
        TestGame.Run("wait 3");
        Assert.Equal(11, GameLogic.sLevelID);
        // Saving keeps level 11 reached, so after the restart its icon draws at full alpha.
        GlobalData.Save();
        TestGame.Boot(restart: true);
        TestGame.Run("wait 1", "press Menu_Start.OnStartBtn", "wait 2");
        Assert.Equal(1f, MenuTests.Icon(11).GetComponent<SpriteRenderer>().color.a);
    }

    [Fact]
    public void LoseThenSpinFlingsOffTheWallBallAndPlayGoesOn()
    {
        GameMap map = PlayTests.Play("1_0_0 Color Red", "1_1_0 Color Red", "8_0_4 Color Red");
        TestGame.Run("wait 0.6");
        // Turning the centre by hand carries the ring-8 ball into a wall, which loses the round.
        map.GetCenter().GetComponent<Rigidbody>().angularVelocity = new Vector3(0, 0, -0.5f);
        TestGame.Run("wait 1");
        GS_Result result = TestGame.Find<GS_Result>();
        Assert.True(result.m_LoseUI.activeInHierarchy);
        Assert.False(result.m_Lose_UseSpinItemUI.activeInHierarchy);
        // a second later, the offer of the Spin one owns
        TestGame.Run("wait 1.5");
        Assert.True(result.m_Lose_UseSpinItemUI.activeInHierarchy);
        Assert.Equal("3", result.m_Lose_SpinCountText.text);
        // Using a Spin continues the round: item 1 drops from 3 to 2, the ring-8 ball is gone, the
        // result is NotYet and a new tap fires a FlyBall.
        TestGame.Run("press GS_Result.OnUseSpinItemToContinue", "wait 7");
        Assert.True(GS_Game.mInstance.gameObject.activeInHierarchy);
        Assert.Equal(EGameResult.NotYet, GameLogic.mInstance.mGameResult);
        Assert.Equal(2, ItemMgr.mInstance.GetItemCnt(1));
        Assert.Equal("1_0_0 1_1_0", string.Join(" ", map.mBallDic.Keys.OrderBy(k => k)));
        TestGame.Run("tap 360 900");
        Assert.NotNull(TestGame.Find<FlyBall>());
    }

    [Fact]
    public void ItemsCountCoolDownStopAtTheLevelLimitAndWaitForTheirLock()
    {
        PlayTests.Play("1_0_0 Color Red");
        ItemBtn spin = Item("Spin");
        ItemBtn laser = Item("Laser");
        // A use takes one from the count (3 to 2) and starts a 4 s cool-down shown in m_CDText.
        TestGame.Run("press ItemBtn.OnItemClicked Spin");
        Assert.Equal("2", spin.mCountText.text);
        Assert.Equal("4", spin.m_CDText.text);
        // cooling down: refused
        TestGame.Run("wait 1", "press ItemBtn.OnItemClicked Spin");
        Assert.Equal("3", spin.m_CDText.text);
        Assert.Equal("2", spin.mCountText.text);
        // a second use, then level 1's limit of two
        TestGame.Run("wait 4.5", "press ItemBtn.OnItemClicked Spin", "wait 5.5");
        Assert.False(spin.m_CDText.gameObject.activeSelf);
        TestGame.Run("press ItemBtn.OnItemClicked Spin");
        Assert.Equal("1", spin.mCountText.text);
        Assert.True(spin.m_ItemTip.m_TipText.gameObject.activeSelf);
        Assert.Equal(StringMgr.Get("达到本关最大使用次数提示"), spin.m_ItemTip.m_TipText.text);
        // the Laser waits for its lock (three stars)
        TestGame.Run("press ItemBtn.OnItemClicked Laser");
        Assert.Equal("3", laser.mCountText.text);
        Assert.True(laser.m_ItemTip.m_TipText.gameObject.activeSelf);
        Assert.Equal(StringMgr.Get("道具未解锁"), laser.m_ItemTip.m_TipText.text);
        // none left: the shop
        ItemMgr.mInstance.AddItem(1, -1);
        TestGame.Run("press ItemBtn.OnItemClicked Spin");
        Assert.True(TestGame.Find<ShopMgr>().m_Panel.activeInHierarchy);
    }
}
