using UnityEngine;

/*
 * AdOffer is a cornerstone class of the server ad system.
 * Inherit from this class to create your derived AdOffer class
 * or add it directly to one of your GameObject's and configure
 * there and then.
 * 
 * There are 4 major events that can happen - one of which you must
 * call from your game logic to trigger the offer:
 * 
 * 1. Call CheckOffer() to trigger the offer. this dispatches the events
 *    NotAvailable or Available depending if a certain ad network or filter
 *    is available. NOTE: "available" does not mean ads are really ready
 *    to be displayed.
 * 2a. NotAvailable: This is invoked when there is no ad available.
 * 2b. Available: This is invoked when a certain ad - depending on the 
 *    underlying ad system - is available for playing.
 * 
 * As a second step, you can call AcceptOffer() and DeclineOffer() to
 * decide wether show ads (if they are really ready at that time) or skip
 * presentation (because you don't want to show ads, never mind.)
 * 
 * 3a. AcceptOffer(): Invoke to show it to the user (if ad were loaded previously)
 * 3b. DeclineOffer(): Invoke to avoid showing
 */ 

/// <summary>
/// Ad offer presentation base. This is the part that handles
/// ad show techique (e.g. helper ad with background overlay)
/// </summary>
public class AdOffer : MonoBehaviour {


	//Parameters available in the Inspector panel
	
	/// <summary>
	/// The unique identifier of the underlying ad filter..
	/// </summary>
	public string offerUniqueName;
	/// <summary>
	/// The placement in your game where a certain offer should be displayed.
	/// </summary>
	public string placementName;


	/// <summary>
	/// The ad opportunity that triggered the offer
	/// </summary>
	[HideInInspector]
	public AdOpportunity Opportunity;

	#region Events
	
	//These events are raised by the Ad system and can be handled in the Inspector panel
	public EventDelegate[] onOfferAvailable;
	/// <summary>
	/// These arrays are looped without null checks, so each must be at least empty.
	/// </summary>
	public EventDelegate[] onOfferNotAvailable;

	public EventDelegate[] onOfferAccepted;
	public EventDelegate[] onOfferDeclined;

	//These events are invoked by code (and can also be handled in code)
	public delegate void noParameterEvent();
	/// <summary>
	/// Code-level events, raised after the Inspector delegates. AdOpportunity chains its waterfall
	/// through these two.
	/// </summary>
	public noParameterEvent onNotAvailable;
	public noParameterEvent onAvailable;
	

	#endregion



	#region configuration flags
	/// <summary>
	/// When true, Available calls AcceptOffer right after raising its events, with no user step in
	/// between.
	/// </summary>
	public bool autoAcceptOnAvailable = false;
	
	/// <summary>
	/// If activated the offer will trigger a notAvailable event in case it is declined. This can be used
	/// to cascade to (check next) derived offers in an opportunity.
	/// </summary>
	public bool cascadeOnDecline = false;
	
	
	/// <summary>
	/// Whether to enable the frequency gate. This decreases the probability that an ad is shown
	/// if a user frequently decline ads
	/// </summary>
	public bool enableFrequencyGate = false;
	/// <summary>
	/// The start value of the probability that an ad will be "available"
	/// </summary>
	public float initialFrequency = 1f;
	/// <summary>
	/// The number of declined ads above which the start value is reduced to the reducedFrequency value
	/// </summary>
	public int declineThreshold = 5;

	/// <summary>
	/// The reduced probability that an ad should be displayed if the declineThreshold has been reached.
	/// </summary>
	public float reducedFrequency = 0.25f;

	#endregion

	/// <summary>
	/// The base class always reports unavailable. Derived offers override this.
	/// </summary>
	protected virtual bool IsOfferAvailable()
	{
		return false;
	}

