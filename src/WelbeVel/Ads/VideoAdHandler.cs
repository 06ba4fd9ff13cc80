/*
 * Shows a rewarded video and runs the caller's callback once the ad reports completion.
 * ShowRewardVideo stores the callback and subscribes to the ad handler's completion and failure
 * events. Whichever event fires first unsubscribes both and preloads the next ad.
 */
namespace WelbeVel.Ads
{
    #region using Libaries
    using UnityEngine;
    using System;
    #endregion

    #region VideoAdHandler
    public static class VideoAdHandler
    {
        static Action callBack;
        public static void ShowRewardVideo(Action cb)
        {
            // Only one callback is held; a second call before the first ad ends replaces it.
            callBack = cb;
            HeyzapHandler.Instance.OnRewardedVideoAdResultComplete += OnVideoCompleted;
            HeyzapHandler.Instance.OnRewardedVideoAdShowFailed += OnVideoFailed;
            // Preloads when no video is ready, then asks to show the video either way.
            if (!HeyzapHandler.Instance.IsRewardedVideoAvailable())
            {
                HeyzapHandler.Instance.PreloadRewardedVideoAd();
            }
            HeyzapHandler.Instance.ShowRewardedVideoAds();
        }

        #region OnVideoCompleted
        static void OnVideoCompleted(string name)
        {
            if (callBack != null)
            {
                callBack();
            }
            callBack = null;
            HeyzapHandler.Instance.OnRewardedVideoAdResultComplete -= OnVideoCompleted;
            HeyzapHandler.Instance.OnRewardedVideoAdShowFailed -= OnVideoFailed;
            HeyzapHandler.Instance.PreloadRewardedVideoAd();

        }
        #endregion
        #region OnVideoFailed
        /// <summary>
        /// The callback isn't run here, so a failed video grants no reward.
        /// </summary>
        static void OnVideoFailed(string name)
        {
            HeyzapHandler.Instance.OnRewardedVideoAdShowFailed -= OnVideoFailed;
            HeyzapHandler.Instance.OnRewardedVideoAdResultComplete -= OnVideoCompleted;
            HeyzapHandler.Instance.PreloadRewardedVideoAd();

        }
        #endregion
    }
    #endregion
}
