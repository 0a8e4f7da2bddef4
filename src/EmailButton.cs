/*
 * Button handler that forwards to AdsorbAds.ShowNewsletter.
 */
using UnityEngine;

public class EmailButton : MonoBehaviour
{
	public void OpenEmail()
	{
		AdsorbAds.ShowNewsletter();
	}
}
