// Stand-in for the Heyzap ad plugin's handler (the ad plugin is not on this machine).
// A rewarded video "plays" and completes on a later frame; banners only record their state.
using System;
using UnityEngine;

public class HeyzapHandler
{
    public enum BannerPosition { Top }

    static HeyzapHandler instance;

    static HeyzapHandler()
    {
        Engine.OnReset += () => instance = null;
    }

    public static HeyzapHandler Instance => instance ?? (instance = new HeyzapHandler());

    /// <summary>Raised with the ad tag when a rewarded video was watched to the end.</summary>
    public event Action<string> OnRewardedVideoAdResultComplete;

    /// <summary>Raised with the ad tag when a rewarded video could not be shown.</summary>
    public event Action<string> OnRewardedVideoAdShowFailed;

    bool videoLoaded;

    public bool IsRewardedVideoAvailable() { return videoLoaded; }

    public void PreloadRewardedVideoAd() { videoLoaded = true; }

    /// <summary>Plays a rewarded video (loading one first if none is ready); it completes on a later frame.</summary>
    public void ShowRewardedVideoAds()
    {
        videoLoaded = false;
        Debug.Log("Ad shown: rewarded video");
        Later.Do(() => OnRewardedVideoAdResultComplete?.Invoke("rewarded"));
    }

    public void ShowBannerAd(BannerPosition position, string tag)
    {
        Debug.Log("Ad shown: banner at " + position);
    }

    public void HideBannerAd() { }
}
