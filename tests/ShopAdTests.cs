/*
 * Checks purchases, price updates, banner ads, rewarded ads and interstitials from the level map
 * and the game scene. Store and ad network answers are switched with IAPNative.AnswerPaid and
 * MobileAds.NoFill. Results are read from printed output captured with TestGame.Out, from
 * BannerView.AnyShowing and from item counts.
 */
using System;
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopAdTests
{
    static string Price(string refName)
    {
        // A missing button or Price child fails with a NullReferenceException.
        return GameObject.Find(refName).transform.Find("Price").GetComponent<Text>().text;
    }

    /// <summary>
    /// Shared start: no banner on the start screen, one once the level map is open.
    /// </summary>
    static void ToLevelMap()
    {
        TestGame.Boot();
        TestGame.Run("wait 2");
        Assert.False(BannerView.AnyShowing);
        TestGame.Run("press Menu_Start.OnStartBtn", "wait 3");
        Assert.True(BannerView.AnyShowing);
    }

    [Fact]
    public void ShopPurchaseAnswersUnpaidAndAddsNothing()
    {
        ToLevelMap();
        // a second Show while open: each answer still reaches the action once
        TestGame.Run("press Menu_Level.OnMenuShopBtn", "press Menu_Level.OnMenuShopBtn");
        Assert.Equal("0.99", Price("Spin5"));
        Assert.Equal("20", GameObject.Find("Spin20NoAd").transform.Find("Count").GetComponent<Text>().text);
        // An unpaid answer prints the failure once, hides the black mask and leaves the Spin count
        // at 3.
        string o = TestGame.Out("press IAPItemButton.OnClick Spin5");
        Assert.Contains("buy com.example.game.spin5 -> OnIAPFailed", o);
        Assert.Single(o.Split('\n'), l => l.Contains("Buy Failed"));
        Assert.False(IAPManager.mInstance.m_BlackMask.activeSelf);
        Assert.Equal(3, ItemMgr.mInstance.GetItemCnt(1));
        TestGame.Run("press ShopMgr.OnCloseBtn");
    }

    [Fact]
    public void PaidPurchaseAddsItemsAndRemoveAdsLastsAcrossRestart()
    {
        ToLevelMap();
        // From here the store answers purchases as paid.
        IAPNative.AnswerPaid(true);
        TestGame.Run("press Menu_Level.OnMenuShopBtn");
        Assert.Contains("Buy Success", TestGame.Out("press IAPItemButton.OnClick Laser5"));
        // Laser5 adds five: item 2 goes from 3 to 8, and the banner stays.
        Assert.Equal(8, ItemMgr.mInstance.GetItemCnt(2));
        Assert.True(BannerView.AnyShowing);
        Assert.Contains("Buy Success", TestGame.Out("press IAPItemButton.OnClick Spin20NoAd"));
        // Spin20NoAd adds twenty (3 to 23) and removes the banner.
        Assert.Equal(23, ItemMgr.mInstance.GetItemCnt(1));
        Assert.False(BannerView.AnyShowing);
        Assert.False(IAPManager.mInstance.m_BlackMask.activeSelf);
        TestGame.Run("press ShopMgr.OnCloseBtn");

        // A restart keeps the save folder, so both the ad removal and the count of 23 are still
        // there.
        TestGame.Boot("Start", true);
        TestGame.Run("wait 2", "press Menu_Start.OnStartBtn", "wait 3");
        Assert.False(BannerView.AnyShowing);
        Assert.Equal(23, ItemMgr.mInstance.GetItemCnt(1));
    }

    [Fact]
    public void PriceUpdateShowsOnTheButtonAndMalformedChangesNothing()
    {
        ToLevelMap();
        TestGame.Run("press Menu_Level.OnMenuShopBtn");
        EventMgr.FireEvent("UpdateProductPrice", "com.example.game.spin5|1.49");
        Assert.Equal("1.49", Price("Spin5"));
        // A payload without the '|' separator prints an error and leaves Laser5's price unchanged.
        Assert.Contains("Error:", TestGame.Out(() => EventMgr.FireEvent("UpdateProductPrice", "com.example.game.laser5")));
        Assert.Equal("0.99", Price("Laser5"));
        TestGame.Run("press ShopMgr.OnCloseBtn");
    }

    [Fact]
    public void RewardedAdsStopAtThirtyADayAndTheCountSurvivesARestart()
    {
        TestGame.Boot();
        TestGame.Run("wait 2");
        for (int i = 0; i < 30; ++i)
        {
            Assert.True(AdManager.CanShowAwardedAdToday());
            AdManager.ShowAwardedAd();
        }
        Assert.False(AdManager.CanShowAwardedAdToday());
        // Each of the 30 ads gave one Spin: 3 + 30 = 33; the 31st is refused.
        Assert.Equal(33, ItemMgr.mInstance.GetItemCnt(1));
        TestGame.Boot("Start", true);
        TestGame.Run("wait 2");
        Assert.False(AdManager.CanShowAwardedAdToday());
        // the same count under yesterday's date: a new day
        CryptoPrefs.SetLong("LastShowAwardedAdDate", DateTime.Now.AddDays(-1).ToBinary());
        CryptoPrefs.Save();
        TestGame.Boot("Start", true);
        TestGame.Run("wait 2");
        Assert.True(AdManager.CanShowAwardedAdToday());
    }

    [Fact]
    public void AdsThatFailToLoadAreAskedForAgainAndEachCallbackRunsOnce()
    {
        TestGame.Boot();
        TestGame.Run("wait 2");
        int rewarded = 0, cancelled = 0, closed = 0;
        MobileAds.NoFill(true);
        string o = TestGame.Out(() =>
        {
            for (int i = 0; i < 4; ++i)
            {
                // offline for two tries: the loaded ads show, then none loads; online again, a try
                // asks for a new load and the next one shows
                if (i == 2)
                {
                    MobileAds.NoFill(false);
                }
                AdManager.ShowAwardedAd(() => rewarded++, () => cancelled++, false);
                AdManager.ShowInterstitial(() => closed++);
            }
        });
        Assert.Equal(2, rewarded);
        Assert.Equal(2, cancelled);
        // Trace: try 0 shows preloaded ads; try 1 has none loaded; try 2 asks for a new load; try
        // 3 shows. So rewarded 2, cancelled 2, every interstitial closes (4) but only 2 are shown.
        Assert.Equal(4, closed);
        Assert.Equal(2, o.Split('\n').Count(l => l.Contains("interstitial shown")));
    }

    [Fact]
    public void LossShowsInterstitialAndTheAdOfferGivesItems()
    {
        TestGame.Boot("Game");
        TestGame.Run("wait 4");
        Assert.True(BannerView.AnyShowing);
        ItemMgr.mInstance.AddItem(1, -3);
        // Half speed, so the assert can show the result screen sets Time.timeScale back to 1.
        Time.timeScale = 0.5f;
        EventMgr.FireEvent("BallHitWall", TestGame.Find<GameMap>().mBallDic.Values.First());
        string o = TestGame.Out("wait 3");
        Assert.Contains("interstitial shown", o);
        Assert.Equal(1f, Time.timeScale);
        GS_Result result = TestGame.Find<GS_Result>();
        Assert.True(result.m_Lose_AdSpinUI.activeInHierarchy);
        TestGame.Run("press GS_Result.OnAdContinueBtn");
        // The ad offer gives one of each item: item 2 goes from 3 to 4 and Spin from 0 to 1, which
        // brings up the Spin offer.
        Assert.Equal(4, ItemMgr.mInstance.GetItemCnt(2));
        Assert.False(result.m_Lose_AdSpinUI.activeSelf);
        Assert.Equal("1", result.m_Lose_SpinCountText.text);
        Assert.True(result.m_Lose_UseSpinItemUI.activeInHierarchy);
    }

    [Fact]
    public void EverySecondWinShowsAnInterstitial()
    {
        TestGame.Boot("Game");
        TestGame.Run("wait 4");
        GameLogic.mInstance.mGameResult = EGameResult.Win;
        string o = TestGame.Out(() =>
        {
            for (int i = 0; i < 2; ++i)
            {
                GameLogic.mInstance.ChangeState("Result", string.Empty);
                TestGame.Run("wait 0.2");
            }
        });
        // Two wins in a row print only one interstitial.
        Assert.Single(o.Split('\n'), l => l.Contains("interstitial shown"));
    }
}
