/*
 * Shows a neutral ad only when AdLogic reports one available, storing this offer's reward in
 * GameSettings first.
 */
using UnityEngine;

public class NeutralOffer : AdOffer {
    public int reward;

    protected override bool IsOfferAvailable() {
        return AdLogic.NeutralRewardAvailable;
    }

    protected override void HandleOfferAccepted() {
        GameSettings.neutralOfferReward = reward;
        AdsorbAds.ShowNeutralAd(offerUniqueName);
    }
}
