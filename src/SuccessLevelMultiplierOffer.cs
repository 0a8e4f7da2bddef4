/// <summary>
/// Accepting sets the success reward to the current level's coins times multiplier, truncated to an
/// int, then shows the success ad.
/// </summary>
public class SuccessLevelMultiplierOffer : AdOffer
{
	public float multiplier = 10;
	protected override bool IsOfferAvailable() { return AdLogic.SuccessRewardAvailable; }

	protected override void HandleOfferAccepted()
	{
		GameSettings.successOfferReward = (int)(GameSettings.currentLevelCoins * multiplier);
		AdsorbAds.ShowSuccessAd(offerUniqueName);
	}
}
