/*
 * Gives game code static calls for banner, interstitial and rewarded ads, plus a saved daily cap
 * on rewarded ads. AdManager registers itself as mInstance while enabled and reads the cap
 * counter, its date and the ads-off flag through CryptoPrefs in Start. It then creates one
 * AdmobMgr that fills the banner, rewarded and interstitial roles. Each static call checks the
 * instance and the role field, then forwards to IAdMgr; banner and interstitial shows stop once
 * ads are off, but rewarded ads do not. AdmobMgr holds the caller's callbacks in fields until the
 * SDK raises its events, and requests a new ad after each show or failed attempt.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;

public class AdManager : MonoBehaviour
{
    /// <summary>
    /// Set in OnEnable and cleared in OnDisable. Every static method returns early, or returns
    /// false or 0, while this is null, so calls made before enabling or after disabling do nothing.
    /// </summary>
    public static AdManager mInstance = null;

    /// <summary>
    /// Daily cap on rewarded ads. Only calls to ShowAwardedAd with updateShowAdCount true count
    /// toward it. At 30 shows dated today, CanShowAwardedAdToday is false and
    /// GetShowAwardedAdLeftCount is 0.
    /// </summary>
    const int MaxAwardedAdShowCountADay = 30;

    /// <summary>
    /// Count of rewarded shows on the day held in mLastShowAwardedAdDate; a count dated on another
    /// day is treated as zero.
    /// </summary>
    int mAwardedAdShowCountToday;
    DateTime mLastShowAwardedAdDate;

    /// <summary>
    /// All three roles point to one AdmobMgr after Init; they stay null until Start runs, and the
    /// static methods check for that.
    /// </summary>
    private IAdMgr mCurBannerAdMgr;
    private IAdMgr mCurAwardedAdMgr;
    private IAdMgr mCurInterstitialMgr;

    /// <summary>
    /// Saved under "AdIsOff". SetAdOff only ever sets it to true.
    /// </summary>
    private bool mAdIsOff;

    void OnEnable()
    {
        mInstance = this;
    }

    void OnDisable()
    {
        mInstance = null;
    }

    // Use this for initialization
    void Start()
    {
        mAwardedAdShowCountToday = CryptoPrefs.GetInt("AwardedAdShowCountToday", 0);
        long lastShowAwardedAdDateBin = CryptoPrefs.GetLong("LastShowAwardedAdDate", 0);
        // A stored 0 means no date was ever saved. The 2000-01-01 default differs from any current
        // day, so the first check treats the count as belonging to a past day.
        if (lastShowAwardedAdDateBin == 0)
        {
            mLastShowAwardedAdDate = new DateTime(2000,1,1);
        }
        else
        {
            // Reverses the ToBinary value written in ShowAwardedAd.
            mLastShowAwardedAdDate = DateTime.FromBinary(lastShowAwardedAdDateBin);
        }
        mAdIsOff = CryptoPrefs.GetBool("AdIsOff", false);

        // Runs after the saved values are loaded, so a call that reaches the managers already sees
        // the cap state.
        Init();
    }

    void Init()
    {
        // Any role already set means Init has run, so the SDK is initialized and ads are requested
        // only once.
        if (mCurBannerAdMgr != null || mCurAwardedAdMgr != null || mCurInterstitialMgr != null)
        {
            return;
        }

        // InitAd starts loading a banner, a rewarded video and an interstitial; the other two
        // roles then share this object.
        mCurBannerAdMgr = new AdmobMgr();
        mCurBannerAdMgr.InitAd();
        mCurAwardedAdMgr = mCurBannerAdMgr;
        mCurInterstitialMgr = mCurBannerAdMgr;
    }

    /// <summary>
    /// If the last counted show was on another calendar day, the stored count belongs to a past day
    /// and this returns true. Otherwise it returns true only while the count is below 30. For
    /// example, a count of 30 dated today gives false, and 30 dated yesterday gives true.
    /// </summary>
    public static bool CanShowAwardedAdToday()
    {
        if (mInstance == null)
        {
            return false;
        }

        DateTime now = DateTime.Now;
        if (mInstance.mLastShowAwardedAdDate.Date != now.Date || mInstance.mLastShowAwardedAdDate.Month != now.Month)
        {
            return true;
        }

        if (mInstance.mAwardedAdShowCountToday >= MaxAwardedAdShowCountADay)
        {
            return false;
        }

        return true;
    }

    public static int GetShowAwardedAdLeftCount()
    {
        if (mInstance == null)
        {
            return 0;
        }

        // A different date means none shown yet today, as in CanShowAwardedAdToday.
        DateTime now = DateTime.Now;
        if (mInstance.mLastShowAwardedAdDate.Date != now.Date || mInstance.mLastShowAwardedAdDate.Month != now.Month)
        {
            return MaxAwardedAdShowCountADay;
        }
        // ShowAwardedAd does not check the cap, so the count can pass 30; the clamp keeps the
        // result at 0 or more. A count of 12 gives 18, and 31 gives 0.
        return Mathf.Max(0, MaxAwardedAdShowCountADay - mInstance.mAwardedAdShowCountToday);
    }

    /// <summary>
    /// Saves the flag at once, then hides the banner and destroys the interstitial. ShowBanner and
    /// ShowInterstitial return early from then on, while rewarded ads stay available.
    /// </summary>
    public static void SetAdOff()
    {
        if (mInstance == null)
        {
            return;
        }

        mInstance.mAdIsOff = true;
        CryptoPrefs.SetBool("AdIsOff", mInstance.mAdIsOff);
        CryptoPrefs.Save();

        CloseBanner();
        CloseInterstitial();
    }

    /// <summary>
    /// Shortcut overload: a reward grants the bonus items through OnPlayAwardedAdSuccAddBonusItem,
    /// there is no cancel callback, and the show counts toward the daily cap.
    /// </summary>
    public static void ShowAwardedAd()
    {
        ShowAwardedAd(
            () => {
                mInstance.OnPlayAwardedAdSuccAddBonusItem();
            }, null);
    }

    /// <summary>
    /// finishAction runs when AdmobMgr reports a reward, and cancelAction when no ad is loaded or
    /// the ad closes without a reward. This checks neither the daily cap nor mAdIsOff; callers use
    /// CanShowAwardedAdToday for the cap.
    /// </summary>
    public static void ShowAwardedAd(Action finishAction, Action cancelAction, bool updateShowAdCount = true)
    {
        if (mInstance == null)
        {
            return;
        }

        if (mInstance.mCurAwardedAdMgr == null)
        {
            return;
        }

        mInstance.mCurAwardedAdMgr.ShowAwardedAd(finishAction, cancelAction);
        // The count is updated right after the hand-off and does not depend on whether a video was
        // loaded or finished, because the callbacks arrive later from SDK events.
        if (updateShowAdCount)
        {
            DateTime now = DateTime.Now;
            // On a new day the date becomes now and the count restarts at 1. For example, a count
            // of 30 dated yesterday becomes 1 dated today.
            if (mInstance.mLastShowAwardedAdDate.Date != now.Date || mInstance.mLastShowAwardedAdDate.Month != now.Month)
            {
                mInstance.mLastShowAwardedAdDate = now;
                mInstance.mAwardedAdShowCountToday = 1;
            }
            else
            {
                mInstance.mAwardedAdShowCountToday ++;
            }
            // Saved at once, so a restart keeps the day's count and the cap still holds.
            CryptoPrefs.SetInt("AwardedAdShowCountToday", mInstance.mAwardedAdShowCountToday);
            CryptoPrefs.SetLong("LastShowAwardedAdDate", mInstance.mLastShowAwardedAdDate.ToBinary());
            CryptoPrefs.Save();
        }
    }

    /// <summary>
    /// Grants one Spin and one Laser and fires the "IapSuccess" event with an empty argument. It
    /// then reports each grant through UmengMgr.Bonus, using the names that
    /// ItemMgr.GetItemNameForAnalyze gives for 1 and 2.
    /// </summary>
    public void OnPlayAwardedAdSuccAddBonusItem()
    {
        ItemMgr.mInstance.AddItem(ItemId.Spin, 1);
        ItemMgr.mInstance.AddItem(ItemId.Laser, 1);

        EventMgr.FireEvent("IapSuccess",string.Empty);

        UmengMgr.Bonus(ItemMgr.GetItemNameForAnalyze(1), 1, 0, 2);
        UmengMgr.Bonus(ItemMgr.GetItemNameForAnalyze(2), 1, 0, 2);
    }

    public static void ShowBanner()
    {
        if (mInstance == null || mInstance.mCurBannerAdMgr == null)
        {
            return;
        }

        if (mInstance.mAdIsOff)
        {
            return;
        }

        mInstance.mCurBannerAdMgr.ShowBanner();
    }

    /// <summary>
    /// Not gated by mAdIsOff, so SetAdOff can still hide a banner that is already shown.
    /// </summary>
    public static void CloseBanner()
    {
        if (mInstance == null || mInstance.mCurBannerAdMgr == null)
        {
            return;
        }

        mInstance.mCurBannerAdMgr.CloseBanner();
    }

    /// <summary>
    /// When ads are off or no manager exists, this returns without running onCloseAction. Callers
    /// waiting on that callback get none.
    /// </summary>
    public static void ShowInterstitial(Action onCloseAction)
    {
        if (mInstance == null || mInstance.mCurInterstitialMgr == null)
        {
            return;
        }

        if (mInstance.mAdIsOff)
        {
            return;
        }

        mInstance.mCurInterstitialMgr.ShowInterstitial(onCloseAction);
    }

    public static void CloseInterstitial()
    {
        if (mInstance == null || mInstance.mCurInterstitialMgr == null)
        {
            return;
        }

        // On AdmobMgr this destroys the interstitial without loading another, so the next
        // ShowInterstitial runs its close action at once and starts a new load.
        mInstance.mCurInterstitialMgr.CloseInterstitial();
    }
}

public class AdmobMgr : IAdMgr
{
    private string mAppId = "YOUR_ADMOB_APP_ID";
    private string mBannerId = "YOUR_ADMOB_BANNER_UNIT_ID";
    private string mInterstitialId = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
    private string mRewardedId = "YOUR_ADMOB_REWARDED_UNIT_ID";
    private BannerView mBannerView;
    /// <summary>
    /// Records a show request made while no banner object existed, so OnBannerLoaded shows the new
    /// banner once it loads.
    /// </summary>
    private bool mNeedShowBanner;
    private InterstitialAd mInterstitialAd; 
    private RewardBasedVideoAd mRewardedVideo; 
    /// <summary>
    /// Callers' callbacks, kept until the SDK events fire. A reward clears mAwardedAdFailed so the
    /// close event that follows does not report failure.
    /// </summary>
    private Action mAwardedAdSuccess;
    private Action mAwardedAdFailed;
    private Action mInterstitialCloseAction;

    /// <summary>
    /// Must run before ShowAwardedAd, which calls IsLoaded on mRewardedVideo; that field is set
    /// only by RequestRewardedVideo.
    /// </summary>
    public void InitAd()
    {
        MobileAds.Initialize(mAppId);
        
        RequestBannerAd();
        RequestRewardedVideo();
        RequestInterstitial();
    }

    public void ShowAwardedAd(Action succAction, Action failedAction)
    { 
        // Stored before the loaded check, so the reward and close handlers can still run them
        // later.
        mAwardedAdSuccess = succAction;
        mAwardedAdFailed = failedAction;
        // When nothing is loaded the failure callback runs at once and a new load is requested,
        // since a failed load asks for none.
        if (!mRewardedVideo.IsLoaded())
        {
            if (failedAction != null)
            {
                failedAction();
            }
            RequestRewardedVideo();
            return; 
        }
        // Show only starts playback. The outcome comes through HandleRewardBasedVideoRewarded and
        // HandleRewardBasedVideoClosed.
        mRewardedVideo.Show(); 
    }

    void RequestRewardedVideo()
    {
        // Handlers are attached only when the field is first set. Later reloads reuse the same
        // subscriptions instead of adding duplicates that would run callbacks more than once.
        if (mRewardedVideo == null)
        {
            mRewardedVideo = RewardBasedVideoAd.Instance;
            // Called when an ad request has successfully loaded.
            mRewardedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
            // Called when an ad request failed to load.
            mRewardedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
            // Called when an ad is shown.
            mRewardedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
            // Called when the ad starts to play.
            mRewardedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
            // Called when the user should be rewarded for watching a video.
            mRewardedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
            // Called when the ad is closed.
            mRewardedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
            // Called when the ad click caused the user to leave the application.
            mRewardedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
        }

        // Each call starts a fresh load for the rewarded unit id. This happens after every show,
        // every failed show attempt and every close.
        AdRequest request = new AdRequest.Builder().Build();
        mRewardedVideo.LoadAd(request, this.mRewardedId);
    }

    /// <summary>
    /// Replaces any existing banner with a new bottom smart banner. It is loaded and hidden at
    /// once, so it appears only through ShowBanner or through OnBannerLoaded with mNeedShowBanner
    /// set.
    /// </summary>
    void RequestBannerAd()
    {
        if (mBannerView != null)
        {
            mBannerView.Destroy();
            mBannerView = null;
        }

        mBannerView = new BannerView(mBannerId, AdSize.SmartBanner, AdPosition.Bottom);

        AdRequest request = new AdRequest.Builder().Build();
        mBannerView.LoadAd(request);
        mBannerView.Hide();


        // Handlers go onto each newly created BannerView, since the old object was destroyed.
        mBannerView.OnAdLoaded += OnBannerLoaded;
        mBannerView.OnAdFailedToLoad += OnBannerFailedToLoad;
    }

    public void ShowBanner()
    {
        if (mBannerView != null)
        {
            // Shows the existing banner even if its load has not finished yet.
            mBannerView.Show();
        }
        else
        {
            mNeedShowBanner = true;
            RequestBannerAd();
        }
    }

    public void CloseBanner()
    {
        if (mBannerView != null)
        {
            mBannerView.Hide();
        }
        else
        {
            // Even closing a missing banner starts a new load, so a later ShowBanner finds an
            // object to show.
            RequestBannerAd();
        }

        // Clearing the pending request keeps a banner that loads later hidden.
        mNeedShowBanner = false;
    }

    void OnBannerLoaded(object sender, EventArgs args)
    {
        Debug.Log("Banner Loaded");
        if (mNeedShowBanner)
        {
            mBannerView.Show();
            mNeedShowBanner = false;
        }
    }

    void OnBannerFailedToLoad(object sender, EventArgs args)
    {
        Debug.Log("Banner Failed To Load");
        // Dropping the failed banner makes the next ShowBanner or CloseBanner create and load a
        // new one.
        mBannerView.Destroy();
        mBannerView = null;
    }

    public void ShowInterstitial(Action onCloseAction)
    {
        // Stored first, so HandleOnAdClosed can run it after a shown ad is dismissed.
        mInterstitialCloseAction = onCloseAction;
        
        if (mInterstitialAd != null)
        {
            if (mInterstitialAd.IsLoaded())
            {
                mInterstitialAd.Show();
            }
            else
            {
                // Callers always get the close callback, even when no ad can be shown; a failed
                // load is asked for again.
                if (mInterstitialCloseAction != null)
                {
                    mInterstitialCloseAction();
                }
                mInterstitialCloseAction = null;
                RequestInterstitial();
            }
        }
        else
        {
            // Same path when no interstitial object exists, for example after CloseInterstitial.
            if (mInterstitialCloseAction != null)
            {
                mInterstitialCloseAction();
            }
            mInterstitialCloseAction = null;
            RequestInterstitial();
        }
        Debug.Log("ShowInterstitial");
    }

    /// <summary>
    /// Destroys any existing interstitial, then builds a new one with its own close and
    /// load-failure handlers before loading. Each show therefore uses a freshly requested object.
    /// </summary>
    void RequestInterstitial() 
    {
        if (mInterstitialAd != null)
        {
            CloseInterstitial();
        }
        // Create an interstitial.
        mInterstitialAd = new InterstitialAd(mInterstitialId);
        // Register for ad events.

        mInterstitialAd.OnAdClosed += HandleOnAdClosed;
        mInterstitialAd.OnAdFailedToLoad += HandleOnAdFailedToLoad;
        // Load an interstitial ad.
        AdRequest request = new AdRequest.Builder().Build();
        mInterstitialAd.LoadAd(request);
    }

    public void CloseInterstitial()
    {
        if (mInterstitialAd != null)
        {
            mInterstitialAd.Destroy();
            mInterstitialAd = null;
        }
    }

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("AwardedVideoAdLoadFailed");
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        // The failure callback runs on a close without a reward; a reward clears it first.
        if (mAwardedAdFailed != null)
        {
            mAwardedAdFailed();
        }
        // Requests the next video so one is ready for the following ShowAwardedAd.
        RequestRewardedVideo();
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        // Cleared before the success call, so HandleRewardBasedVideoClosed does not also report
        // failure.
        mAwardedAdFailed = null;
        if (mAwardedAdSuccess != null)
        {
            mAwardedAdSuccess();
        }
        RequestRewardedVideo();
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
    }

    #region Interstitial callback handlers

    public void HandleOnAdLoaded(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdLoaded event received");
    }

    /// <summary>
    /// Runs the pending close action, if one is stored, so a caller waiting on the interstitial can
    /// go on; the field is left set.
    /// </summary>
    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        MonoBehaviour.print("HandleFailedToReceiveAd event received with message: " + args.Message);
        if (mInterstitialCloseAction != null)
        {
            mInterstitialCloseAction();
        }
    }

    public void HandleOnAdOpened(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdOpened event received");
    }

    public void HandleOnAdClosed(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdClosed event received");
        if (mInterstitialCloseAction != null)
        {
            mInterstitialCloseAction();
        }
        // Spent, so a failed reload below can't run it a second time.
        mInterstitialCloseAction = null;
        RequestInterstitial();
    }

    /// <summary>
    /// Runs the pending close action when the ad sends the user out of the app; the field is left
    /// set.
    /// </summary>
    public void HandleOnAdLeftApplication(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdLeftApplication event received");
        if (mInterstitialCloseAction != null)
        {
            mInterstitialCloseAction();
        }
    }
    #endregion
}
