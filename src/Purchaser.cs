/*
 * Sells three non-consumable products through Unity IAP and reports results to GameplayManager's
 * IAP panel. The store controller and extension provider are static, so one successful
 * initialization serves every Purchaser instance. Until OnInitialized stores them, buying and
 * restoring only log a failure, purchase checks return false and price lookups return an empty
 * string. ProcessPurchase records a purchase of any of the three under the "PurchasedIAP"
 * preference.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class Purchaser : MonoBehaviour, IStoreListener {
	public static IStoreController m_StoreController; // The Unity Purchasing system.
	public static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

	public const string ExtremeLoveProductId = "extreme_love";
	public const string GreatLoveProductId = "great_love";
	public const string GenerousLoveProductId = "generous_love";

	/// <summary>
	/// Start only initializes when no controller has been stored yet, so later instances reuse the
	/// first connection.
	/// </summary>
	void Start() {
		// If we haven't set up the Unity Purchasing reference
		if (m_StoreController == null) {
			// Begin to configure our connection to Purchasing
			InitializePurchasing ();
		}
	}

	public void InitializePurchasing() {
		// If we have already connected to Purchasing ...
		if (IsInitialized()) {
			// ... we are done here.
			return;
		}

		// Create a builder, first passing in a suite of Unity provided stores.
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

		// Add a product to sell / restore by way of its identifier, associating the general identifier
		// with its store-specific identifiers.
		builder.AddProduct(ExtremeLoveProductId, ProductType.NonConsumable);
		// Each id is used unchanged as the product id on every store.
		builder.AddProduct(GreatLoveProductId, ProductType.NonConsumable);
		builder.AddProduct(GenerousLoveProductId, ProductType.NonConsumable);

		// Initialization is asynchronous, and the result comes back through OnInitialized or
		// OnInitializeFailed on this object.
		UnityPurchasing.Initialize (this, builder);
	}

	public bool IsInitialized() {
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}

	public void BuyExtremeLove() {
		BuyProductID (ExtremeLoveProductId);
	}

	public void BuyGreatLove() {
		BuyProductID (GreatLoveProductId);
	}

	public void BuyGenerousLove() {
		BuyProductID (GenerousLoveProductId);
	}

	void BuyProductID(string productId) {
		if (IsInitialized ()) {
			Product product = m_StoreController.products.WithID (productId);
			// Unknown ids and products the store marks unavailable are only logged, and the panel
			// gets no failure callback here.
			if (product != null && product.availableToPurchase) {
				Debug.Log (string.Format ("Purchasing product asychronously: '{0}'", product.definition.id));
				m_StoreController.InitiatePurchase (product);
			} else {
				Debug.Log ("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
			}
		} else {
			Debug.Log ("BuyProductID FAIL. Not initialized.");
		}
	}

	public void RestorePurchases() {
		if (!IsInitialized ()) {
			Debug.Log ("RestorePurchases FAIL. Not initialized.");
			return;
		}

		// Restoring is only attempted on iOS and macOS players. Restored purchases arrive through
		// ProcessPurchase, and this callback only reports whether the restore request itself
		// succeeded.
		if (Application.platform == RuntimePlatform.IPhonePlayer || 
			Application.platform == RuntimePlatform.OSXPlayer) {
			Debug.Log ("RestorePurchases started ...");

			var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions> ();
			apple.RestoreTransactions ((result) => {
				Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
			});
		} else {
			Debug.Log ("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
		Debug.Log ("OnInitialized: PASS");

		m_StoreController = controller;
		m_StoreExtensionProvider = extensions;
	}

	public void OnInitializeFailed(InitializationFailureReason error) {
		Debug.Log ("OnInitializeFailed InitializationFailureReason:" + error);
		// Each failure logs the reason and starts a new initialization straight away.
		InitializePurchasing ();
	}

	/// <summary>
	/// All three product ids set the same "PurchasedIAP" flag and save it before notifying the
	/// panel, and an unrecognized id is reported as a failed purchase. Complete is returned in
	/// every case, so the store treats the transaction as finished.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
		if (String.Equals (args.purchasedProduct.definition.id, ExtremeLoveProductId, StringComparison.Ordinal)) {
			PlayerPrefs.SetInt("PurchasedIAP", 1);
			PlayerPrefs.Save ();

			GameplayManager.Instance.IAPPanel.FinishPurchaseExtremeLove ();
		} else if (String.Equals (args.purchasedProduct.definition.id, GreatLoveProductId, StringComparison.Ordinal)) {
			PlayerPrefs.SetInt("PurchasedIAP", 1);
			PlayerPrefs.Save ();

			GameplayManager.Instance.IAPPanel.FinishPurchaseGreatLove ();
		} else if (String.Equals (args.purchasedProduct.definition.id, GenerousLoveProductId, StringComparison.Ordinal)) {
			PlayerPrefs.SetInt("PurchasedIAP", 1);
			PlayerPrefs.Save ();

			GameplayManager.Instance.IAPPanel.FinishPurchaseGenerousLove ();
		} else {
			GameplayManager.Instance.IAPPanel.PurchaseFailed ();
		}

		return PurchaseProcessingResult.Complete;
	}

	public bool PurchasedExtremeLove() {
		return ProductPurchased (ExtremeLoveProductId);
	}

	public bool PurchasedGreatLove() {
		return ProductPurchased (GreatLoveProductId);
	}

	public bool PurchasedGenerousLove() {
		return ProductPurchased (GenerousLoveProductId);
	}

	/// <summary>
	/// Ownership is judged by whether the store product carries a receipt. Before initialization
	/// this is false even for items bought earlier.
	/// </summary>
	public bool ProductPurchased(string productId) {
		if (!IsInitialized ()) {
			return false;
		}

		Product product = m_StoreController.products.WithID (productId);

		if (product != null && product.hasReceipt) {
			return true;
		}

		return false;
	}

	public string ExtremeLovePrice() {
		return GetProductPrice (ExtremeLoveProductId);
	}

	public string GreatLovePrice() {
		return GetProductPrice (GreatLoveProductId);
	}

	public string GenerousLovePrice() {
		return GetProductPrice (GenerousLoveProductId);
	}

	/// <summary>
	/// Returns the store's localized price text. Before initialization, or when the product or its
	/// metadata is missing, it returns an empty string.
	/// </summary>
	public string GetProductPrice(string productId) {
		if (!IsInitialized ()) {
			return string.Empty;
		}
			
		Product product = m_StoreController.products.WithID (productId);
		if (product != null && product.metadata != null) {
			return product.metadata.localizedPriceString;
		}

		return string.Empty;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
		// The log shows the store-specific id, and the IAP panel is told of the failure whatever
		// the reason.
		Debug.Log (string.Format ("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
		GameplayManager.Instance.IAPPanel.PurchaseFailed ();
	}
}
