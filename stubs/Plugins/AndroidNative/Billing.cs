// Stand-in for the Android Native Plugin's Google Play billing (AndroidInAppPurchaseManager, BillingResult,
// GooglePurchaseTemplate, AndroidInventory). It answers unpaid: the store connects, the inventory holds
// nothing bought and a purchase fails. Only a test's own call, SucceedNextPurchaseForTest, lets the next
// purchase succeed.
using UnityEngine;
using System;
using System.Collections.Generic;

public class BillingResult
{
	public readonly bool isSuccess;
	public readonly string message;
	public readonly GooglePurchaseTemplate purchase;

	public BillingResult(bool success, string message, GooglePurchaseTemplate purchase = null)
	{
		isSuccess = success;
		this.message = message;
		this.purchase = purchase;
	}
}

public class GooglePurchaseTemplate
{
	public string SKU;
	public GooglePurchaseState state;
}

public class AndroidInventory
{
	// What the player owns.
	public List<GooglePurchaseTemplate> Purchases = new List<GooglePurchaseTemplate>();
}

public class AndroidInAppPurchaseManager
{
	public static event Action<BillingResult> ActionBillingSetupFinished = delegate { };
	public static event Action<BillingResult> ActionRetrieveProducsFinished = delegate { };
	public static event Action<BillingResult> ActionProductPurchased = delegate { };
	public static event Action<BillingResult> ActionProductConsumed = delegate { };

	static AndroidInAppPurchaseManager instance;
	public static AndroidInAppPurchaseManager Instance { get { return instance ?? (instance = new AndroidInAppPurchaseManager()); } }

	static bool succeedNextPurchase;

	public AndroidInventory Inventory = new AndroidInventory();
	readonly List<string> products = new List<string>();

	// Test-only: the next Purchase succeeds (and only that one).
	public static void SucceedNextPurchaseForTest()
	{
		succeedNextPurchase = true;
	}

	public void AddProduct(string sku)
	{
		if (!products.Contains(sku)) products.Add(sku);
	}

	/// <summary>
	/// The public key is ignored and setup succeeds at once, unlike the plugin, which connects to
	/// Google Play and uses the key to check purchase signatures.
	/// </summary>
	public void LoadStore(string base64PublicKey)
	{
		Debug.Log("Google Play billing: connected (" + products.Count + " products)");
		ActionBillingSetupFinished(new BillingResult(true, "Billing setup finished"));
	}

	/// <summary>
	/// Nothing is fetched from Google Play: no product details are loaded, and the inventory holds
	/// only what this run's purchases left in it.
	/// </summary>
	public void RetrieveProducDetails()
	{
		ActionRetrieveProducsFinished(new BillingResult(true, "Inventory loaded: " + Inventory.Purchases.Count + " purchases"));
	}

	public void Purchase(string sku)
	{
		if (!succeedNextPurchase)
		{
			Debug.Log("Google Play billing: purchase of " + sku + " failed");
			ActionProductPurchased(new BillingResult(false, "Purchase failed"));
			return;
		}
		succeedNextPurchase = false;
		GooglePurchaseTemplate purchase = new GooglePurchaseTemplate { SKU = sku, state = GooglePurchaseState.PURCHASED };
		Inventory.Purchases.Add(purchase);
		Debug.Log("Google Play billing: " + sku + " purchased (test)");
		ActionProductPurchased(new BillingResult(true, "Purchase successful", purchase));
	}

	public void Consume(string sku)
	{
		GooglePurchaseTemplate purchase = Inventory.Purchases.Find(p => p.SKU == sku);
		if (purchase == null)
		{
			ActionProductConsumed(new BillingResult(false, "Item not owned: " + sku));
			return;
		}
		Inventory.Purchases.Remove(purchase);
		Debug.Log("Google Play billing: " + sku + " consumed");
		ActionProductConsumed(new BillingResult(true, "Consumed", purchase));
	}
}
