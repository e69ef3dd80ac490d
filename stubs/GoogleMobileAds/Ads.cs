// Stand-in for the Google Mobile Ads Unity plug-in (GoogleMobileAds.Api). There is no ad network here:
// every load request fails at once (OnAdFailedToLoad), so no ad is ever loaded or shown.
using System;

namespace GoogleMobileAds.Api
{
	public static class MobileAds
	{
		public static void Initialize(string appId) { }
	}

	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public class Reward : EventArgs
	{
		public string Type { get; set; }
		public double Amount { get; set; }
	}

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize();
	}

	public enum AdPosition { Bottom = 1 }

	// what the three kinds of ad share here: loading fails, nothing is loaded
	public abstract class AdBase
	{
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		protected void Fail() { OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No ad network" }); }
		/// <summary>
		/// Always false in this stub, unlike the plug-in, which reports whether an ad has loaded.
		/// </summary>
		public bool IsLoaded() { return false; }
		public void Show() { }
	}

	public class RewardBasedVideoAd : AdBase
	{
		public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();
		public event EventHandler<Reward> OnAdRewarded;
		public void LoadAd(AdRequest request, string adUnitId) { Fail(); }
	}

	public class InterstitialAd : AdBase
	{
		public InterstitialAd(string adUnitId) { }
		public event EventHandler<EventArgs> OnAdClosed;
		public void LoadAd(AdRequest request) { Fail(); }
		public void Destroy() { }
	}

	public class BannerView : AdBase
	{
		public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }
		public void LoadAd(AdRequest request) { Fail(); }
		public void Hide() { }
	}
}
