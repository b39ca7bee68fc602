using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Static front for a single platform component. Init must run before the other static calls,
/// because only Init assigns Instance and purchases. Each operation keeps one waiting result
/// handler, so a second request made before the first finishes replaces the earlier handler and
/// only the newest caller hears the result.
/// </summary>
public class CALVAVEX_IAP : MonoBehaviour 
{
	//The soul instance of this object once it's spawned
	protected static CALVAVEX_IAP Instance;
	
	//List of product purchases (SKU) and whether or not they've been purchased
	protected static Dictionary<string, bool> purchases;
	
	//Whether or not the store has been initialised
	public static bool IsInitialised { get; private set; }
	
	//Whether or not we're currently connected to the store
	public static bool IsConnected { get; private set; }
	
	//The action to perform once connection operations have completed
	private Action<bool> onConnectionResult;
	
	//The action to perform once a purchase has been completed
	private Action<bool> onPurchaseResult;
	
	//The action to perform once a consume has been completed
	private Action<bool> onConsumeResult;
	
	//The action to perform once attempting to restore purchases has completed
	private Action<bool> onRestorePurchasesResult;
	

	
	//	INIT 
	//	GetProducts
	
	//	IsProductPurchased

	//	PurchaseProduct
	//	ConsumeProduct
	//	RestorePurchases


	
	//	C_PurchaseSuccessful
	//	C_PurchaseFailed

	//	C_ConsumeSuccessful
	//	C_ConsumeFailed

	//	C_RestorePurchasesSuccessful
	//	C_RestorePurchasesFailed


	
	//	L_Initialise
	//	L_PurchaseProduct
	//	L_ConsumeProduct
	
	
	
	//						INIT
	//-----------------------------------------------------------------
	//============================================================================
	//	Init
	//	Called once to initialise the store. Call this before any other commands
	public static void Init (string ID, string[] productSKUs, Action<bool> connectionResults = null)
	{
		//Find/Instantiate instance that inherits from CALVAVEX_IAP
		//-----------------------------------------------------------------
		if (Instance == null)
		{
			// The Android subclass is created whatever platform is running. Without it, the base
			// virtual methods below only log "No Plugin".
			Instance = CALVAVEXWrappersCore.CreateComponentInstance<CALVAVEX_IAP_Android>();
		}
		
		
		//Neutralise any values from previous connection
		//-----------------------------------------------------------------
		IsConnected = false;
		// The connection flag is cleared and the new handler stored before the store is contacted,
		// so a result reported during L_Initialise reaches this caller.
		Instance.onConnectionResult = connectionResults;
		
		// Calling Init again empties the table, so every SKU reads as not purchased until the
		// store reports again.
		if (purchases == null)
		{
			purchases = new Dictionary<string, bool>();
		}
		else
		{
			purchases.Clear();
		}
		
		
		//Did we instantiate the store?
		//-----------------------------------------------------------------
		if (Instance == null)
		{
			// On failure the handler is told false at once, IsInitialised stays false and no store
			// call is made.
			if (CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation) Debug.Log("CALVAVEX IAP: Instantiation failed");
			if (connectionResults != null) connectionResults(false);
			IsInitialised = false;
			return;
		}
		
		
		//Assign the product SKUs
		//-----------------------------------------------------------------
		if (productSKUs == null || productSKUs.Length == 0)
		{
			// A null or empty list still goes on to connect, and IsProductPurchased then returns
			// false for every SKU.
			if (CALVAVEXWrappersCore.LogLevel >= LogLevel.Warnings) Debug.Log("CALVAVEX IAP: Initialisation Warning - Product SKUs have not been defined.\n" +
			                                                            "Will not be able to make purchases");
		}
		else
		{
			if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX IAP: Initialisation - " + productSKUs.Length + " product SKUs defined");
			
			for (int i = 0; i < productSKUs.Length; i++)
			{
				// Duplicates are skipped because Add would throw on a repeated key. Example:
				// {"a","b","a"} leaves two entries, "a" and "b", both false.
				if (purchases.ContainsKey(productSKUs[i]))
				{
					if (CALVAVEXWrappersCore.LogLevel >= LogLevel.Warnings) Debug.Log("CALVAVEX IAP: Initialisation Warning - A product SKU has been referenced more than once\n" +
					                                                             "The duplicate will be ignored");
				}
				else
				{
					if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX IAP: Initialisation - Product SKU added: " + productSKUs[i]);
					
					purchases.Add(productSKUs[i], false);
				}
			}
		}
		
		
		//Initialise and create connections to platform stores
		//-----------------------------------------------------------------
		Instance.L_SetUpCallbacks();
		// Callbacks are attached before L_Initialise so results raised while the store loads have
		// a listener. L_Initialise reads purchases, so the table must be filled first.
		Instance.L_Initialise(ID);
		
		
		//All done
		//-----------------------------------------------------------------
		IsInitialised = true;
	}
	//============================================================================
	
	
	
