/// <summary>
/// Accepting stores the fixed reward as the success reward and shows the success ad.
/// </summary>
public class SuccessOffer : AdOffer
{
	public int reward;

	protected override bool IsOfferAvailable() { return AdLogic.SuccessRewardAvailable; }

	protected override void HandleOfferAccepted()
	{
		GameSettings.successOfferReward = reward;
		AdsorbAds.ShowSuccessAd(offerUniqueName);
	}
}
