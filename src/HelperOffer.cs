/*
 * Available with the helper reward; on acceptance stores its reward in GameSettings before showing
 * the helper ad.
 */
using UnityEngine;

public class HelperOffer : AdOffer
{
	public int reward;
	
	protected override bool IsOfferAvailable()
	{
		return AdLogic.HelperRewardAvailable;
	}
	
	protected override void HandleOfferAccepted()
	{
		GameSettings.helperOfferReward = reward;
		AdsorbAds.ShowHelperAd(offerUniqueName, null);
	}
}
