// Stand-in for the game's interstitial ad mediator plugin (the ad plugins are not on this
// machine). LoadAd "shows" an ad and calls onContinue on a later frame; with the no-ads pack
// bought (PlayerPrefs "NoAds", which Account saves) it shows nothing and just continues.
using System;
using UnityEngine;

public enum AdType { AdMob, UnityAds, InHouse, FaceBook, PageAd, None, Hezap }

public class AdsHandler
{
    static AdsHandler instance;

    static AdsHandler()
    {
        Engine.OnReset += () => instance = null;
    }

    public static AdsHandler Instance => instance ?? (instance = new AdsHandler());

    /// <summary>Called when the ad was closed (or skipped for no-ads).</summary>
    public Action onContinue;

    /// <summary>Called when the ad failed to show.</summary>
    public Action handleFailed;

    public bool NoAds => PlayerPrefs.GetInt("NoAds", 0) != 0;

    /// <summary>Shows an interstitial and returns the network that shows it; the handlers set
    /// by then are called on a later frame.</summary>
    public AdType LoadAd()
    {
        AdType type = NoAds ? AdType.None : AdType.AdMob;
        if (type != AdType.None) Debug.Log("Ad shown: interstitial (" + type + ")");
        Later.Do(() => onContinue?.Invoke());
        return type;
    }
}
