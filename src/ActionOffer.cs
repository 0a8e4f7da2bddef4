/*
 * An ad offer that, when accepted, adds its coin reward to the saved coin total, optionally only
 * once per offer name.
 */
using UnityEngine;

public class ActionOffer : AdOffer
{
	public int reward = 100000;
	public bool oneTime = true;
	public bool available = true;
	
	protected override bool IsOfferAvailable()
	{
		if (!available) return false;
		if (!oneTime) return true;
		return !PlayerPrefs.HasKey(offerUniqueName + "_done");
	}
	
	protected override void HandleOfferAccepted()
	{
		int t = PlayerPrefs.GetInt("coins") + reward;
		PlayerPrefs.SetInt("coins", t);
		// The marker makes IsOfferAvailable hide one-time offers from now on.
		PlayerPrefs.SetInt(offerUniqueName + "_done", 1);
	}
}