	//	GetProducts
	//-----------------------------------------------------------------
	//============================================================================
	//	GetProducts
	protected string[] GetProducts()
	{
		// The order follows dictionary enumeration, so callers should not rely on it matching the
		// order passed to Init.
		string[] products = new string[purchases.Count];
		
		int i = 0;
		foreach(KeyValuePair<string, bool> pKeys in purchases)
		{
			products[i] = pKeys.Key;
			i++;
		}
		
		return products;
	}
	//============================================================================
	
	
	
	//	IsProductPurchased
	//-----------------------------------------------------------------
	//============================================================================
	//	IsProductPurchased
	public static bool IsProductPurchased(string sku)
	{
		// Needs Init to have run, since purchases is null before that. An SKU not given to Init
		// returns false, the same as not purchased.
		if (purchases.ContainsKey(sku))
		{
			if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX IAP: Is Product Purchased - Product '" + sku + ": " + (purchases[sku] ? "Yes" : "No"));
			
			return purchases[sku];
		}
		else
		{
			if (CALVAVEXWrappersCore.LogLevel >= LogLevel.Warnings) Debug.Log("CALVAVEX IAP: Is Product Purchased Error - Product '" + sku + "' not found");
			
			return false;
		}
	}
	//============================================================================
	
	
	
	//	PurchaseProduct
	//-----------------------------------------------------------------
	//============================================================================
	//	PurchaseProduct
	public static void PurchaseProduct(string productSKU, Action<bool> purchaseResults = null)
	{
		//If we're not connected then don't bother trying to do anything
		//-----------------------------------------------------------------
		if (!IsConnected)
		{
			// When not connected, the handler gets false straight away and any handler already
			// stored is left as it was.
			if (CALVAVEXWrappersCore.LogLevel >= LogLevel.Warnings) Debug.Log("CALVAVEX IAP: Purchase Product - No Connection");
			
			if (purchaseResults != null) purchaseResults(false);
			return;
		}
		
		// This overwrites any handler still waiting on an earlier purchase.
		Instance.onPurchaseResult = purchaseResults;
		Instance.L_PurchaseProduct(productSKU);
	}
	//============================================================================
	
	
	
	//	ConsumeProduct
	//-----------------------------------------------------------------
	//============================================================================
	//	ConsumeProduct
	public static void ConsumeProduct(string productSKU, Action<bool> consumeResults = null)
	{
		//If we're not connected then don't bother trying to do anything
		//-----------------------------------------------------------------
		if (!IsConnected)
		{
			if (CALVAVEXWrappersCore.LogLevel >= LogLevel.Warnings) Debug.Log("CALVAVEX IAP: Consume Product - No Connection");
			
			if (consumeResults != null) consumeResults(false);
			return;
		}
		
		Instance.onConsumeResult = consumeResults;
		Instance.L_ConsumeProduct(productSKU);
	}
	//============================================================================
	
	
	
	//	RestorePurchases
	//-----------------------------------------------------------------
	//============================================================================
	//	RestorePurchases
	public static void RestorePurchases(Action<bool> restorePurchasesResults = null)
	{
		//If we're not connected then don't bother trying to do anything
		//-----------------------------------------------------------------
		if (!IsConnected)
		{
			if (CALVAVEXWrappersCore.LogLevel >= LogLevel.Warnings) Debug.Log("CALVAVEX IAP: Restore Purchases - No Connection");
			
			if (restorePurchasesResults != null) restorePurchasesResults(false);
			return;
		}
		
		// The purchase handler is cleared so purchase events raised while restoring do not reach a
		// handler left by an earlier PurchaseProduct.
		Instance.onPurchaseResult = null;
		Instance.onRestorePurchasesResult = restorePurchasesResults;
		Instance.L_RestorePurchases();
	}
	//============================================================================
	
	
	
	
	
	//						CALLBACKS
	//-----------------------------------------------------------------
	//============================================================================
	//	C_ConnectionSuccessful
	//	Called if the IAP connection was opened successfully
	protected void C_ConnectionSuccessful()
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX IAP: Connection Successful");
		
		//Record success
		IsConnected = true;
		
