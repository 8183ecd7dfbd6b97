// Stand-in for the Swrve Unity SDK (analytics and in-game messages: SwrveComponent, SwrveSDK, Swrve.Messaging).
// A plain stand-in: it keeps what it is given (events, purchases, currency, user attributes) in public lists and
// dictionaries, logs each with Debug.Log("Swrve: ..."), and sends nothing anywhere. Receipt validation answers "not valid".
using System.Collections.Generic;
using UnityEngine;
using Swrve.Messaging;

namespace Swrve.Messaging
{
    public class SwrveMessageFormat { }

    public interface ISwrveMessageListener
    {
        void OnShow(SwrveMessageFormat format);
        void OnShowing(SwrveMessageFormat format);
        void OnDismiss(SwrveMessageFormat format);
    }
}

public class SwrveComponent : MonoBehaviour
{
    static SwrveComponent instance;

    /// <summary>The SwrveComponent in the scene, or, when there is none, one on a new GameObject "SwrveComponent".</summary>
    public static SwrveComponent Instance
    {
        get
        {
            if (instance == null) instance = (SwrveComponent)FindObjectOfType(typeof(SwrveComponent));
            if (instance == null) instance = new GameObject("SwrveComponent").AddComponent<SwrveComponent>();
            return instance;
        }
    }

    public SwrveSDK SDK { get; } = new SwrveSDK();
}

public class SwrveSDK
{
    // What the game handed over, for a test or the host to read.
    public readonly List<(string Name, Dictionary<string, string> Payload)> Events = new();
    public readonly List<(string Item, string Currency, int Cost, int Quantity)> Purchases = new();
    public readonly Dictionary<string, double> CurrencyGivenTotals = new();
    public readonly Dictionary<string, string> UserAttributes = new();
    public readonly List<(string ProductId, double Price, string Currency, string Store)> RejectedIaps = new();

    /// <summary>Kept as given; the stand-in shows no in-game messages, so it is never called.</summary>
    public ISwrveMessageListener GlobalMessageListener { get; set; }

    public void NamedEvent(string name, Dictionary<string, string> payload = null)
    {
        var copy = payload == null ? new Dictionary<string, string>() : new Dictionary<string, string>(payload);
        Events.Add((name, copy));
        Debug.Log("Swrve: event " + name + " " + Join(copy));
    }

    public void Purchase(string item, string currency, int cost, int quantity)
    {
        Purchases.Add((item, currency, cost, quantity));
        Debug.Log("Swrve: purchase " + quantity + " x " + item + " for " + cost + " " + currency);
    }

    public void CurrencyGiven(string givenCurrency, double amount)
    {
        CurrencyGivenTotals.TryGetValue(givenCurrency, out double total);
        CurrencyGivenTotals[givenCurrency] = total + amount;
        Debug.Log("Swrve: currency given " + amount + " " + givenCurrency);
    }

    public void UserUpdate(Dictionary<string, string> attributes)
    {
        foreach (var kv in attributes) UserAttributes[kv.Key] = kv.Value;
        Debug.Log("Swrve: user update " + Join(attributes));
    }

    public void Iap(int quantity, string productId, double productPrice, string currency) =>
        Reject(productId, productPrice, currency, "amazon x" + quantity);

    public void IapGooglePlay(string productId, double productPrice, string currency, string purchaseData, string dataSignature) =>
        Reject(productId, productPrice, currency, "google_play");

    public void SendQueuedEvents() =>
        Debug.Log("Swrve: send queued events: nothing sent (stand-in); " + Events.Count + " events kept");

    void Reject(string productId, double price, string currency, string store)
    {
        RejectedIaps.Add((productId, price, currency, store));
        Debug.Log("Swrve: iap " + productId + " " + price + " " + currency + " (" + store + ")");
        Debug.Log("Swrve: receipt not valid (stand-in)");
    }

    static string Join(Dictionary<string, string> d)
    {
        var parts = new List<string>();
        foreach (var kv in d) parts.Add(kv.Key + "=" + kv.Value);
        return "{" + string.Join(", ", parts) + "}";
    }
}
