/*
 * Stand-in for the game's ad networks (AdMob interstitials, Unity Ads and a rewarded video).
 * No ad can be shown here: each call writes what would be shown to the console, and the rewarded
 * video reports its failure the way the game's ad code does. Nothing here grants the reward.
 */
using UnityEngine;

public class ShowAds
{
    public static readonly ShowAds Instance = new ShowAds();

    public void ShowAdmobInterstitial() => Debug.Log("Ad: AdMob interstitial shown");

    public void InitializeAdmobInterstitial() => Debug.Log("Ad: AdMob interstitial loaded");

    public void ShowUnityAd() => Debug.Log("Ad: Unity Ads interstitial shown");

    public void ShowRewardedVideo()
    {
        Debug.Log("Ad: no rewarded video can be shown here");
        GameManager.Instance.rewardedFailed = true;
    }
}
