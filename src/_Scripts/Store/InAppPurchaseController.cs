using Assets._Scripts.Data;
using Assets._Scripts.Popup;
using Assets._Scripts.Util;
using UnityEngine;

namespace Assets._Scripts.Store
{ 
	public class InAppPurchaseController : MonoBehaviour
	{ 
		private EconomyController _economyController;
		private UserData _userData;
		private InAppPurchase _inAppPurchase;
		private AnalyticsController _analyticsController;
		private PopupController _popupController;
		 

		private void Awake()
		{
			_economyController = FindObjectOfType<EconomyController>();
			_userData = FindObjectOfType<UserData>();
			_analyticsController = FindObjectOfType<AnalyticsController>();
			_popupController = FindObjectOfType<PopupController>();

#if UNITY_IOS
			_inAppPurchase = new IosInAppPurchase(_economyController, _userData, _analyticsController, _popupController);
#else
			_inAppPurchase = new AndroidInAppPurchase(_economyController, _userData, _analyticsController, _popupController);
#endif
		}

		private void Start()
		{
#if UNITY_EDITOR
#else
			_inAppPurchase.Connect();
#endif
		} 

		public bool IsConnected()
		{
			return UM_InAppPurchaseManager.Client.IsConnected;
		}

		public void PurchaseTestProduct()
		{
			_inAppPurchase.PurchaseTestProduct();
		}

		public void RestorePurchases()
		{
			_inAppPurchase.RestorePurchases();
		}

		public void PurchasePremiumVersionProduct()
		{
			_inAppPurchase.PurchasePremiumVersionProduct();
		}

		public void PurchaseRemoveAdsProduct()
		{
			_inAppPurchase.PurchaseRemoveAdsProduct();
		}

		public void PurchaseUnlockLevelKeyProduct()
		{
			_inAppPurchase.PurchaseUnlockLevelKeyProduct();
		}

		public void PurchaseCoinsPack1()
		{
			_inAppPurchase.PurchaseCoinsPack1();
		}

		public void PurchaseCoinsPack2()
		{
			_inAppPurchase.PurchaseCoinsPack2();
		}

		public void PurchaseCoinsPack3()
		{
			_inAppPurchase.PurchaseCoinsPack3();
		}

		public string GetUnlockKeyCurrency()
		{
			return _inAppPurchase.GetUnlockKeyCurrency();
		}

		public float GetUnlockKeyPrice()
		{
			return _inAppPurchase.GetUnlockKeyPrice();
		}

		public string GetCoinsPack1Currency()
		{
			return _inAppPurchase.GetCoinsPack1Currency();
		}

		public float GetCoinsPack1Price()
		{
			return _inAppPurchase.GetCoinsPack1Price();
		}

		public string GetCoinsPack2Currency()
		{
			return _inAppPurchase.GetCoinsPack2Currency();
		}

		public float GetCoinsPack2Price()
		{
			return _inAppPurchase.GetCoinsPack2Price();
		}

		public string GetCoinsPack3Currency()
		{
			return _inAppPurchase.GetCoinsPack3Currency();
		}

		public float GetCoinsPack3Price()
		{
			return _inAppPurchase.GetCoinsPack3Price();
		}
	}
}
