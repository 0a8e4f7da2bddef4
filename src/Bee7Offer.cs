/*
 * Reports the "offer_wall" achievement whenever CheckOffer is called.
 */
using UnityEngine;

public class Bee7Offer : MonoBehaviour
{
	public void CheckOffer()
	{
		AdsorbAds.ReportAchievement("offer_wall");
	}
}
