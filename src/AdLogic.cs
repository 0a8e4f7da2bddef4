/*
 * Keeps one live component that subscribes to the Adsorb ad events while it is enabled, sets up
 * the success, helper and neutral rewarded ads in code, and turns reward events into coins. Three
 * static flags track whether each rewarded ad kind is ready, so other code can read them without a
 * reference to the instance. Ready events set a flag; unavailable, dismissed, failed and granted
 * events clear it. Grant handlers add to the "coins" integer in PlayerPrefs and then refresh the
 * CoinLabel components found in the scene.
 */
using UnityEngine;

/*
 * All Adsorb interaction code goes in here
 * See AdsorbEvents for the various events
 * that can fire
 */

public class AdLogic : MonoBehaviour {
	
	/// <summary>
	/// The first AdLogic to be enabled; any later copy destroys its whole GameObject in OnEnable.
	/// </summary>
	private static AdLogic instance;

	/// <summary>
	/// Each flag starts false and stays false until the matching ready event arrives, whether or
	/// not an initializer is written.
	/// </summary>
	public static bool SuccessRewardAvailable;
	public static bool HelperRewardAvailable = false;
	public static bool NeutralRewardAvailable;

	void OnEnable() {
		
		//keep a single instance alive
		if (instance != null && instance != this) {
			Destroy(gameObject); // Destroy this duplicate
			return; // and don't enable it
		}
		// Re-enabling this same instance passes the check above and subscribes again, which is
		// harmless only because OnDisable removed the earlier subscriptions.
		instance = this;

		AdsorbEvents.adsorbOnInterstitialAdsAvailable += adsorbOnInterstitialAdsAvailable;
		AdsorbEvents.adsorbOnInterstitialAdDismissed += adsorbOnInterstitialAdDismissed;
		AdsorbEvents.adsorbOnInterstitialAdFailed += adsorbOnInterstitialAdFailed;

		AdsorbEvents.adsorbOnSuccessRewardedAdReady += adsorbOnSuccessRewardedAdReady;
		AdsorbEvents.adsorbOnSuccessRewardedAdUnavailable += adsorbOnSuccessRewardedAdUnavailable;
		AdsorbEvents.adsorbOnSuccessRewardedAdDismissed += adsorbOnSuccessRewardedAdDismissed;
		AdsorbEvents.adsorbOnSuccessRewardedAdFailed += adsorbOnSuccessRewardedAdFailed;
		AdsorbEvents.adsorbOnSuccessRewardGranted += adsorbOnSuccessRewardGranted;

		AdsorbEvents.adsorbOnHelperRewardedAdReady += adsorbOnHelperRewardedAdReady;
		AdsorbEvents.adsorbOnHelperRewardedAdUnavailable += adsorbOnHelperRewardedAdUnavailable;
		AdsorbEvents.adsorbOnHelperRewardedAdDismissed += adsorbOnHelperRewardedAdDismissed;
		AdsorbEvents.adsorbOnHelperRewardedAdFailed += adsorbOnHelperRewardedAdFailed;
		AdsorbEvents.adsorbOnHelperRewardGranted += adsorbOnHelperRewardGranted;


		AdsorbEvents.adsorbOnNeutralRewardedAdReady += adsorbOnNeutralRewardedAdReady;
		AdsorbEvents.adsorbOnNeutralRewardedAdUnavailable += adsorbOnNeutralRewardedAdUnavailable;
		AdsorbEvents.adsorbOnNeutralRewardedAdDismissed += adsorbOnNeutralRewardedAdDismissed;
		AdsorbEvents.adsorbOnNeutralRewardedAdFailed += adsorbOnNeutralRewardedAdFailed;
		AdsorbEvents.adsorbOnNeutralRewardGranted += adsorbOnNeutralRewardGranted;
		

		AdsorbEvents.adsorbOnVirtualCurrencyGranted += adsorbOnVirtualCurrencyGranted;

		AdsorbEvents.adsorbOnShowMoreGamesDismissed += adsorbOnShowMoreGamesDismissed;

		//We programatically set up the ads in the game.
		Debug.Log ("Setting up ads");
		// Filters and auto modes are set before RewardedAdSetupComplete is called last, so the
		// setup is complete when the ad system is told it is done.
		AdsorbAds.FilterSuccessAds (null, "video highvalue");
		AdsorbAds.FilterHelperAds (null, "video highvalue");
		AdsorbAds.SetSuccessAdsAutoMode("Level completed", "10 times your coins", false);
		AdsorbAds.SetHelperAdsAutoMode("Need more coins?", "Watch a short message and get an extra", "50000 coins", "Tap to get coins", false);
		AdsorbAds.SetNeutralAdsAutoMode("Get more coins!", "more coins", true);
		AdsorbAds.RewardedAdSetupComplete (); //NOTE! As we set the ads up programatically, we need to inform "ad system" when our ad setup is completed.

	}