		// IsConnected is set before the handler runs, so the handler can start a purchase straight
		// away.
		if (onConnectionResult != null) onConnectionResult(true);
	}
	
	
	//	C_ConnectionFailed
	//	Called if the IAP connection was opened failed
	protected void C_ConnectionFailed(string error)
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation) Debug.Log("CALVAVEX IAP: Connection Failed - " + error);
		
		//Record the fail
		IsConnected = false;
		
		if (onConnectionResult != null) onConnectionResult(false);
	}
	//============================================================================
	
	
	
	//	PURCHASES
	//-----------------------------------------------------------------
	//============================================================================
	//	C_PurchaseSuccessful
	//	Called if the purchase was successfully assigned
	protected void C_PurchaseSuccessful(string sku)
	{
		// An SKU not listed at Init is reported as a failure, and no state is recorded for it.
		if (purchases.ContainsKey(sku))
		{
			if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX IAP: Purchase Successful - " + sku);
			
			// Only ever set to true here. A successful consume does not clear it, so a consumed
			// product stays marked purchased until the store next reports its state.
			purchases[sku] = true;
		}
		else
		{
			C_PurchaseFailed("Product '" + sku + "' not defined on initialisation");
			return;
		}
		
		
		//Run calls if any are needed
		//-----------------------------------------------------------------
		if (onPurchaseResult != null) onPurchaseResult(true);
	}
	
	
	//	C_PurchaseFailed
	//	Called if the purchase was not successful
	protected void C_PurchaseFailed(string error)
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation) Debug.Log("CALVAVEX IAP: Purchase Failed - " + error);
		
		//Run calls if any are needed
		//-----------------------------------------------------------------
		if (onPurchaseResult != null) onPurchaseResult(false);
	}
	//============================================================================
	
	
	
	//	CONSUMES
	//-----------------------------------------------------------------
	//============================================================================
	//	C_ConsumeSuccessful
	//	Called if the purchase was successfully consumed
	protected void C_ConsumeSuccessful(string sku)
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX IAP: Consume Successful - " + sku);
		
		//Run calls if any are needed
		//-----------------------------------------------------------------
		if (onConsumeResult != null) onConsumeResult(true);
	}

	
	//	C_ConsumeFailed
	//	Called if the consume process was unsuccessful
	protected void C_ConsumeFailed(string error)
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation) Debug.Log("CALVAVEX IAP: Consume Failed - " + error);
		
		//Run calls if any are needed
		//-----------------------------------------------------------------
		if (onConsumeResult != null) onConsumeResult(false);
	}
	//============================================================================
	
	
	
	//	RESTORES PURCHASES
	//-----------------------------------------------------------------
	//============================================================================
	//	C_RestorePurchasesSuccessful
	//	Called if the purchases were successfully restored
	protected void C_RestorePurchasesSuccessful()
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX IAP: Restore Purchases Successful");
		
		//Run calls if any are needed
		//-----------------------------------------------------------------
		if (onRestorePurchasesResult != null) onRestorePurchasesResult(true);
	}
	
	
	//	C_RestorePurchasesFailed
	//	Called if the purchases could not be restored
	protected void C_RestorePurchasesFailed(string error)
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation) Debug.Log("CALVAVEX IAP: Restore Purchases Failed - " + error);
		
		//Run calls if any are needed
		//-----------------------------------------------------------------
		if (onRestorePurchasesResult != null) onRestorePurchasesResult(false);
	}
	//============================================================================
	
	
	
	//						VIRTUAL
	//-----------------------------------------------------------------
	//============================================================================
	//	L_Initialise
	protected virtual void L_Initialise(string ID)
	{
		// The base versions only log. Platform subclasses override them to reach a real store.
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX IAP: Initialised - No Plugin");
	}
	
	
	//	L_SetUpCallbacks
	//	Assigns the in-app purchasing callbacks to the CALVAVEX Core stub versions
	protected virtual void L_SetUpCallbacks()
	{
		
	}
	
	
	//	L_PurchaseProduct
	//	Used to prompt the user to make a purchase
	protected virtual void L_PurchaseProduct(string productSKU)
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX IAP: Purchase Product - No Plugin");
	}
	
	
	//	L_ConsumeProduct
	//	Called to consume an a particular product
	protected virtual void L_ConsumeProduct(string productSKU)
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX IAP: Consume Product - No Plugin");
	}
	
	
	//	L_RestorePurchases
	//	Prompts the store to check for product restoration options
	protected virtual void L_RestorePurchases()
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX IAP: Restore purchases - No Plugin");
	}
	//============================================================================
}
