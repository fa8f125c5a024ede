/*
 * Wraps the GoogleIAB billing plugin so the rest of the game can buy products, read their store
 * prices and react to completed purchases. Start builds one product entry per configured in-app
 * product, subscribes to the plugin's events and then calls init. When billing is reported as
 * supported, the inventory query fills in titles and prices and replays purchases the store
 * already holds. The purchase, consume and inventory events all meet in registerPurchase:
 * consumables are consumed first and count as bought only once consumption succeeds, while other
 * products count as bought at once. lastTriedPurchaseProduct links a purchase request to the
 * failure event that may follow it.
 */
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using Prime31;

[Prefab("")]
public class GameEngineInAppPurchase : GameEngineSingleton<GameEngineInAppPurchase> {
	/// <summary>
	/// Starts true in Start and is cleared only by billingNotSupportedEvent, which makes
	/// PurchaseProduct refuse every later request.
	/// </summary>
	[HideInInspector] public bool billingSupported;
	/// <summary>
	/// Has one entry per configured product, in config order; title and price stay null until an
	/// inventory query returns that product.
	/// </summary>
	[HideInInspector] public List<GameEngineInAppPurchaseProduct> availableProducts;
	public List<string> availableProductsIdentifiers;

	public static event System.Action<string> productPurchasedEvent;
	public static event System.Action<string> productFailedEvent;

	/// <summary>
	/// Becomes true once a query returns at least one product; until then OnApplicationPause
	/// repeats the query each time the app resumes.
	/// </summary>
	private bool productsListReceivedSuccessfully;

	// Use this for initialization
	void Start () {
		availableProducts = new List<GameEngineInAppPurchaseProduct>();
		availableProductsIdentifiers = new List<string>();

		int i = 0;
		// Store metadata is left null here and filled in later by queryInventorySucceededEvent.
		foreach (var inAppProduct in GameEngine.buildConfiguration.inAppProducts) {
			GameEngineInAppPurchaseProduct product = new GameEngineInAppPurchaseProduct();
			product.productIdentifier = inAppProduct.identifier;
			product.title = null;
			product.price = null;
			product.formattedPrice = null;
			product.currencySymbol = null;
			product.isConsumable = inAppProduct.isConsumable;
			i++;
			availableProducts.Add(product);
			availableProductsIdentifiers.Add(inAppProduct.identifier);
		}

		billingSupported = true;

		//reg events
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;

		GoogleIAB.init(GameEngine.buildConfiguration.android_googleLicenseKey);
	}

	public void RestorePurchases() {
		// Cleared so that a failure reported during the restore query is not blamed on an earlier
		// purchase attempt.
		lastTriedPurchaseProduct = null;
		if (availableProductsIdentifiers != null)
			GoogleIAB.queryInventory(availableProductsIdentifiers.ToArray());
	}

	/// <summary>
	/// Set by PurchaseProduct and read by purchaseFailedEvent, since the failure event carries no
	/// product id; after RestorePurchases it is null, so a later failure reports null.
	/// </summary>
	private string lastTriedPurchaseProduct;

	public bool PurchaseProduct(int index) {
		// Rejects a null product list, an index past the end of the list or an empty identifier,
		// and logs a warning instead of starting a purchase.
		if (GameEngine.buildConfiguration.inAppProducts == null || GameEngine.buildConfiguration.inAppProducts.Length <= index || string.IsNullOrEmpty(GameEngine.buildConfiguration.inAppProducts[index].identifier)) {
			Debug.LogWarning("GameEngineInAppPurchase: Can't purchase index " + index + ", not set");
			return false;
		}
		return PurchaseProduct(GameEngine.buildConfiguration.inAppProducts[index].identifier);
	}