	/// <summary>
	/// Each removal mirrors an addition in OnEnable. A handler added there without a matching
	/// removal here would keep running after this component is disabled or destroyed.
	/// </summary>
	void OnDisable()
	{
		AdsorbEvents.adsorbOnInterstitialAdsAvailable -= adsorbOnInterstitialAdsAvailable;
		AdsorbEvents.adsorbOnInterstitialAdDismissed -= adsorbOnInterstitialAdDismissed;
		AdsorbEvents.adsorbOnInterstitialAdFailed -= adsorbOnInterstitialAdFailed;

		AdsorbEvents.adsorbOnSuccessRewardedAdReady -= adsorbOnSuccessRewardedAdReady;
		AdsorbEvents.adsorbOnSuccessRewardedAdUnavailable -= adsorbOnSuccessRewardedAdUnavailable;
		AdsorbEvents.adsorbOnSuccessRewardedAdDismissed -= adsorbOnSuccessRewardedAdDismissed;
		AdsorbEvents.adsorbOnSuccessRewardedAdFailed -= adsorbOnSuccessRewardedAdFailed;
		AdsorbEvents.adsorbOnSuccessRewardGranted -= adsorbOnSuccessRewardGranted;

		AdsorbEvents.adsorbOnHelperRewardedAdReady -= adsorbOnHelperRewardedAdReady;
		AdsorbEvents.adsorbOnHelperRewardedAdUnavailable -= adsorbOnHelperRewardedAdUnavailable;
		AdsorbEvents.adsorbOnHelperRewardedAdDismissed -= adsorbOnHelperRewardedAdDismissed;
		AdsorbEvents.adsorbOnHelperRewardedAdFailed -= adsorbOnHelperRewardedAdFailed;
		AdsorbEvents.adsorbOnHelperRewardGranted -= adsorbOnHelperRewardGranted;


		AdsorbEvents.adsorbOnNeutralRewardedAdReady -= adsorbOnNeutralRewardedAdReady;
		AdsorbEvents.adsorbOnNeutralRewardedAdUnavailable -= adsorbOnNeutralRewardedAdUnavailable;
		AdsorbEvents.adsorbOnNeutralRewardedAdDismissed -= adsorbOnNeutralRewardedAdDismissed;
		AdsorbEvents.adsorbOnNeutralRewardedAdFailed -= adsorbOnNeutralRewardedAdFailed;
		AdsorbEvents.adsorbOnNeutralRewardGranted -= adsorbOnNeutralRewardGranted;
		
		AdsorbEvents.adsorbOnVirtualCurrencyGranted -= adsorbOnVirtualCurrencyGranted;

		AdsorbEvents.adsorbOnShowMoreGamesDismissed -= adsorbOnShowMoreGamesDismissed;
	}


	#region adsorb delegates

	/// <summary>
	/// The interstitial and show-more-games handlers take no action; they are subscribed only so
	/// the events have a target.
	/// </summary>
	public void adsorbOnInterstitialAdsAvailable() {
	}

	public void adsorbOnInterstitialAdDismissed() {
	}

	public void adsorbOnInterstitialAdFailed() {
	}


	/// <summary>
	/// filterName is ignored, so a ready event for any success filter sets the same flag.
	/// </summary>
	public void adsorbOnSuccessRewardedAdReady(string filterName) {
		SuccessRewardAvailable = true;

		Debug.Log ("Success rewarded ad ready");
	}

	public void adsorbOnSuccessRewardedAdUnavailable(string filterName) {
		SuccessRewardAvailable = false;

		Debug.Log ("Success rewarded ad unavailable");
	}

	/// <summary>
	/// Dismissed and failed both clear the flag, so the game sees no success ad until a new ready
	/// event arrives.
	/// </summary>
	public void adsorbOnSuccessRewardedAdDismissed(string filterName) {
		SuccessRewardAvailable = false;
	}

	public void adsorbOnSuccessRewardedAdFailed(string filterName) {
		SuccessRewardAvailable = false;
	}

