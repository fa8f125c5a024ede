// Stands in for the ad network SDK: one banner at the top or bottom, and rewarded videos that always play through.
using UnityEngine;

public static class AdNetwork
{
    public static bool bannerVisible;
    public static bool bannerOnTop;
    // How long a rewarded video plays, in unscaled seconds.
    public static float videoSeconds = 2f;

    public static float bannerHeight
    {
        get { return 50f * Screen.height / 320f; }
    }

    public static void ShowBanner(bool onTop)
    {
        bannerVisible = true;
        bannerOnTop = onTop;
    }

    public static void HideBanner()
    {
        bannerVisible = false;
    }

    public static RewardedVideo PlayRewardedVideo()
    {
        return new RewardedVideo(Time.unscaledTime + videoSeconds);
    }
}

public class RewardedVideo : CustomYieldInstruction
{
    public bool watched;
    private float endTime;

    public RewardedVideo(float endTime)
    {
        this.endTime = endTime;
    }

    public override bool keepWaiting
    {
        get
        {
            watched |= Time.unscaledTime >= endTime;
            return !watched;
        }
    }
}
