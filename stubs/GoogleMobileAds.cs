// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): a request loads at once; showing an ad
// prints a line; an interstitial closes right after it shows; a rewarded video rewards, then closes.
// After a show the ad is not loaded until the next LoadAd. A test can make requests fail (NoFill).
using System;
using UnityEngine;

#pragma warning disable 67 // BannerView.OnAdFailedToLoad is never raised: every banner request loads

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        internal static bool sNoFill;

        // For tests only: whether interstitial and rewarded requests fail to load from now on, as offline.
        public static void NoFill(bool noFill)
        {
            sNoFill = noFill;
        }

        public static void Initialize(string appId)
        {
            Debug.Log("Ad: initialized");
        }

        // For the host's Reset (not SDK API): forget the rewarded singleton and its handlers, and the banner.
        internal static void Reset()
        {
            RewardBasedVideoAd.sInstance = null;
            BannerView.AnyShowing = false;
            sNoFill = false;
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition
    {
        Bottom
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
    }

    public class BannerView
    {
        // Whether a banner is on screen now (read by the host and tests).
        public static bool AnyShowing { get; internal set; }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        public void LoadAd(AdRequest request)
        {
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Show()
        {
            AnyShowing = true;
            Debug.Log("Ad: banner shown");
        }

        public void Hide()
        {
            AnyShowing = false;
            Debug.Log("Ad: banner hidden");
        }

        public void Destroy()
        {
            AnyShowing = false;
        }
    }

    // What the interstitial and the rewarded video share: loaded by a request, spent by a show.
    public class LoadableAd
    {
        bool mLoaded;

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public bool IsLoaded()
        {
            return mLoaded;
        }

        // A request: loaded, or with NoFill set a failed load reported to the handlers.
        protected bool Load()
        {
            if (MobileAds.sNoFill)
            {
                OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" });
                return false;
            }
            mLoaded = true;
            return true;
        }

        // True once per load: the show goes ahead and the ad is spent.
        protected bool Spend()
        {
            bool loaded = mLoaded;
            mLoaded = false;
            return loaded;
        }
    }

    public class InterstitialAd : LoadableAd
    {
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId)
        {
        }

        public void LoadAd(AdRequest request)
        {
            Load();
        }

        public void Show()
        {
            if (!Spend())
            {
                return;
            }
            Debug.Log("Ad: interstitial shown");
            Debug.Log("Ad: interstitial closed");
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy()
        {
            Spend();
        }
    }

    public class RewardBasedVideoAd : LoadableAd
    {
        internal static RewardBasedVideoAd sInstance;

        public static RewardBasedVideoAd Instance
        {
            get
            {
                if (sInstance == null)
                {
                    sInstance = new RewardBasedVideoAd();
                }
                return sInstance;
            }
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            if (Load())
            {
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Show()
        {
            if (!Spend())
            {
                return;
            }
            Debug.Log("Ad: rewarded video shown");
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            Debug.Log("Ad: rewarded video rewarded");
            OnAdRewarded?.Invoke(this, new Reward());
            Debug.Log("Ad: rewarded video closed");
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
