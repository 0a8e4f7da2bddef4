/*
 * Offers a tenfold coin payout for the current level, but only when a success-reward ad is
 * available; otherwise it runs the fallback delegate and skips the panel.
 */
using UnityEngine;
using System.Globalization;

public class MultiplierOffer : MonoBehaviour
{
    public EventDelegate onOfferNotAvailable;
    public UILabel ScoreLabel;
    public UILabel AcceptLabel;
    public UILabel DeclineLabel;

    public void CheckOffer()
    {
        // Returning here leaves the panel hidden and the labels unchanged.
        if(!AdLogic.SuccessRewardAvailable)
        {
            Debug.Log("Multiplier offer not available");
            if(onOfferNotAvailable != null)
            {
                onOfferNotAvailable.Execute();
            }
            return;
        }

        // Toggle plays the tween in the opposite direction each call, so this is expected to run
        // once per offer.
        GetComponent<TweenPosition>().Toggle();

        ScoreLabel.text = GameSettings.currentLevelCoins.ToString("N0", CultureInfo.InvariantCulture);
        // The accept label shows ten times the level coins, e.g. 1234 coins gives "Collect
        // 12,340".
        AcceptLabel.text = "Collect " + (GameSettings.currentLevelCoins*10).ToString("N0", CultureInfo.InvariantCulture);
        DeclineLabel.text = "Collect " + GameSettings.currentLevelCoins.ToString("N0", CultureInfo.InvariantCulture);
    }

    public void AcceptOffer()
    {
        AdsorbAds.ShowSuccessAd("multiplier", null);
    }
}
