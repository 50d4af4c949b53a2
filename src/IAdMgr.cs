using System;

// One ad network: banner, interstitial and rewarded ads.
public interface IAdMgr
{
    void InitAd();
    void ShowAwardedAd(Action succAction, Action failedAction);
    void ShowBanner();
    void CloseBanner();
    void ShowInterstitial(Action onCloseAction);
    void CloseInterstitial();
}
