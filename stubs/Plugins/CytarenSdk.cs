// Stand-in for the CytarenSdk ad SDK: there is no ad. An interstitial shows nothing, and a rewarded video
// closes at once without reward (reported through the PSDK's rewarded-ad event); only a test's own call
// (RewardNextVideo) makes the next video reward.
using System;
using TabTale.Plugins.PSDK;
using UnityEngine;

public class CytarenSdk
{
    static CytarenSdk sInstance;
    static bool sRewardNextVideo;
    public static CytarenSdk Instance => sInstance ??= new CytarenSdk();

    /// <summary>For tests only: the next rewarded video is watched to its end.</summary>
    public static void RewardNextVideo() => sRewardNextVideo = true;

    public void ShowInterstitial() => Debug.Log("CytarenSdk: no interstitial to show");

    public static void PlayVideo(Action onSuccess)
    {
        if (sRewardNextVideo)
        {
            sRewardNextVideo = false;
            Debug.Log("CytarenSdk: rewarded video watched");
            onSuccess?.Invoke();
            return;
        }
        Debug.Log("CytarenSdk: no rewarded video to show");
        PsdkEventSystem.Instance.RaiseRewardedAdClosed(false);
    }
}
