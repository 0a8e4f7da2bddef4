/*
 * An always-available ad offer that reports the configured achievement when accepted.
 */
using UnityEngine;

public class AchievementOffer : AdOffer
{
	public string achievement = "offer_wall";
	
	protected override bool IsOfferAvailable()
	{
		return true;
	}
	
	protected override void HandleOfferAccepted()
	{
		AdsorbAds.ReportAchievement(achievement);
	}
}