	/// <summary>
	/// Returns true once the purchase has been sent to the store, not when it completes; the result
	/// arrives later through purchaseSucceededEvent or purchaseFailedEvent.
	/// </summary>
	public bool PurchaseProduct(string productId) {
		var product = GetProductByIdentifier(productId);
		if (product == null)
			return false;
		if (!billingSupported)
			return false;

		GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("InApp Purchase Request", new Dictionary<string, object>() { { "Product", product.productIdentifier } });
		lastTriedPurchaseProduct = product.productIdentifier;

		// The patch setting "PurchaseDialog/Signature" defaults to true, so signatures are
		// verified automatically unless that setting is explicitly false.
		if (!GameEngineSingleton<GameEnginePatch>.Instance.plist.getBool("PurchaseDialog/Signature", true))
			GoogleIAB.setAutoVerifySignatures(false);
		else
			GoogleIAB.setAutoVerifySignatures(true);
		
		GoogleIAB.purchaseProduct(product.productIdentifier);

		return true;
	}

	public void ConsumeProduct(string productId) {
		var product = GetProductByIdentifier(productId);
		if (product == null)
			return;
		GoogleIAB.consumeProduct(product.productIdentifier);
	}

	/// <summary>
	/// The storage key is "PurchaseCount_" plus the id, with "_" and the appendix added when an
	/// appendix is given; for example id "coins" with appendix "x" reads "PurchaseCount_coins_x",
	/// and an unset key reads as 0.
	/// </summary>
	public int GetProductPurchaseCount(string productId, string appendix) {
		if (appendix != null)
			return GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("PurchaseCount_" + productId + "_" + appendix, 0);
		return GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("PurchaseCount_" + productId, 0);
	}

	public void IncProductPurchaseCount(string productId, string appendix) {
		if (appendix != null)
			GameEngineSingleton<GameEngineStorage>.Instance.plist.addInt("PurchaseCount_" + productId + "_" + appendix, 1);
		else
			GameEngineSingleton<GameEngineStorage>.Instance.plist.addInt("PurchaseCount_" + productId, 1);
		// Saves storage right away so the new count persists across restarts.
		GameEngineSingleton<GameEngineStorage>.Instance.Save();
	}

	/// <summary>
	/// Runs when a purchase is final: a non-consumable right after purchase or restore, or a
	/// consumable after consumption succeeds. It can set the permanent ad-off flag, adds one to the
	/// unsuffixed purchase count and then raises productPurchasedEvent.
	/// </summary>
	private void productPurchased(string productId) {
		foreach (var inAppProduct in GameEngine.buildConfiguration.inAppProducts)
			if (inAppProduct.identifier == productId)
				if (inAppProduct.disablesAds)
					GameEngineSingleton<GameEngineAds>.Instance.adsDisabledPermanently = true;

		IncProductPurchaseCount(productId, null);

		if (productPurchasedEvent != null)
			productPurchasedEvent(productId);
	}
	private void productFailed(string productId) {
		if (productFailedEvent != null)
			productFailedEvent(productId);
	}

	public GameEngineInAppPurchaseProduct GetProductByIdentifier(string productId) {
		foreach (var product in availableProducts)
			if (product.productIdentifier == productId)
				return product;
		return null;
	}

	public bool isProductAvailable(string productId) {
		foreach (var product in availableProducts)
			if (product.productIdentifier == productId)
				return true;
		return false;
	}

	private void billingSupportedEvent() {
		Debug.Log("GameEngineInAppPurchase: Billing supported");
		if (availableProductsIdentifiers != null)
			GoogleIAB.queryInventory(availableProductsIdentifiers.ToArray());
	}

	private void billingNotSupportedEvent(string error) {
		billingSupported = false;
		Debug.Log("billingNotSupportedEvent: " + error);
	}

