/*
 * Keeps four arrays indexed by product number: store id, coins granted, heading, and the price
 * text the store returns. initIAP starts the store and requests the product list, which fills the
 * prices and keeps each product's details for receipt validation. Purchases run one at a time. A
 * paid result grants the product, counts it and, when its details are known, sends the receipt to
 * pbs.swrve. Restoring re-grants only the two one-off items that the saved prefs do not already
 * mark as owned.
 */
using UnityEngine;
using Store;

// In-app purchases through the app store's billing: coin packs 0-5, the Lucky Rabbit's Foot (6) and the Broker (7).
// Coins and items are granted only on a paid answer from the store.
public class InAppPurchaseControl : MonoBehaviour {
	public PlayerBehaviourScript pbs;

	public string[] productIDs = {"vt.coins.1000", "vt.coins.2500", "vt.coins.7000", "vt.coins.15000", "vt.coins.40000", "vt.coins.100000", "vt.luckyrabbitsfoot", "vt.broker"};
	public int[] coinAmounts = {1000, 2500, 7000, 15000, 40000, 100000, 0, 0};
	public string[] coinHeadings = {"Handful of Coins", "Pouch of Coins", "Bag of Coins", "Sack of Coins", "Chest of Coins", "Vault of Coins", "Lucky Rabbit's Foot", "Broker"};
	/// <summary>
	/// Empty until onProductList fills each entry with the store's price text.
	/// </summary>
	public string[] coinCosts = new string[8];

	public bool purchaseInProgress;
	public bool restoringProducts;
	public int restoredProducts;

	private StoreProduct[] products = new StoreProduct[8];

	public void initIAP() {
		if (StoreStandIn.init()) {
			getIAPList();
		}
	}

	public void getIAPList() {
		StoreStandIn.requestProducts(productIDs, onProductList);
	}

	public string getIAPName(int i) {
		return productIDs[i];
	}

	public void purchaseIAP(int i) {
		// Further purchases are ignored until onPurchaseResult clears the flag, whatever the
		// result.
		if (purchaseInProgress) {
			return;
		}
		Debug.Log("VT: IAP purchase " + productIDs[i]);
		purchaseInProgress = true;
		StoreStandIn.purchaseProduct(productIDs[i], onPurchaseResult);
	}

	public void restoreTransactions() {
		restoringProducts = true;
		restoredProducts = 0;
		StoreStandIn.restoreCompletedTransactions(onRestored);
	}

	void onProductList(StoreProduct[] list) {
		foreach (StoreProduct p in list) {
			int i = System.Array.IndexOf(productIDs, p.productId);
			if (i >= 0) {
				products[i] = p;
				coinCosts[i] = p.price;
			}
		}
	}

	void onPurchaseResult(PurchaseResult result) {
		purchaseInProgress = false;
		int i = System.Array.IndexOf(productIDs, result.productId);
		if (result.state != PurchaseState.Paid || i < 0) {
			Debug.Log("VT: IAP " + result.productId + " not bought: " + result.state);
			return;
		}
		grantProduct(i);
		// The count is kept in Unity's own PlayerPrefs, not in the PreviewLabs store that the game
		// saves.
		UnityEngine.PlayerPrefs.SetInt("IAP" + i, UnityEngine.PlayerPrefs.GetInt("IAP" + i) + 1);
		if (products[i] != null) {
			pbs.swrve.validateIAP(result.productId, products[i].priceValue, products[i].currency, result.purchaseData, result.signature);
		}
	}

	void onRestored(string[] productIdsBought) {
		foreach (string id in productIdsBought) {
			int i = System.Array.IndexOf(productIDs, id);
			// && binds before ||, so index 6 is granted when LuckyCharm is not set and 7 when
			// Broker is not set; coin packs and unknown ids (-1) are never restored.
			if (i == 6 && !PreviewLabs.PlayerPrefs.GetBool("LuckyCharm") || i == 7 && !PreviewLabs.PlayerPrefs.GetBool("Broker")) {
				grantProduct(i);
				restoredProducts++;
			}
		}
	}

	void grantProduct(int i) {
		Debug.Log("VT: IAP granted " + productIDs[i]);
		// Coin packs add coins without calling bigSaveAll, while the two items set their flag,
		// change pbs and save everything; each Broker grant doubles interestValue again.
		if (i < 6) {
			pbs.hudcontrol.addToCoins(coinAmounts[i]);
			return;
		}
		if (i == 6) {
			PreviewLabs.PlayerPrefs.SetBool("LuckyCharm", true);
			pbs.luckValue = 0.1f;
		} else {
			PreviewLabs.PlayerPrefs.SetBool("Broker", true);
			pbs.interestValue *= 2;
		}
		pbs.bigSaveAll();
	}
}
