// Stand-in for the Adsorb ad service (not the service itself): it serves every ad at once and
// logs what it is told; it grants no currency of its own.
using System;
using UnityEngine;

public static class AdsorbEvents
{
	public static event Action adsorbOnInterstitialAdsAvailable;
	public static event Action adsorbOnInterstitialAdDismissed;
	public static event Action adsorbOnInterstitialAdFailed;
	public static event Action<string> adsorbOnSuccessRewardedAdReady;
	public static event Action<string> adsorbOnSuccessRewardedAdUnavailable;
	public static event Action<string> adsorbOnSuccessRewardedAdDismissed;
	public static event Action<string> adsorbOnSuccessRewardedAdFailed;
	public static event Action<string> adsorbOnSuccessRewardGranted;
	public static event Action<string> adsorbOnHelperRewardedAdReady;
	public static event Action<string> adsorbOnHelperRewardedAdUnavailable;
	public static event Action<string> adsorbOnHelperRewardedAdDismissed;
	public static event Action<string> adsorbOnHelperRewardedAdFailed;
	public static event Action<string> adsorbOnHelperRewardGranted;
	public static event Action<string> adsorbOnNeutralRewardedAdReady;
	public static event Action<string> adsorbOnNeutralRewardedAdUnavailable;
	public static event Action<string> adsorbOnNeutralRewardedAdDismissed;
	public static event Action<string> adsorbOnNeutralRewardedAdFailed;
	public static event Action<string> adsorbOnNeutralRewardGranted;
	public static event Action<int> adsorbOnVirtualCurrencyGranted;
	public static event Action adsorbOnShowMoreGamesDismissed;

	internal static void Ready(string filterName)
	{
		adsorbOnSuccessRewardedAdReady?.Invoke(filterName);
		adsorbOnHelperRewardedAdReady?.Invoke(filterName);
		adsorbOnNeutralRewardedAdReady?.Invoke(filterName);
	}

	internal static void Played(Action<string> granted, Action<string> ready, string filterName, Action callback)
	{
		granted?.Invoke(filterName);
		ready?.Invoke(filterName);
		callback?.Invoke();
	}

	internal static void SuccessPlayed(string name, Action callback) { Played(adsorbOnSuccessRewardGranted, adsorbOnSuccessRewardedAdReady, name, callback); }
	internal static void HelperPlayed(string name, Action callback) { Played(adsorbOnHelperRewardGranted, adsorbOnHelperRewardedAdReady, name, callback); }
	internal static void NeutralPlayed(string name, Action callback) { Played(adsorbOnNeutralRewardGranted, adsorbOnNeutralRewardedAdReady, name, callback); }
}

public static class AdsorbAds
{
	public static void FilterSuccessAds(string filterName, string tags) { Debug.Log("[Adsorb] success filter " + tags); }
	public static void FilterHelperAds(string filterName, string tags) { Debug.Log("[Adsorb] helper filter " + tags); }
	public static void SetSuccessAdsAutoMode(string title, string reward, bool enabled) { Debug.Log("[Adsorb] success auto mode " + title); }
	public static void SetHelperAdsAutoMode(string title, string text, string reward, string button, bool enabled) { Debug.Log("[Adsorb] helper auto mode " + title); }
	public static void SetNeutralAdsAutoMode(string title, string reward, bool enabled) { Debug.Log("[Adsorb] neutral auto mode " + title); }

	/// <summary>The ads are ready at once.</summary>
	public static void RewardedAdSetupComplete() { AdsorbEvents.Ready(null); }

	public static void ShowSuccessAd(string filterName, Action callback = null) { AdsorbEvents.SuccessPlayed(filterName, callback); }
	public static void ShowHelperAd(string filterName, Action callback = null) { AdsorbEvents.HelperPlayed(filterName, callback); }
	public static void ShowNeutralAd(string filterName, Action callback = null) { AdsorbEvents.NeutralPlayed(filterName, callback); }

	public static void ReportAchievement(string achievement) { Debug.Log("[Adsorb] achievement " + achievement); }
	public static void ShowNewsletter() { Debug.Log("[Adsorb] newsletter"); }
	public static void EnterGameScreen(string screenName, bool allowOverlays) { Debug.Log("[Adsorb] enter " + screenName); }
	public static void LeaveGameScreen() { Debug.Log("[Adsorb] leave screen"); }
}
