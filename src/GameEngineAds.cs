using UnityEngine;
using System.Collections;

/// <summary>
/// Banner and rewarded videos through the ad network. The banner is hidden until the game shows it,
/// and stays hidden while ads are disabled for good, the newsfeed hides it, or an interstitial shows.
/// </summary>
public class GameEngineAds : GameEngineSingleton<GameEngineAds>
{
    public static event System.Action OnAdBannerChanged;
    public static event System.Action OnAdStatusChanged;

    public bool bannerOnTop;
    public System.DateTime lastInterstitialAd;
    public bool isShowingInterstitial;

    private bool bannerHidden = true;
    private bool bannerForceHidden;
    private bool bannerShown;

    public bool adsDisabledPermanently
    {
        get { return GameEngineSingleton<GameEngineStorage>.Instance.plist.getBool("AdsDisabledPermanently", false); }
        set
        {
            GameEngineSingleton<GameEngineStorage>.Instance.plist.setBool("AdsDisabledPermanently", value);
            GameEngineSingleton<GameEngineStorage>.Instance.Save();
            UpdateBanner();
            if (OnAdStatusChanged != null)
                OnAdStatusChanged();
        }
    }

    void Awake()
    {
        UpdateBanner();
    }

    public void HideBanner(bool hide)
    {
        bannerHidden = hide;
        UpdateBanner();
    }

    // Overrides HideBanner while set; the newsfeed uses it.
    public void ForceHideBanner(bool hide)
    {
        bannerForceHidden = hide;
        UpdateBanner();
    }

    public void WillShowInterstitial()
    {
        isShowingInterstitial = true;
        UpdateBanner();
    }

    public void WillHideInterstitial()
    {
        isShowingInterstitial = false;
        UpdateBanner();
    }

    void UpdateBanner()
    {
        bool show = !adsDisabledPermanently && !bannerHidden && !bannerForceHidden && !isShowingInterstitial;
        if (show)
            AdNetwork.ShowBanner(bannerOnTop);
        else
            AdNetwork.HideBanner();
        if (show == bannerShown)
            return;
        bannerShown = show;
        if (OnAdBannerChanged != null)
            OnAdBannerChanged();
    }

    /// <summary>
    /// The banner's rect in screen pixels (origin bottom left), while one is shown.
    /// </summary>
    public bool GetCurrentBannerDimensions(out Rect rect)
    {
        float height = AdNetwork.bannerVisible ? AdNetwork.bannerHeight : 0;
        rect = new Rect(0, AdNetwork.bannerOnTop ? Screen.height - height : 0, AdNetwork.bannerVisible ? Screen.width : 0, height);
        return AdNetwork.bannerVisible;
    }

    public void ShowRewardedVideo(System.Action callback)
    {
        StartCoroutine(PlayRewardedVideo(callback));
    }

    IEnumerator PlayRewardedVideo(System.Action callback)
    {
        RewardedVideo video = AdNetwork.PlayRewardedVideo();
        yield return video;
        if (video.watched && callback != null)
            callback();
    }
}
