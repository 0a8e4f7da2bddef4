/*
 * Shows the menucoins helper ad only while AdLogic reports a helper reward available.
 */
using UnityEngine;

public class GetCoinsButton : MonoBehaviour
{
	public void ShowMoreCoins()
	{
		if (AdLogic.HelperRewardAvailable)
		{
			AdsorbAds.ShowHelperAd("menucoins", null);
		}
	}
}
