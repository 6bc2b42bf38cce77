/*
 * Coin shop popup. Start shows the current balance and labels the three pack buttons with currency
 * and price from GeneralController's InAppPurchase. Pack presses raise their Action straight away
 * without hiding the popup. Close hides the popup through PopupController and raises its Action in
 * the hide callback. UpdateCoins animates the label to the current balance.
 */
using System;
using Assets._Scripts.Data;
using Assets._Scripts.Util;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

namespace Assets._Scripts.Popup {
	public class PopupPurchaseCoinsController : MonoBehaviour {
		public Action ButtonClosePressedAction;
		public Action ButtonCoinsPack1PressedAction;
		public Action ButtonCoinsPack2PressedAction;
		public Action ButtonCoinsPack3PressedAction;

		[SerializeField] 
		private Button _buttonClose;

		[SerializeField]
		private Button _buttonCoinsPack1;

		[SerializeField]
		private Button _buttonCoinsPack2;

		[SerializeField]
		private Button _buttonCoinsPack3;

		[SerializeField]
		private Text _textButtonCoinsPack1;

		[SerializeField]
		private Text _textButtonCoinsPack2;

		[SerializeField]
		private Text _textButtonCoinsPack3;

		[SerializeField] private Text _textCoins;

		private UserData _userData;
		private GeneralController _controllers;

		private void Awake() { 
			_userData = FindObjectOfType<UserData>();
			_controllers = FindObjectOfType<GeneralController>();
		}

		private void Start() {
			UIUtils.SetHighlight();
			_textCoins.text = _userData.Coins.ToString();
			InitPurchaseCoinsPackButtonsText();
		}

		/// <summary>
		/// Each label is the currency, a space, then the float price in its default ToString form,
		/// so 'USD' with 0.99 gives 'USD 0.99'. Prices are read only once, from Start.
		/// </summary>
		private void InitPurchaseCoinsPackButtonsText() {
			string currencyCoinsPack1 = _controllers.InAppPurchase.GetCoinsPack1Currency();
			float priceCoinsPack1 = _controllers.InAppPurchase.GetCoinsPack1Price();
			_textButtonCoinsPack1.text = currencyCoinsPack1 + " " + priceCoinsPack1;

			string currencyCoinsPack2 = _controllers.InAppPurchase.GetCoinsPack2Currency();
			float priceCoinsPack2 = _controllers.InAppPurchase.GetCoinsPack2Price();
			_textButtonCoinsPack2.text = currencyCoinsPack2 + " " + priceCoinsPack2;

			string currencyCoinsPack3 = _controllers.InAppPurchase.GetCoinsPack3Currency();
			float priceCoinsPack3 = _controllers.InAppPurchase.GetCoinsPack3Price();
			_textButtonCoinsPack3.text = currencyCoinsPack3 + " " + priceCoinsPack3;
		}

		public void UpdateCoins()
		{
			// Tweens from the shown number to UserData.Coins over 1.3 s with scrambled digits. It
			// reads the balance at call time, so it must run after the balance changes.
			_textCoins.DOText(_userData.Coins.ToString(), 1.3f, true, ScrambleMode.Numerals).SetEase(Ease.InOutBounce);
		}

		public void ButtonClosePressedListener() {
			FindObjectOfType<PopupController>().HidePopup(PopupHidedWithButtonClosePressed);
		}

		private void PopupHidedWithButtonClosePressed() {
			if (ButtonClosePressedAction != null) {
				ButtonClosePressedAction();
			}
		}

		/// <summary>
		/// The popup stays open here, and the purchase itself is left to the Action's subscriber.
		/// </summary>
		public void ButtonCoinsPack1PressedListener() {
			if (ButtonCoinsPack1PressedAction != null) {
				ButtonCoinsPack1PressedAction();
			}
		}

		public void ButtonCoinsPack2PressedListener() {
			if (ButtonCoinsPack2PressedAction != null) {
				ButtonCoinsPack2PressedAction();
			}
		}

		public void ButtonCoinsPack3PressedListener() {
			if (ButtonCoinsPack3PressedAction != null) {
				ButtonCoinsPack3PressedAction();
			}
		}
	}
}
