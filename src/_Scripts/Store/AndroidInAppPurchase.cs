/*
 * Runs in-app purchases through the Android billing plugin. Connect subscribes to the plugin's
 * purchase, consume and setup events and starts the connection; once setup succeeds, the product
 * list is fetched and owned items are re-applied. Each purchase must pass a signature check
 * against LicenseKey before it is acted on. Non-consumables (premium, remove ads) are granted as
 * soon as the purchase is processed. Consumables (level key, coin packs) are only sent for
 * consumption at that point, and are granted later in OnProductConsumed when the plugin reports
 * the consume.
 */
using Assets._Scripts.Data;
using Assets._Scripts.Popup;
using Assets._Scripts.Util;
using Assets.Scripts.Utils.Store;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets._Scripts.Store
{
	public class AndroidInAppPurchase : InAppPurchase
	{
		/// <summary>
		/// Key passed to AndroidIAPSecurity.Verify with each purchase's JSON and signature; both
		/// the purchase path and the restore path verify before granting or consuming anything.
		/// </summary>
		private const string LicenseKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

		/// <summary>
		/// Used only by PurchaseTestProduct; OnProcessingPurchasedProduct has no case for it, so a
		/// completed test purchase is neither granted nor tracked.
		/// </summary>
		private const string TestPurchaseId = "android.test.purchased";
		/// <summary>
		/// The switch statements below compare each SKU against these exact strings, so changing an
		/// id changes which purchases are recognised.
		/// </summary>
		private const string PremiumId = "com.brirelia.parallyzed.premium";
		private const string RemoveAdsId = "com.brirelia.parallyzed.removeads";
		private const string UnlockLevelKeyId = "com.brirelia.parallyzed.key";
		private const string CoinsPack1Id = "com.brirelia.parallyzed.coinpack1";
		private const string CoinsPack2Id = "com.brirelia.parallyzed.coinpack2";
		private const string CoinsPack3Id = "com.brirelia.parallyzed.coinpack3";

		

		public AndroidInAppPurchase(EconomyController economyController, UserData userData, AnalyticsController analyticsController, PopupController popupController)
			: base(economyController, userData, analyticsController, popupController)
		{
		}

		/// <summary>
		/// Subscribes the handlers each time it runs, and the purchase and consume handlers are
		/// never removed, so a second call would make each of them run twice per event.
		/// </summary>
		public override void Connect()
		{
			AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
			AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;
			AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;
			AndroidInAppPurchaseManager.Client.Connect();
		}

		/// <summary>
		/// Called by the plugin for each purchase. Only a successful result whose signature
		/// verifies reaches OnProcessingPurchasedProduct, and the response is logged either way.
		/// </summary>
		private void OnProductPurchased(BillingResult result)
		{
			if (result.IsSuccess)
			{
				if (VerifiedAndroidPurchase(result.Purchase))
				{
					OnProcessingPurchasedProduct(result.Purchase);
				}
			}
			Debug.Log("Purchased Responce: " + result.Response + " " + result.Message);
		}

		/// <summary>
		/// Used on the restore path, where only the product id is known: it fetches the stored
		/// purchase record from the plugin inventory and verifies that record.
		/// </summary>
		private bool VerifiedAndroidPurchase(string id)
		{
			GooglePurchaseTemplate template = AndroidInAppPurchaseManager.Client.Inventory.GetPurchaseDetails(id);
			return VerifiedAndroidPurchase(template);
		}

		/// <summary>
		/// Returns AndroidIAPSecurity.Verify's verdict on the purchase's original JSON and
		/// signature under LicenseKey.
		/// </summary>
		private bool VerifiedAndroidPurchase(GooglePurchaseTemplate template)
		{
			var result = AndroidIAPSecurity.Verify(template.OriginalJson, template.Signature, LicenseKey);
			return result;
		}

		/// <summary>
		/// Grants or consumes a verified purchase and reports it to analytics with the product's
		/// currency code and price.
		/// </summary>
		private void OnProcessingPurchasedProduct(GooglePurchaseTemplate purchase)
		{
			GoogleProductTemplate product = AndroidInAppPurchaseManager.Client.Inventory.GetProductDetails(purchase.SKU);
			string productCurrencyCode = product.PriceCurrencyCode;
			// Price in hundredths of the currency unit, since one unit is 1,000,000 micros: 990000
			// micros / 10000 gives 99. The division drops any finer remainder.
			int amount = (int)(product.PriceAmountMicros / 10000);
			switch (purchase.SKU)
			{
				// Non-consumables are granted directly here, and their analytics event follows the
				// grant.
				case PremiumId:
					PurchasePremiumVersionSuccessed();
					TrackProdutcPurchaseSuccess(productCurrencyCode, amount, General, Premium, purchase.OriginalJson, purchase.Signature);
				break;
				case RemoveAdsId:
					PurchaseRemoveAdsSuccessed();
					TrackProdutcPurchaseSuccess(productCurrencyCode, amount, General, RemoveAds, purchase.OriginalJson, purchase.Signature);
				break;
				// Consumables are only sent for consumption here, and the analytics event is sent
				// now; the level unlock or coins are granted in OnProductConsumed once the plugin
				// reports the consume.
				case UnlockLevelKeyId:
					AndroidInAppPurchaseManager.Client.Consume(UnlockLevelKeyId);
					string itemId = "key_" + _userData.GetPackLastUnlockLevelId();
					TrackProdutcPurchaseSuccess(productCurrencyCode, amount, Key, itemId, purchase.OriginalJson, purchase.Signature);
				break;
				case CoinsPack1Id:
					AndroidInAppPurchaseManager.Client.Consume(CoinsPack1Id);
					TrackProdutcPurchaseSuccess(productCurrencyCode, amount, CoinsPack, CoinsPack1, purchase.OriginalJson, purchase.Signature);
				break;
				case CoinsPack2Id:
					AndroidInAppPurchaseManager.Client.Consume(CoinsPack2Id);
					TrackProdutcPurchaseSuccess(productCurrencyCode, amount, CoinsPack, CoinsPack2, purchase.OriginalJson, purchase.Signature);
				break;
				case CoinsPack3Id:
					AndroidInAppPurchaseManager.Client.Consume(CoinsPack3Id);
					TrackProdutcPurchaseSuccess(productCurrencyCode, amount, CoinsPack, CoinsPack3, purchase.OriginalJson, purchase.Signature);
				break;
			}
		}

		/// <summary>
		/// The only place on Android where consumables are granted. It covers both fresh purchases
		/// and owned items consumed during restore, and SKUs not listed are ignored.
		/// </summary>
		private void OnProductConsumed(BillingResult billingResult)
		{
			switch (billingResult.Purchase.SKU)
			{
				case UnlockLevelKeyId:
					ConsumeUnlockLevelKey(); 
					break;
				case CoinsPack1Id:
					ConsumeCoinsPack1();
					break;
				case CoinsPack2Id:
					ConsumeCoinsPack2();
					break;
				case CoinsPack3Id:
					ConsumeCoinsPack3();
					break;
			}
		}

		/// <summary>
		/// Sends one purchase event that includes the name of the scene active when the callback
		/// runs, plus the purchase JSON as receipt and its signature.
		/// </summary>
		private void TrackProdutcPurchaseSuccess(string currency, int amount, string itemType, string itemId, string receipt, string signature)
		{
			_analyticsController.PurchaseSuccessEvent(currency, amount,
			
				itemType, 
				itemId, 
				SceneManager.GetActiveScene().name, 
				
				receipt, signature);
		}

		/// <summary>
		/// Unsubscribes itself first so setup is handled once. On success, it subscribes
		/// OnRetrieveProductsFinised before requesting product details, so the result of that
		/// request reaches it.
		/// </summary>
		private void OnBillingConnected(BillingResult result)
		{
			AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;
			if (result.IsSuccess)
			{
				Debug.Log("Connected");
				//get the list of the purchased products
				AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinised;
				AndroidInAppPurchaseManager.Client.RetrieveProducDetails();
			}
			else
			{
				Debug.Log("Connection failed");
			}
		}

		/// <summary>
		/// Runs after each product fetch, whether triggered by connecting or by RestorePurchases,
		/// and unsubscribes itself, so each fetch needs its own subscription. Owned, verified
		/// non-consumables set the user flags; owned, verified consumables are consumed, which
		/// makes OnProductConsumed grant them.
		/// </summary>
		private void OnRetrieveProductsFinised(BillingResult billingResult)
		{
			AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinised;
			if (billingResult.IsSuccess)
			{
				if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(PremiumId) && VerifiedAndroidPurchase(PremiumId))
				{
					// Restore sets only the premium flag here, whereas
					// PurchasePremiumVersionSuccessed also sets NoAdsBought.
					_userData.IsPremiumVersion = true;
				}

				if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(RemoveAdsId) && VerifiedAndroidPurchase(RemoveAdsId))
				{
					_userData.NoAdsBought = true;
				}

				if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(UnlockLevelKeyId) && VerifiedAndroidPurchase(UnlockLevelKeyId))
				{
					AndroidInAppPurchaseManager.Client.Consume(UnlockLevelKeyId);
				}

				if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(CoinsPack1Id) && VerifiedAndroidPurchase(CoinsPack1Id))
				{
					AndroidInAppPurchaseManager.Client.Consume(CoinsPack1Id);
				}

				if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(CoinsPack2Id) && VerifiedAndroidPurchase(CoinsPack2Id))
				{
					AndroidInAppPurchaseManager.Client.Consume(CoinsPack2Id);
				}

				if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(CoinsPack3Id) && VerifiedAndroidPurchase(CoinsPack3Id))
				{
					AndroidInAppPurchaseManager.Client.Consume(CoinsPack3Id);
				}
			}
			// Logged whether or not the fetch succeeded, together with the number of products in
			// the inventory.
			Debug.Log("Connection Response: " + billingResult.Response + " " + billingResult.Message + " " + AndroidInAppPurchaseManager.Client.Inventory.Products.Count);
		}

		private void ShowNativeSomethingWentWrongPopup()
		{
			AndroidMessage.Create("Ooops ...", "Somthing Went Wrong.", "OK");
		}

		/// <summary>
		/// Both price helpers read the product details held in the plugin inventory, which the
		/// product fetch after connecting fills.
		/// </summary>
		private string GetProductCurrencyCode(string productId)
		{
			GoogleProductTemplate product = AndroidInAppPurchaseManager.Client.Inventory.GetProductDetails(productId);
			return product.PriceCurrencyCode;
		}

		private float GetProductPrice(string productId)
		{
			GoogleProductTemplate product = AndroidInAppPurchaseManager.Client.Inventory.GetProductDetails(productId);
			return product.Price;
		}

		/// <summary>
		/// When the client is not connected, it shows the error popup and then still requests the
		/// purchase; the outcome arrives through OnProductPurchased.
		/// </summary>
		private void Purchase(string productId)
		{
			if (!AndroidInAppPurchaseManager.Client.IsConnected)
			{
				ShowNativeSomethingWentWrongPopup();
			}
			AndroidInAppPurchaseManager.Client.Purchase(productId);
		}

		#region InAppPurchase impl

		public override void PurchaseTestProduct()
		{
			Purchase(TestPurchaseId); 
		}

		/// <summary>
		/// Restoring re-runs the product fetch. Subscribing first lets OnRetrieveProductsFinised
		/// handle this fetch's result and then detach again.
		/// </summary>
		public override void RestorePurchases()
		{
			AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinised;
			AndroidInAppPurchaseManager.Client.RetrieveProducDetails();
		}

		public override void PurchasePremiumVersionProduct()
		{
			Purchase(PremiumId);
		}

		public override void PurchaseRemoveAdsProduct()
		{
			Purchase(RemoveAdsId);
		}

		public override void PurchaseUnlockLevelKeyProduct()
		{
			Purchase(UnlockLevelKeyId);
		}

		public override void PurchaseCoinsPack1()
		{
			Purchase(CoinsPack1Id);
		}

		public override void PurchaseCoinsPack2()
		{
			Purchase(CoinsPack2Id);
		}

		public override void PurchaseCoinsPack3()
		{
			Purchase(CoinsPack3Id);
		}

		/// <summary>
		/// These getters return the store's live currency and price, replacing the base class's
		/// fixed USD values.
		/// </summary>
		public override string GetUnlockKeyCurrency()
		{
			return GetProductCurrencyCode(UnlockLevelKeyId);
		}

		public override float GetUnlockKeyPrice()
		{
			return GetProductPrice(UnlockLevelKeyId);
		}

		public override string GetCoinsPack1Currency()
		{
			return GetProductCurrencyCode(CoinsPack1Id);
		}

		public override float GetCoinsPack1Price()
		{
			return GetProductPrice(CoinsPack1Id);
		}

		public override string GetCoinsPack2Currency()
		{
			return GetProductCurrencyCode(CoinsPack2Id);
		}

		public override float GetCoinsPack2Price()
		{
			return GetProductPrice(CoinsPack2Id);
		}

		public override string GetCoinsPack3Currency()
		{
			return GetProductCurrencyCode(CoinsPack3Id);
		}

		public override float GetCoinsPack3Price()
		{
			return GetProductPrice(CoinsPack3Id);
		}
	#endregion

	}
}
