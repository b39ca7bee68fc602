using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Google Play implementation built on AndroidInAppPurchaseManager events, which L_SetUpCallbacks
/// attaches.
/// </summary>
public class CALVAVEX_IAP_Android : CALVAVEX_IAP
{
	//						VIRTUAL
	//-----------------------------------------------------------------
	//============================================================================
	//	L_Initialise
	protected override void L_Initialise(string ID)
	{
		//Stop initialisation if there's no ID set
		if (string.IsNullOrEmpty(ID))
		{
			// With no key the store is never loaded, so no connection result arrives and
			// IsConnected stays false.
			if (CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation) Debug.Log("CALVAVEX IAP: Android Plugins Not Initialised\n" +
			                                                           "Requires Google Game Services public key");
			return;
		}
		
		
		//Add the products for this platform
		//-----------------------------------------------------------------
		foreach(KeyValuePair<string, bool> pKeys in purchases)
		{
			// Every SKU registered at Init is added before LoadStore, so the inventory query
			// covers all of them.
			AndroidInAppPurchaseManager.Instance.AddProduct (pKeys.Key);
		}
		
		AndroidInAppPurchaseManager.Instance.LoadStore(ID);
	}
	
	
	//	L_SetUpCallbacks
	//	Assigns the in-app purchasing callbacks to the CALVAVEX Core stub versions
	protected override void L_SetUpCallbacks()
	{
		// Connecting takes two steps: billing setup, then product retrieval. Only the second step
		// reports the connection to the base class.
		AndroidInAppPurchaseManager.ActionBillingSetupFinished += GoogleBillingConnected;
		AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += GoogleProductDetailsRetrieved;
		AndroidInAppPurchaseManager.ActionProductPurchased += GooglePurchaseComplete;
		AndroidInAppPurchaseManager.ActionProductConsumed += GoogleConsumeComplete;
	}
	
	
	//	L_PurchaseProduct
	//	Used to prompt the user to make a purchase
	protected override void L_PurchaseProduct (string productSKU)
	{
		AndroidInAppPurchaseManager.Instance.Purchase (productSKU);
	}
	
	
	//	L_ConsumeProduct
	//	Called to consume an a particular product
	protected override void L_ConsumeProduct(string productSKU)
	{
		AndroidInAppPurchaseManager.Instance.Consume(productSKU);
	}
	
	
	//	L_RestorePurchases
	//	Prompts the store to check for product restoration options - (Not implemented on Google Play. Purchases are evaluated on store initialisation)
	protected override void L_RestorePurchases()
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.Warnings) Debug.Log("Google Play Store does not support restoring purchases - Purchases are automatically evaluated when store is loaded");
		// Success is reported synchronously, so the caller's handler runs before RestorePurchases
		// returns.
		C_RestorePurchasesSuccessful();
	}
	//============================================================================
	
	
	
	//	Listener
	//-----------------------------------------------------------------
	//============================================================================
	//	GoogleBillingConnected
	//	Received the result of the in-app-purchase connection from Google Play
	void GoogleBillingConnected(BillingResult result)
	{
		// On failure only a log is written, so IsConnected stays false.
		if (result.isSuccess)
		{
			if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX IAP: IAP initialised. Loading products...");
			
			//Load the Google Product Details
			AndroidInAppPurchaseManager.Instance.RetrieveProducDetails();
		} 
		else 
		{
			if (CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation) Debug.Log("CALVAVEX IAP: Error initialising IAP. Error: " + result.message);
		}
	}
	
	
	//	GoogleProductDetailsRetrieved
	//	Once the public key has been used to validate the app, and it has been set up correctly, more 
	//	interaction with the google services is possible. When a connection is established we need to 
	//	retrieve a list of products for the user to purchase.
	void GoogleProductDetailsRetrieved(BillingResult result)
	{
		// Example: with three SKUs defined and two returned, the middle branch logs a warning
		// listing them as "a, b".
		List<GooglePurchaseTemplate> results = AndroidInAppPurchaseManager.Instance.Inventory.Purchases;
		
		//Let the user know if there's any problems
		if (results.Count == 0)
		{
			if (CALVAVEXWrappersCore.LogLevel >= LogLevel.Warnings) Debug.Log("CALVAVEX IAP: Inventory Query Warning - No product queries were returned. Did you add them on Init?");
		}
		else if (results.Count == GetProducts().Length)
		{
			if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX IAP: Inventory Query - All products queried were returned");
		}
		else if (CALVAVEXWrappersCore.LogLevel >= LogLevel.Warnings)
		{
			string warning = "CALVAVEX IAP: Inventory Query Warning - Not all product queries were returned.\n" +
				"Returned products were ";
			
			for(int i = 0; i < results.Count; i++)
			{
				warning += results[i].SKU;
				if (i < results.Count - 1)
				{
					warning += ", ";
				}
			}
			
			Debug.Log(warning);
		}
		
		
		//Run through the queried products
		//-----------------------------------------------------------------
		for (int i = 0; i < results.Count; i++)
		{
			// Purchase states are written before C_ConnectionSuccessful runs, so the connection
			// handler already sees the store's values. Returned SKUs that were not registered are
			// only logged.
			if (purchases.ContainsKey(results[i].SKU))
			{
				// Any state other than PURCHASED stores false, overwriting a true set earlier in
				// the session.
				purchases[results[i].SKU] = (results[i].state == GooglePurchaseState.PURCHASED);
				
				if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log ("CALVAVEX IAP: Purchase Info - '" + results[i].SKU + "' purchased: " + (purchases[results[i].SKU] ? "Yes" : "No"));
			}
			else
			{
				if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX IAP: Purchase Info Failed - ID '" + results[i].SKU + "' not found");
			}
		}
		
		//Connection made successfully
		C_ConnectionSuccessful();
	}
	
	
	
	//	GooglePurchaseComplete
	//	Called when a purchase has been made or the user returned from Google Play
	void GooglePurchaseComplete(BillingResult result)
	{
		if (result.isSuccess)
		{
			// An SKU not registered at Init is turned into a failure by C_PurchaseSuccessful.
			C_PurchaseSuccessful(result.purchase.SKU);
		}
		else 
		{
			C_PurchaseFailed(result.message);
		}
	}
	
	
	//	GoogleConsumeComplete
	//	Called when a set of purchases have been consumed
	void GoogleConsumeComplete(BillingResult result)
	{
		if (result.isSuccess)
		{
			C_ConsumeSuccessful(result.purchase.SKU);
		}
		else
		{
			C_ConsumeFailed(result.message);
		}
	}
	//============================================================================
}
