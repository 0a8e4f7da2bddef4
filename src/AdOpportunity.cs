using UnityEngine;



/// <summary>
/// Ad opportunity. This is used to check for common patterns in
/// ad offer display, e.g.
/// - Check for Adsorb interstitial ad and only if that is not availalble
///   check for Adsorb rewarded ad
/// - Allow defining various ads (rewarded, interstitial) in waterfall
///   way. Once a previous ad is not available, the lower prio ad get considered
/// </summary>
public class AdOpportunity : MonoBehaviour {

	/// <summary>
	/// The name of the opportunity.
	/// </summary>
	public string opportunityName = string.Empty;
	
	/// <summary>
	/// The ad offers to be checked in a fixed order
	/// </summary>
	public AdOffer[] waterfall;
	
	/// <summary>
	/// The current ad offer which gets checked to be avail. or not
	/// </summary>
	private int currentOfferIndex;

	/// <summary>
	/// Trigger the ad opportunity. This can be either called in code directly
	/// or hooked in the UI in the game
	/// </summary>
	public void CheckOffer()
	{
		Debug.Log("[AdOpportunity] invoked " + this.opportunityName);

		// Unhooks the offer left current by an earlier run, so its later events cannot drive this
		// new run.
		this.ClearEvents();

		// -1 so the increment in NextOffer starts at entry 0. waterfall must not be null.
		this.currentOfferIndex = -1;
		this.NextOffer();
	}


	/// <summary>
	/// Removes event handling to asure that e.g. OfferShown is not invoked twice
	/// (One time for the current offer, one time for the new one)
	/// </summary>
	private void ClearEvents()
	{
		if (this.currentOfferIndex < 0 || this.currentOfferIndex >= this.waterfall.Length)
			return;

		if (this.waterfall[this.currentOfferIndex] != null)
		{
			this.waterfall[this.currentOfferIndex].onAvailable -= this.OfferShown;
			this.waterfall[this.currentOfferIndex].onNotAvailable -= this.NextOffer;
		}
	}



	/// <summary>
	/// Activates the next offer ad presentation / check.
	/// </summary>
	private void NextOffer()
	{
		Debug.Log ("[AdOpportunity] Checking next offer");

		// Unhook before advancing. Otherwise a later NotAvailable from the old offer, for example
		// a cascade on decline, would skip an offer.
		this.ClearEvents();

		this.currentOfferIndex++;

		
		// A null entry ends the waterfall, and entries after it are never checked. The index stays
		// past the usable range, so Accept and Decline then do nothing.
		if (this.currentOfferIndex < 0 || this.currentOfferIndex >= this.waterfall.Length || this.waterfall[this.currentOfferIndex] == null ) // We have an upper limit
		{
			Debug.Log ("[AdOpportunity] No offers available");
			return;
		}

		// Subscribe before CheckOffer, since CheckOffer raises its events synchronously. Each
		// unavailable offer calls NextOffer again, nesting one call deeper.
		this.waterfall[this.currentOfferIndex].onAvailable += this.OfferShown;
		this.waterfall[this.currentOfferIndex].onNotAvailable += this.NextOffer;
		this.waterfall[this.currentOfferIndex].CheckOffer();
	}



	/// <summary>
	/// Logs that the current offer was presented
	/// </summary>
	private void OfferShown() 
	{
		Debug.Log ("[AdOpportunity] Offer presented");
	}


	/// <summary>
	/// Triggered from code or UI in the game itself - accept the currently
	/// (automatically checked) ad offer
	/// </summary>
	public void AcceptCurrentOffer()
	{
		if (this.currentOfferIndex < 0 || this.currentOfferIndex >= this.waterfall.Length) {
			return;
		}

		if (this.waterfall[this.currentOfferIndex] == null) {
			return;
		}

		this.waterfall [this.currentOfferIndex].AcceptOffer ();
	}

	/// <summary>
	/// Triggered from code or UI in the game itself - decline the currently
	/// (automatically checked) ad offer
	/// </summary>
	public void DeclineCurrentOffer()
	{
		if (this.currentOfferIndex < 0 || this.currentOfferIndex >= this.waterfall.Length) {
			return;
		}

		if (this.waterfall [this.currentOfferIndex] == null) {
			return;
		}

		// If the offer has cascadeOnDecline set, this also advances to the next offer in the
		// waterfall.
		this.waterfall [this.currentOfferIndex].DeclineOffer ();
	}
}