	/// <summary>
	/// Raise the not available event. This is invoked if there is no ad of the underlying
	/// ad system (e.g. adsorb) ready for showing.
	/// </summary>
	/// <param name="reason">Reason.</param>
	private void NotAvailable(string reason)
	{
		Debug.Log("[AdOffer] Not available: " + this.offerUniqueName + ", " + reason);

		foreach(EventDelegate e in this.onOfferNotAvailable)
		{
			e.Execute();
		}

		if (onNotAvailable != null)
			onNotAvailable();
	}

	private void NotAvailable()
	{
		NotAvailable("no_ad_ready");
	}


	/// <summary>
	/// Raises the available event. This is invoked if there is an ad from the underlying
	/// ad system playable (i.e. everything is prepared)
	/// </summary>
	private void Available()
	{
		Debug.Log("[AdOffer] Available: " + this.offerUniqueName);
		
		foreach(EventDelegate e in this.onOfferAvailable)
		{
			e.Execute();
		}

		if (onAvailable != null)
			onAvailable();

		// Accepting comes last, so listeners see Available before Accepted.
		if (this.autoAcceptOnAvailable)
		{
			this.AcceptOffer();
		}
	}


	/// <summary>
	/// Check the offer - this  checks for availability and can be important:
	/// * Which underlying ads are available (e.g. in a filterless Adsorb offer)
	/// * Availability from ad network or Adsorb ad system
	/// * Limitations and conditions specific to this offer (not enough coins what ever)
	/// </summary>
	public void CheckOffer()
	{

		if (!this.IsOfferAvailable())
		{
			this.NotAvailable();
			return;
		}


		if (this.enableFrequencyGate)
		{
			// Declines are stored per offer under offerUniqueName + "declines". A missing key
			// counts as 0.
			int declinedCount = PlayerPrefs.HasKey(this.offerUniqueName + "declines") ? PlayerPrefs.GetInt(this.offerUniqueName + "declines") : 0;
			float frequency = this.initialFrequency;
			// Strictly greater: with declineThreshold 5, reducedFrequency applies from the 6th
			// decline on.
			if(declinedCount > declineThreshold)
			{
				frequency = this.reducedFrequency;
			}
			
			// The offer passes with a chance of about frequency. With 0.25, roughly one check in
			// four goes on. With 1 it always passes, since the roll never exceeds 1.
			if(Random.Range(0f, 1f) > frequency)
			{
				this.NotAvailable("frequency_gate");
				return;
			}
		}


		this.Available();
	}



	/// <summary>
	/// Injection of custom code when the offer was accepted.
	/// Override this methode to do custom things at this point
	/// </summary>
	protected virtual void HandleOfferAccepted()
	{
	}

	/// <summary>
	/// Injection of custom code when the offer was declined
	/// </summary>
	protected virtual void HandleOfferDeclined()
	{
		
	}

	/// <summary>
	/// Invoke the custom code that should be performed when the offer was accepted
	/// </summary>
	public void AcceptOffer()
	{
		Debug.Log("[AdOffer] Accepted: " + this.offerUniqueName);

		foreach(EventDelegate e in this.onOfferAccepted)
		{
			e.Execute();
		}

		// Inspector delegates run before the override hook.
		this.HandleOfferAccepted();
	}

	/// <summary>
	/// Invoke the custom code that should be performed when the offer was declined
	/// </summary>
	public void DeclineOffer()
	{
		Debug.Log("[AdOffer] Declined: " + this.offerUniqueName);
		// Counted for the frequency gate in CheckOffer.
		PlayerPrefs.SetInt(this.offerUniqueName + "declines", PlayerPrefs.GetInt(this.offerUniqueName + "declines") + 1);
		foreach(EventDelegate e in this.onOfferDeclined)
		{
			e.Execute();
		}

		// Inside an opportunity this raises onNotAvailable, which moves on to the next offer. That
		// happens before HandleOfferDeclined runs.
		if (this.cascadeOnDecline)
		{
			this.NotAvailable("cascade");
		}

		this.HandleOfferDeclined();
	}
}
