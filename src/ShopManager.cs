using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using System.Linq;

/// <summary>
/// Singleton created on first access and kept across scene loads; it bridges Unity IAP callbacks to
/// the game.
/// </summary>
public class ShopManager : MonoBehaviour, IStoreListener
{
	static ShopManager sharedManager;
	public static ShopManager SharedManager
	{
		get
		{
			if (sharedManager == null)
			{
				GameObject shopManagerObject = new GameObject();
				sharedManager = shopManagerObject.AddComponent<ShopManager> ();
				shopManagerObject.name = "ShopManager";
				DontDestroyOnLoad(shopManagerObject);
			}
			return sharedManager;
		}
	}

	public bool isSetuped = false;
	public ShopManagerDidPurchase purchaseDelegate;
	Action<bool, bool> lastAction;

	/// <summary>
	/// The store references are static, so a replacement instance reuses them in Start instead of
	/// initializing again.
	/// </summary>
	public static IStoreController m_StoreController;
	static IExtensionProvider m_StoreExtensionProvider;

	public static readonly Dictionary<NonConsumablePurchase, string> nonConsumableIds = new Dictionary<NonConsumablePurchase, string> () {
		{ NonConsumablePurchase.noAds, "com.evtatix.darkaround.noads" }
	};

	void Start()
	{
		if (m_StoreController == null) {
			this.InitializePurchasing ();
		} else {
			isSetuped = true;
		}
	}


	public void InitializePurchasing() 
	{
		// If we have already connected to Purchasing ...
		if (IsInitialized())
		{
			// ... we are done here.
			return;
		}

		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		// Add a product to sell / restore by way of its identifier, associating the general identifier
		// with its store-specific identifiers.

		foreach (NonConsumablePurchase consumable in nonConsumableIds.Keys) {
			builder.AddProduct (nonConsumableIds [consumable], ProductType.NonConsumable);
		}

		// This is asynchronous. The result arrives through OnInitialized or OnInitializeFailed.
		UnityPurchasing.Initialize (this, builder);
	}


	bool IsInitialized()
	{
		// Only say we are initialized if both the Purchasing references are set.
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}


	public void BuyNonConsumable(NonConsumablePurchase type, Action<bool, bool>  action = null) {
		// Only one pending callback is kept. A second purchase started before the first resolves
		// replaces it.
		lastAction = action;
		BuyProductID (nonConsumableIds [type]);
	}

	void BuyProductID(string productId)
	{
		// If Purchasing has been initialized ...
		if (IsInitialized())
		{
			// ... look up the Product reference with the general product identifier and the Purchasing 
			// system's products collection.
			Product product = m_StoreController.products.WithID(productId);

			// If the look up found a product for this device's store and that product is ready to be sold ... 
			if (product != null && product.availableToPurchase)
			{
				Debug.Log (string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
				// ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
				// asynchronously.
				m_StoreController.InitiatePurchase(product);
			}
			// Otherwise ...
			else
			{
				// ... report the product look-up failure situation  
				Debug.Log ("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
			}
		}
		// Otherwise ...
		else
		{
			// ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
			// retrying initiailization.
			Debug.Log("BuyProductID FAIL. Not initialized.");
		}
	}


	public void RestorePurchases()
	{
		// If Purchasing has not yet been set up ...
		if (!IsInitialized())
		{
			// ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
			Debug.Log("RestorePurchases FAIL. Not initialized.");
			return;
		}

		// If we are running on an Apple device ... 
		if (Application.platform == RuntimePlatform.IPhonePlayer || 
			Application.platform == RuntimePlatform.OSXPlayer)
		{
			// ... begin restoring purchases
			Debug.Log("RestorePurchases started ...");
			// Restored transactions are delivered through ProcessPurchase, the same path as new
			// purchases.
			var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

			apple.RestoreTransactions((result) => {
				Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
				// The first phase of restoration. If no more responses are received on ProcessPurchase then 
				// no purchases are available to be restored.
			});
		}
		// Otherwise ...
		else
		{
			// We are not running on an Apple device. No work is necessary to restore purchases.
			Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
	}

	void completeNonConsumable(NonConsumablePurchase type) {
		// Called for new purchases and for restores alike, so the grant must be safe to repeat.
		AnalyticsManager.SharedManager.didBuyPurchase (nonConsumableIds [type]);

		if (type == NonConsumablePurchase.noAds) {
			User.noAds = true;
		}

		if (purchaseDelegate != null) {
			purchaseDelegate ();
		}
	}


	//  
	// --- IStoreListener
	//

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions) 
	{
		Debug.Log("OnInitialized: PASS");
		// Purchasing has succeeded initializing. Collect our Purchasing references.
		m_StoreController = controller;
		m_StoreExtensionProvider = extensions;
		// isSetuped is set only after both store references are assigned, which keeps it
		// consistent with IsInitialized.
		isSetuped = true;
	}


	public void OnInitializeFailed(InitializationFailureReason error) 
	{
		Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
	}


	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) 
	{
		
		// With no match, FirstOrDefault returns a default pair whose Value is null, so this tests
		// whether the id is known.
		if (nonConsumableIds.FirstOrDefault (x => String.Equals (args.purchasedProduct.definition.id, x.Value, StringComparison.Ordinal)).Value != null) {
			NonConsumablePurchase activeType = nonConsumableIds.First (x => x.Value == args.purchasedProduct.definition.id).Key;
			completeNonConsumable (activeType);
		}
		else {
			Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
		}

		// The same (false, false) arguments are passed here and in OnPurchaseFailed, so callers
		// learn only that the purchase finished.
		if (lastAction != null) {
			lastAction (false, false);
		}
		lastAction = null;
		// Complete tells Unity IAP the transaction is finished and will not be delivered again, so
		// the grant must happen before returning.
		return PurchaseProcessingResult.Complete;
	}


	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) 
	{
		if (lastAction != null) {
			lastAction (false, false);
		}
		lastAction = null;
		Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
	}
}
