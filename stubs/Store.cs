// Stand-in for the app store's in-app billing (the Google Play / Amazon / App Store purchase service behind the game's
// InAppPurchaseControl). A plain stand-in: no payment can be made here. It lists the game's products with prices,
// answers every purchase NOT paid (cancelled), and answers a restore with nothing bought. Only a test's own code can
// make the next purchase answer paid, by calling StoreStandIn.PayNextPurchase(); no setting, environment variable or
// host option turns that on. Answers come at once, through the callback given.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Store
{
    public class StoreProduct
    {
        public string productId;
        public string title;
        public string price;
        public double priceValue;
        public string currency;
    }

    public enum PurchaseState { Paid, Cancelled, Failed }

    public class PurchaseResult
    {
        public string productId;
        public PurchaseState state;
        public string purchaseData;
        public string signature;
    }

    public static class StoreStandIn
    {
        static readonly StoreProduct[] catalogue =
        {
            Product("vt.coins.1000", "1,000 Coins", 0.99),
            Product("vt.coins.2500", "2,500 Coins", 1.99),
            Product("vt.coins.7000", "7,000 Coins", 4.99),
            Product("vt.coins.15000", "15,000 Coins", 9.99),
            Product("vt.coins.40000", "40,000 Coins", 19.99),
            Product("vt.coins.100000", "100,000 Coins", 49.99),
            Product("vt.luckyrabbitsfoot", "Lucky Rabbit's Foot", 2.99),
            Product("vt.broker", "Broker", 4.99),
        };

        static bool payNextPurchase;

        /// <summary>Every purchase asked for, and how it was answered.</summary>
        public static readonly List<PurchaseResult> Purchases = new List<PurchaseResult>();

        /// <summary>Test only: the next purchase answers paid (once).</summary>
        public static void PayNextPurchase() => payNextPurchase = true;

        public static bool init()
        {
            Debug.Log("Store: billing stand-in ready (no payments possible)");
            return true;
        }

        public static void requestProducts(string[] productIds, Action<StoreProduct[]> onProducts)
        {
            var found = new List<StoreProduct>();
            foreach (var id in productIds)
                foreach (var p in catalogue)
                    if (p.productId == id) found.Add(p);
            onProducts(found.ToArray());
        }

        public static void purchaseProduct(string productId, Action<PurchaseResult> onResult)
        {
            var result = new PurchaseResult { productId = productId, state = PurchaseState.Cancelled };
            if (Array.Find(catalogue, p => p.productId == productId) == null)
            {
                result.state = PurchaseState.Failed;
            }
            else if (payNextPurchase)
            {
                payNextPurchase = false;
                result.state = PurchaseState.Paid;
                result.purchaseData = "{\"productId\":\"" + productId + "\",\"orderId\":\"test-" + Purchases.Count + "\"}";
                result.signature = "test";
            }
            Purchases.Add(result);
            Debug.Log("Store: purchase " + productId + " -> " + result.state + " (stand-in)");
            onResult(result);
        }

        public static void restoreCompletedTransactions(Action<string[]> onRestored)
        {
            Debug.Log("Store: restore -> nothing bought (stand-in)");
            onRestored(new string[0]);
        }

        static StoreProduct Product(string id, string title, double price) =>
            new StoreProduct { productId = id, title = title, priceValue = price, currency = "USD", price = "$" + price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) };
    }
}
