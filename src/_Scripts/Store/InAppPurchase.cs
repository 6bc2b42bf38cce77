/*
 * Base store class that holds the shared controllers and turns a confirmed purchase into game
 * state. Its virtual purchase methods grant the item at once, with no store involved, and its
 * price getters return fixed USD amounts. The Android and iOS subclasses override these to go
 * through their stores, and they call the protected grant methods once the store confirms a
 * purchase.
 */
using Assets._Scripts.Data;
using Assets._Scripts.Popup;
using Assets._Scripts.Util;
using UnityEngine;

namespace Assets._Scripts.Store
{
	public class InAppPurchase
	{
		/// <summary>
		/// Strings reported to analytics by the subclasses: General, Key and CoinsPack are used as
		/// item types, and the rest as item ids.
		/// </summary>
		protected const string General = "general";
		protected const string Premium = "premium";
		protected const string RemoveAds = "removeads";
		protected const string Key = "key";
		protected const string CoinsPack = "coinsPack";
		protected const string CoinsPack1 = "coinsPack1";
		protected const string CoinsPack2 = "coinsPack2";
		protected const string CoinsPack3 = "coinsPack3";

		protected EconomyController _economyController;
		protected UserData _userData;
		protected AnalyticsController _analyticsController;
		protected PopupController _popupController;

		public InAppPurchase(EconomyController economyController, UserData userData, AnalyticsController analyticsController, PopupController popupController)
		{
			_economyController = economyController;
			_userData = userData;
			_analyticsController = analyticsController;
			_popupController = popupController;
		} 

		/// <summary>
		/// There is no store to connect to here, so nothing happens; IsConnected likewise returns
		/// false, and neither store subclass overrides it.
		/// </summary>
		public virtual void Connect()
		{
			
		} 

		public virtual bool IsConnected()
		{
			return false;
		}

		public virtual void PurchaseTestProduct()
		{
 
		}

		public virtual void RestorePurchases()
		{
 
		}

		/// <summary>
		/// A subclass that does not override a purchase method falls back to this immediate grant;
		/// IosInAppPurchase does not override premium, for example.
		/// </summary>
		public virtual void PurchasePremiumVersionProduct()
		{
			PurchasePremiumVersionSuccessed();
		}

		public virtual void PurchaseRemoveAdsProduct()
		{
			PurchaseRemoveAdsSuccessed();
		}

		public virtual void PurchaseUnlockLevelKeyProduct()
		{
			ConsumeUnlockLevelKey();
		}

		public virtual void PurchaseCoinsPack1()
		{
			ConsumeCoinsPack1();
		}

		public virtual void PurchaseCoinsPack2()
		{
			ConsumeCoinsPack2();
		}

		public virtual void PurchaseCoinsPack3()
		{
			ConsumeCoinsPack3();
		}

		/// <summary>
		/// Fixed fallback prices, used by any subclass that does not override them, such as
		/// IosInAppPurchase.
		/// </summary>
		public virtual string GetUnlockKeyCurrency()
		{
			return "USD";
		}

		public virtual float GetUnlockKeyPrice()
		{
			return 0.99f;
		}

		public virtual string GetCoinsPack1Currency()
		{
			return "USD";
		}

		public virtual float GetCoinsPack1Price()
		{
			return 0.99f;
		}

		public virtual string GetCoinsPack2Currency()
		{
			return "USD";
		}

		public virtual float GetCoinsPack2Price()
		{
			return 2.99f;
		}

		public virtual string GetCoinsPack3Currency()
		{
			return "USD";
		}

		public virtual float GetCoinsPack3Price()
		{
			return 4.99f;
		}

		/// <summary>
		/// Premium implies no ads, so both flags are set. The intro screen's buttons are refreshed
		/// only if an IntroController is currently loaded.
		/// </summary>
		protected void PurchasePremiumVersionSuccessed()
		{
			_userData.NoAdsBought = true;
			_userData.IsPremiumVersion = true;
			IntroController introController = Object.FindObjectOfType<IntroController>();
			if (null != introController)
			{
				introController.CheckButtonPremiumState();
				introController.CheckButtonRemoveAdsState();
			}
		}

		/// <summary>
		/// Hides the secondary popup, then refreshes the remove-ads button if the intro screen is
		/// present.
		/// </summary>
		protected void PurchaseRemoveAdsSuccessed()
		{
			_userData.NoAdsBought = true;
			_popupController.HideSecondaryPopup(null);
			IntroController introController = Object.FindObjectOfType<IntroController>();
			if (null != introController)
			{
				introController.CheckButtonRemoveAdsState();
			}
		}

		/// <summary>
		/// Every consumable grant also sets NoAdsBought, so buying a key or a coin pack removes ads
		/// as well. The grant's bool result is returned, but the store classes ignore it.
		/// </summary>
		protected bool ConsumeUnlockLevelKey()
		{
			_userData.NoAdsBought = true;
			return _userData.UnlockNextLevel();
		}


		protected bool ConsumeCoinsPack1()
		{
			_userData.NoAdsBought = true;
			return _economyController.PurchasePack1Coins();
		}

		protected bool ConsumeCoinsPack2()
		{
			_userData.NoAdsBought = true;
			return _economyController.PurchasePack2Coins();
		}

		protected bool ConsumeCoinsPack3()
		{
			_userData.NoAdsBought = true;
			return _economyController.PurchasePack3Coins();
		}
	}
}
