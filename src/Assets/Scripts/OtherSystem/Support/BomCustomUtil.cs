/*
 * Static wrapper around the Google Mobile Ads SDK, and Init must run before any other call. Init
 * initialises the SDK, hooks reward-video events, then creates and requests an interstitial and a
 * bottom banner. Interstitials are shown only if already loaded; each one is destroyed when
 * closed, and a fresh one is created and requested. Reward videos are requested only after a show
 * attempt finds none loaded, and again after each reward. Load failures are logged, and a failed
 * reward load also shows a two-second SysInfoPanel message.
 */
using System;
using UnityEngine;
using GoogleMobileAds;
using GoogleMobileAds.Api;

public static class AdMobUtil
{
	private static RewardBasedVideoAd rewardAd;
	private static InterstitialAd interstitialAd;
	private static BannerView bannerAd;
	public static void Init()
	{
		MobileAds.Initialize(appId);

		rewardAd = RewardBasedVideoAd.Instance;
		rewardAd.OnAdFailedToLoad += HandleRewardFailedToLoad;
		rewardAd.OnAdRewarded += HandleRewardRewarded;

		CreateInterstitial();

		bannerAd = new BannerView(bannerUnitId, AdSize.Banner, AdPosition.Bottom);
		bannerAd.OnAdFailedToLoad += HandleBannerOnAdFailedToLoad;

	    RequestInterstitial();
	    RequestBanner();
	}

	private static void CreateInterstitial()
	{
		interstitialAd = new InterstitialAd(interstitialUnitId);
		interstitialAd.OnAdFailedToLoad += HandleInterstitialOnAdFailedToLoad;
		interstitialAd.OnAdClosed += HandleInterstitialOnAdClosed;
	}

	/// <summary>
	/// Needs Init to have created bannerAd first.
	/// </summary>
	public static void SetBannerShow(bool show)
	{
		if (show)
		{
			bannerAd.Show();
		}
		else
		{
			bannerAd.Hide();
		}
	}

    private static void RequestReward()
	{
		AdRequest request = new AdRequest.Builder().Build();
		rewardAd.LoadAd(request, rewardUnitId);
	}

	private static void RequestInterstitial()
	{
		AdRequest request = new AdRequest.Builder().Build();
		interstitialAd.LoadAd(request);
	}

	private static void RequestBanner()
	{
		AdRequest request = new AdRequest.Builder().Build();
		bannerAd.LoadAd(request);
	}

    /// <summary>
    /// When no video is loaded, returns false without showing anything and starts a load, so a
    /// later call may succeed.
    /// </summary>
    public static bool ShowRewardAds()
    {
	    var result = rewardAd.IsLoaded();

	    if (result)
	    {
		    rewardAd.Show();
	    }
	    else
	    {
		    RequestReward();
	    }
	    
	    return result;
    }

    /// <summary>
    /// No load is requested here when none is ready; reloading happens only after a shown
    /// interstitial is closed.
    /// </summary>
    public static bool ShowInterstitialAds()
    {
	    var result = interstitialAd.IsLoaded();

	    if (result)
	    {
		    interstitialAd.Show();
	    }

	    return result;
    }

    public static void HandleRewardFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
			Debug.LogError("HandleRewardBasedVideoFailedToLoad event received with message: "
							+ args.Message);
        SysInfoPanel.OpenWith("Load Fail: " + args.Message,2f);
    }

    public static void HandleRewardRewarded(object sender, Reward args)
    {
	    string type = args.Type;
	    double amount = args.Amount;

	    Debug.LogError("HandleRewardRewarded：" + amount.ToString() + " " + type);

			RequestReward();
    }

	private static void HandleInterstitialOnAdFailedToLoad(object sender, EventArgs args)
    {
        Debug.LogError("HandleInterstitialOnAdFailedToLoad");
    }

    /// <summary>
    /// Replaces the closed interstitial with a new instance and requests it, ready for the next
    /// ShowInterstitialAds.
    /// </summary>
    private static void HandleInterstitialOnAdClosed(object sender, EventArgs args)
    {
	    interstitialAd.Destroy();
	    CreateInterstitial();
	    RequestInterstitial();
    }

    private static void HandleBannerOnAdFailedToLoad(object sender, EventArgs args)
    {
	    Debug.LogError("HandleBannerOnAdFailedToLoad");
    }

  static private string appId = "<ADMOB_APP_ID>";

  static private string rewardUnitId = "<ADMOB_REWARD_UNIT_ID>";

  static private string interstitialUnitId = "<ADMOB_INTERSTITIAL_UNIT_ID>";

  static private string bannerUnitId = "<ADMOB_BANNER_UNIT_ID>";
}
