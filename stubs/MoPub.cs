// Stand-in for the MoPub ads SDK (MoPub, MoPubManager): a shown rewarded video of an initialized ad
// unit raises the reward then the closed event at once; an uninitialized one fails to play.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MoPub
{
    private static readonly HashSet<string> initializedAdUnits = new HashSet<string>();

    public static void InitializeSdk(string adUnitId)
    {
        initializedAdUnits.Add(adUnitId);
        Debug.Log("MoPub: SDK initialized for " + adUnitId);
    }

    public static void ShowRewardedVideo(string adUnitId)
    {
        if (!initializedAdUnits.Contains(adUnitId))
        {
            Debug.Log("MoPub: rewarded video failed, SDK not initialized for " + adUnitId);
            MoPubManager.RaiseFailedToPlay(adUnitId, "SDK not initialized");
            return;
        }
        Debug.Log("MoPub: rewarded video shown for " + adUnitId);
        // Raising both events within this one call is the stub's own behavior; the real SDK raises
        // them only after the video has played.
        MoPubManager.RaiseReceivedReward(adUnitId, "Reward", 1f);
        MoPubManager.RaiseClosed(adUnitId);
    }
}

public static class MoPubManager
{
    public static event Action<string, string> OnRewardedVideoFailedToPlayEvent;
    public static event Action<string, string, float> OnRewardedVideoReceivedRewardEvent;
    public static event Action<string> OnRewardedVideoClosedEvent;

    internal static void RaiseFailedToPlay(string adUnitId, string error)
    {
        OnRewardedVideoFailedToPlayEvent?.Invoke(adUnitId, error);
    }

    internal static void RaiseReceivedReward(string adUnitId, string label, float amount)
    {
        OnRewardedVideoReceivedRewardEvent?.Invoke(adUnitId, label, amount);
    }

    internal static void RaiseClosed(string adUnitId)
    {
        OnRewardedVideoClosedEvent?.Invoke(adUnitId);
    }
}
