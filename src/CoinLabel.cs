/*
 * Shows the saved coin total on a UILabel, set at once or eased up from the last shown value over
 * about one second.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;

public class CoinLabel : MonoBehaviour
{
	int numCoins = 0;
	
	public void Refresh(bool immediate)
	{
		int finalValue = PlayerPrefs.GetInt("coins");
		// Nothing to do when the label already shows the saved total.
		if (finalValue == numCoins) return;
		if (immediate)
		{
			GetComponent<UILabel>().text = finalValue.ToString("N0", CultureInfo.InvariantCulture);
			numCoins = finalValue;
			return;
		}
		StartCoroutine(TweenCoins(finalValue));
	}
	
	IEnumerator TweenCoins(int finalValue)
	{
		Debug.Log(finalValue + " from " + numCoins);
		float delta = finalValue - numCoins;
		for (float t = 0; t < 1; t += Time.deltaTime)
		{
			float t0 = t - 1f;
			// Cubic ease-out; going from 100 to 1100, t=0.5 gives 100+1000*0.875=975.
			float curValue = delta * (t0 * t0 * t0 + 1f) + numCoins;
			GetComponent<UILabel>().text = curValue.ToString("N0", CultureInfo.InvariantCulture);
			yield return new WaitForEndOfFrame();
		}
		numCoins = finalValue;
		GetComponent<UILabel>().text = numCoins.ToString("N0", CultureInfo.InvariantCulture);
	}
}