	/// <summary>
	/// The flag is cleared before the payout, so a granted ad counts as used.
	/// </summary>
	public void adsorbOnSuccessRewardGranted(string filterName) {
		

		SuccessRewardAvailable = false;
		
		// The reward is added only when it is positive. For example, 200 stored coins plus a
		// reward of 100 gives 300. A zero or negative reward changes nothing and skips the label
		// refresh.
		if (GameSettings.successOfferReward > 0)
		{
			// GetInt gives 0 when the key has never been saved, so a first reward starts from
			// zero.
			int currentCoins = PlayerPrefs.GetInt("coins");
			currentCoins += GameSettings.successOfferReward;
			PlayerPrefs.SetInt("coins", currentCoins);
			
			// FindObjectsOfType returns only active objects, so labels that are inactive now are
			// not refreshed here.
			CoinLabel[] coinLabelsAvailable = GameObject.FindObjectsOfType<CoinLabel>();
			foreach(CoinLabel coinLabel in coinLabelsAvailable)
			{
				coinLabel.Refresh(false);
			}
		}

	}



	public void adsorbOnHelperRewardedAdReady(string filterName) {
		HelperRewardAvailable = true;

		Debug.Log ("Helper rewarded ad ready");

	}

	public void adsorbOnHelperRewardedAdUnavailable(string filterName) {
		
		
		HelperRewardAvailable = false;
		
		Debug.Log ("Helper rewarded ad unavailable");
	}
	
	public void adsorbOnHelperRewardedAdDismissed(string filterName) {
		HelperRewardAvailable = false;
	}
	
	public void adsorbOnHelperRewardedAdFailed(string filterName) {
		HelperRewardAvailable = false;
	}
	
	/// <summary>
	/// This follows the success grant with helperOfferReward: clear the flag, add a positive reward
	/// to the stored coins, then refresh the labels.
	/// </summary>
	public void adsorbOnHelperRewardGranted(string filterName) {
		
		HelperRewardAvailable = false;

		if (GameSettings.helperOfferReward > 0)
		{
			int currentCoins = PlayerPrefs.GetInt("coins");
			currentCoins += GameSettings.helperOfferReward;
			PlayerPrefs.SetInt("coins", currentCoins);
			
			CoinLabel[] coinLabelsAvailable = GameObject.FindObjectsOfType<CoinLabel>();
			foreach(CoinLabel coinLabel in coinLabelsAvailable)
			{
				coinLabel.Refresh(false);
			}
		}
	}


	public void adsorbOnNeutralRewardedAdReady(string filterName) {
		NeutralRewardAvailable = true;

		Debug.Log ("Neutral rewarded ad ready");

	}

	public void adsorbOnNeutralRewardedAdUnavailable(string filterName) {
		
		NeutralRewardAvailable = false;

		Debug.Log ("Neutral rewarded ad unavailable");
	}

	public void adsorbOnNeutralRewardedAdDismissed(string filterName) {
		NeutralRewardAvailable = false;
	}

	public void adsorbOnNeutralRewardedAdFailed(string filterName) {
		NeutralRewardAvailable = false;
	}

	/// <summary>
	/// This is the same pattern again, using neutralOfferReward and the neutral flag.
	/// </summary>
	public void adsorbOnNeutralRewardGranted(string filterName) {
		
		NeutralRewardAvailable = false;

		if (GameSettings.neutralOfferReward > 0)
		{
			int currentCoins = PlayerPrefs.GetInt("coins");
			currentCoins += GameSettings.neutralOfferReward;
			PlayerPrefs.SetInt("coins", currentCoins);
			
			CoinLabel[] coinLabelsAvailable = GameObject.FindObjectsOfType<CoinLabel>();
			foreach(CoinLabel coinLabel in coinLabelsAvailable)
			{
				coinLabel.Refresh(false);
			}
		}

	}

	/// <summary>
	/// Unlike the offer grants, the amount is not checked, so zero changes nothing and a negative
	/// amount lowers the stored coins. The labels are always refreshed.
	/// </summary>
	public void adsorbOnVirtualCurrencyGranted(int amount) {
		
		int currentCoins = PlayerPrefs.GetInt("coins");
		currentCoins += amount;
		PlayerPrefs.SetInt("coins", currentCoins);
		
		CoinLabel[] coinLabelsAvailable = GameObject.FindObjectsOfType<CoinLabel>();
		foreach(CoinLabel coinLabel in coinLabelsAvailable)
		{
			coinLabel.Refresh(false);
		}
	}
	

	/// <summary>
	/// Takes no action when the more-games screen closes.
	/// </summary>
	public void adsorbOnShowMoreGamesDismissed() {
	}
	#endregion

}
