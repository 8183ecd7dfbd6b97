/*
 * Wraps the Swrve SDK for the game. Start finds the scene's SwrveComponent and installs a listener
 * that clears UIEnabled while an in-app message is on screen. The other methods send named events
 * with zero to four key/value pairs, a snapshot of player progress as user attributes, and
 * purchase reports. Start has to run before any send, because every method except
 * sendUserAttributes uses the component it caches.
 */
using UnityEngine;
using System.Collections.Generic;
using Swrve;
using Swrve.Messaging;

public class SwrveControl : MonoBehaviour {
	private SwrveComponent swrveComponent;
	public PlayerBehaviourScript pbs;
	
	/// <summary>
	/// Toggles UIEnabled: OnShow turns it off and OnDismiss turns it back on, so other code can
	/// check it to hold input while a message is up.
	/// </summary>
	private class CustomMessageListener : ISwrveMessageListener {
		
		private SwrveControl container;
		
		public CustomMessageListener(SwrveControl container)
		{
			this.container = container;
		}
		public void OnShow (SwrveMessageFormat format)
		{
			container.UIEnabled = false;
		}
		public void OnShowing (SwrveMessageFormat format)
		{
		}
		public void OnDismiss (SwrveMessageFormat format)
		{
			container.UIEnabled = true;
		}
	}
	
	// Allow disabling of all UI
    public bool UIEnabled = true;
	
	// Use this for initialization
	void Start () 
	{
		swrveComponent = (SwrveComponent)FindObjectOfType (typeof(SwrveComponent));
		
		swrveComponent.SDK.GlobalMessageListener = new CustomMessageListener (this);
	}

	public void sendCustomEvent(string name)
	{
		// Even with no payload, the event carries one pair with an empty key and value.
		swrveComponent.SDK.NamedEvent(name,new Dictionary<string, string>{{"",""}});
	}
	
	/// <summary>
	/// Dictionary initialisers call Add, so passing the same key twice throws an ArgumentException
	/// before anything is sent.
	/// </summary>
	public void sendCustomEvent(string name, string key1, string value1, string key2, string value2)
	{
		swrveComponent.SDK.NamedEvent(name,new Dictionary<string, string>{{key1,value1},{key2,value2}});
	}
	
	public void sendCustomEvent(string name, string key1, string value1)
	{
		swrveComponent.SDK.NamedEvent(name,new Dictionary<string, string>{{key1,value1}});
	}
	
	public void sendCustomEvent(string name, string key1, string value1, string key2, string value2, string key3, string value3)
	{
		swrveComponent.SDK.NamedEvent(name,new Dictionary<string, string>{{key1,value1},{key2,value2},{key3,value3}});
	}
	
	public void sendCustomEvent(string name, string key1, string value1, string key2, string value2, string key3, string value3, string key4, string value4)
	{
		swrveComponent.SDK.NamedEvent(name,new Dictionary<string, string>{{key1,value1},{key2,value2},{key3,value3},{key4,value4}});
	}
	
	/// <summary>
	/// Builds the attribute map from game state. The purchase counts are read from Unity's
	/// PlayerPrefs keys IAP0 to IAP7, not from the PreviewLabs store used elsewhere. If two
	/// purchase names match, Add throws on the duplicate key.
	/// </summary>
	public void sendUserAttributes()
	{
		Debug.Log("Swrve Send User Attributes");
		
		var attributes = new Dictionary<string, string>();
		attributes.Add("population", ""+pbs.totalNPCs);
		attributes.Add("food", ""+pbs.farmingControl.getTotalVeg());
		attributes.Add("iap "+pbs.iapControl.getIAPName(0), ""+PlayerPrefs.GetInt("IAP0"));
		attributes.Add("iap "+pbs.iapControl.getIAPName(1), ""+PlayerPrefs.GetInt("IAP1"));
		attributes.Add("iap "+pbs.iapControl.getIAPName(2), ""+PlayerPrefs.GetInt("IAP2"));
		attributes.Add("iap "+pbs.iapControl.getIAPName(3), ""+PlayerPrefs.GetInt("IAP3"));
		attributes.Add("iap "+pbs.iapControl.getIAPName(4), ""+PlayerPrefs.GetInt("IAP4"));
		attributes.Add("iap "+pbs.iapControl.getIAPName(5), ""+PlayerPrefs.GetInt("IAP5"));
		attributes.Add("iap "+pbs.iapControl.getIAPName(6), ""+PlayerPrefs.GetInt("IAP6"));
		attributes.Add("iap "+pbs.iapControl.getIAPName(7), ""+PlayerPrefs.GetInt("IAP7"));
		attributes.Add("sessions", ""+PlayerPrefs.GetInt("Session"));
		attributes.Add("timePlayed", ""+PlayerPrefs.GetInt("MinutesPlayed"));
		attributes.Add("mission", ""+pbs.qc.questNumber);
		attributes.Add("phase", ""+pbs.qc.questPhase);
		attributes.Add("plants", ""+pbs.museumCollections.getTotalPlantDonations());
		attributes.Add("minerals", ""+pbs.museumCollections.getTotalMineralDonations());
		attributes.Add("insects", ""+pbs.museumCollections.getTotalBugDonations());
		attributes.Add("generation", ""+pbs.portraitGrabber.totalPortraits);
		if (pbs.childAdopted)
		{
			attributes.Add("adopted", "TRUE");
		}
		else
		{
			attributes.Add("adopted", "FALSE");
		}
		// This call goes through SwrveComponent.Instance rather than the component cached in
		// Start.
		SwrveComponent.Instance.SDK.UserUpdate(attributes);
	}
	
	public void sendEvent()
	{
	}

	/// <summary>
	/// Amazon builds report the purchase through the generic Iap call without receipt data. Other
	/// builds pass the Google Play receipt and signature so Swrve can validate them. Queued events
	/// are flushed right after.
	/// </summary>
	public void validateIAP(string productID, double productPrice, string currency, string purchaseData, string dataSignature)
	{
		Debug.Log("swrve validating iap");
		if (pbs.isAmazonBuild())
		{
			swrveComponent.SDK.Iap(1, productID, productPrice, currency);
		}
		else
		{
			swrveComponent.SDK.IapGooglePlay(productID,productPrice,currency,purchaseData,dataSignature);
		}
		sendAllEvents();
	}
	
	public void sendAllEvents()
	{
		// Sends whatever the SDK has queued now, without waiting for its own batching.
		swrveComponent.SDK.SendQueuedEvents();	
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

}