	private void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) {
		Debug.Log(string.Format("queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count));
		Utils.logObject(purchases);
		Utils.logObject(skus);

		if (skus.Count > 0)
			productsListReceivedSuccessfully = true;

		// Store products whose ids are not configured are skipped; priceDecimal converts micros,
		// so 990000 micros gives 0.99.
		foreach (var sku in skus) {
			var product = GetProductByIdentifier(sku.productId);
			if (product == null)
				continue;
			product.productIdentifier = sku.productId;
			product.title = sku.title;
			product.price = sku.price;
			product.formattedPrice = sku.price;
			product.currencySymbol = sku.priceCurrencyCode;
			product.currencyCode = sku.priceCurrencyCode;
			product.priceDecimal = (decimal)sku.priceAmountMicros / 1000000m;
			Debug.Log("GameEngineInAppPurchase: got " + product.productIdentifier + " " + product.title + " " + product.formattedPrice);
		}
		// Purchases the store already holds go through registerPurchase as well, so a consumable
		// left unconsumed is consumed now and a non-consumable counts as purchased again.
		foreach (var purchase in purchases) {
			var product = GetProductByIdentifier(purchase.productId);
			if (product == null)
				continue;
			registerPurchase(purchase.productId);
		}
	}

	private void queryInventoryFailedEvent(string error) {
		Debug.Log("queryInventoryFailedEvent: " + error);
	}

	private void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature) {
		Debug.Log("purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature);
	}
	/// <summary>
	/// Returns without action for an id that is not configured.
	/// </summary>
	private void registerPurchase(string productId) {
		var product = GetProductByIdentifier(productId);
		if (product == null)
			return;
		if (product.isConsumable)
			ConsumeProduct(product.productIdentifier);
		else
			productPurchased(productId);
	}
	/// <summary>
	/// Analytics receives the price and currency cached from the last inventory query, with 0 and
	/// "EUR" as the values used when no query has filled them in.
	/// </summary>
	private void purchaseSucceededEvent(GooglePurchase purchase) {
		var product = GetProductByIdentifier(purchase.productId);
		if (product != null) {
			decimal price = decimal.Parse("0.0");
			string currencycode = "EUR";
			price = product.priceDecimal;
			if (product.currencyCode != null)
				currencycode = product.currencyCode;
			GameEngineSingleton<GameEngineAnalytics>.Instance.TrackTransaction(purchase.productId, price, currencycode, purchase.originalJson, purchase.signature);
			GameEngineSingleton<GameEngineAnalytics>.Instance.PurchaseSuccess(purchase.productId);
		}
		registerPurchase(purchase.productId);
	}
	private void purchaseFailedEvent(string error, int response) {
		Debug.Log("purchaseFailedEvent: " + error + ", response: " + response);
		GameEngineSingleton<GameEngineAnalytics>.Instance.PurchaseFailed(lastTriedPurchaseProduct, error, response);
		// For response code 7 the product the player last tried to buy is registered as purchased,
		// not reported as failed.
		if (response == 7 && lastTriedPurchaseProduct != null && lastTriedPurchaseProduct != null) {
			var product = GetProductByIdentifier(lastTriedPurchaseProduct);
			if (product == null)
				return;
			registerPurchase(product.productIdentifier);
			return;
		}
		productFailed(lastTriedPurchaseProduct);
	}
	private void consumePurchaseSucceededEvent(GooglePurchase purchase) {
		productPurchased(purchase.productId);
	}
	private void consumePurchaseFailedEvent(string error) {
		Debug.Log("consumePurchaseFailedEvent: " + error);
	}
	
	void OnApplicationPause(bool paused) {
		// Runs only on resume and only while no product list has arrived, so the query repeats
		// until it succeeds.
		if (!paused && !productsListReceivedSuccessfully && availableProductsIdentifiers != null && availableProductsIdentifiers != null)
			GoogleIAB.queryInventory(availableProductsIdentifiers.ToArray());
	}

	/// <summary>
	/// The remote setting "Pricing/InAppsDisabled" is checked first and can hide in-app purchases
	/// even when the build supports them and lists products.
	/// </summary>
	public bool ShouldShowInApps() {
		if (GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.getBool("Pricing/InAppsDisabled", false))
			return false; 
		if (!GameEngine.buildConfiguration.inAppSupported)
			return false;
		if (GameEngine.buildConfiguration.inAppProducts == null || GameEngine.buildConfiguration.inAppProducts.Length == 0)
			return false;
		return true;
	}
}
