/*
 * Builds the level-selection screen for one pack. Awake registers the pack with UserData, sized by
 * the number of level buttons, then wires each button as playable or locked from saved progress.
 * When in-app purchase is available, the button right after the last unlocked level becomes an
 * unlock-key button that starts the store purchase. Clicking an unlocked level records it as last
 * played and raises LevelSelectedAction.
 */
using System;
using Assets._Scripts.Data;
using Assets._Scripts.Level;
using Assets._Scripts.Popup;
using UnityEngine;
using UnityEngine.UI;

namespace Assets._Scripts.Pack
{
    public class PackController : MonoBehaviour
    {
        [SerializeField] private GameObject _firstScene;
        [SerializeField] private int _packId;
        [SerializeField] private int _unlockedLevelInitialCount;
        [SerializeField] private Button[] _levelButtons;
        private UserData _userData;
        private Button _purchaseButton;

        public Action LevelSelectedAction;
        private GeneralController _controllers;
        private PopupController _popupController;
        private ApplicationController _applicationController;

        private void Awake()
        {
            _popupController = FindObjectOfType<PopupController>();
            _controllers = FindObjectOfType<GeneralController>();
            _applicationController = FindObjectOfType<ApplicationController>();
            _userData = FindObjectOfType<UserData>();
            InitPack();
            InitButtons();
        }

        public void InitPack()
        {
            // The level count is the button count and the last unlocked id is zero-based: with 10
            // buttons and an initial count of 1, ids 0 to 9 exist and only level 0 is open.
            _userData.InitPack(_packId, _levelButtons.Length, _unlockedLevelInitialCount - 1);
        }

        void Start()
        {
            InitButtonsText();
        }

        private void InitButtonsText()
        {
            for (int i = 0; i < _levelButtons.Length; i++)
            {
                _levelButtons[i].GetComponent<LevelButtonController>().SetId(i, _userData.IsLevelUnlocked(i));
                _levelButtons[i].GetComponent<LevelButtonController>().SetBuyButtonText(GetUnlockKeyButtonCurrency());
            }
        }

        private string GetUnlockKeyButtonCurrency()
        {
            // The label is the currency, a space and the price, so a currency of USD and a price
            // of 0.99 give "USD 0.99".
            string currency = _controllers.InAppPurchase.GetUnlockKeyCurrency();
            float price = _controllers.InAppPurchase.GetUnlockKeyPrice();
            return currency + " " + price;
        }

        public void SetUiButtons(GameObject uiButtons)
        {
            // SetParent keeps the world scale by default, which changes the local scale under a
            // scaled parent; resetting it to one restores the buttons' own size.
            uiButtons.transform.SetParent(_firstScene.transform);
            uiButtons.transform.localScale = new Vector3(1, 1, 1);
        }

        public void InitButtons()
        {
            if (_purchaseButton != null)
                _purchaseButton.onClick.RemoveListener(BuyLevelUnlockKey);
            for (int i = 0; i < _levelButtons.Length; i++)
            {
                SetUnlockedLevelDataToButton(i);
            }

            InitButtonsText();
            // Without purchase support, every button keeps only the state set above and no key
            // button is made.
            if (!_applicationController.IsPurchaseAvailable())
                return;
            int lastUnlockLevelId = _userData.GetPackLastUnlockLevelId();
            // No key is offered after the pack's last level, nor while only level 0 (or none) is
            // unlocked; for example, a last unlocked id of 4 makes button 5 the key button.
            if (_userData.IsLastLevel(lastUnlockLevelId) || lastUnlockLevelId <= 0)
                return;
            _purchaseButton = _levelButtons[lastUnlockLevelId + 1];
            _purchaseButton.onClick.RemoveAllListeners();
            var levelButtonController =
                _purchaseButton.gameObject.GetComponent<LevelButtonController>();
            // Removing before adding keeps BuyLevelUnlockKey subscribed only once, even when
            // InitButtons runs again for the same button.
            levelButtonController.BuyAction -= BuyLevelUnlockKey;
            levelButtonController.EnableKey();
            _purchaseButton.interactable = true;
            levelButtonController.SetUnlockListener();
            levelButtonController.BuyAction += BuyLevelUnlockKey;
        }


        private void SetUnlockedLevelDataToButton(int i)
        {
            var button = _levelButtons[i];
            button.onClick.RemoveAllListeners();
            var levelButtonController = button.gameObject.GetComponent<LevelButtonController>();

            if (_userData.IsLevelUnlocked(i))
            {
                button.interactable = true;
                // The lambda captures the parameter i, a separate copy for each call, so each
                // button opens its own level index.
                button.onClick.AddListener(() => LevelButtonClickHandler(i));
                bool isAttempt = _userData.GetLastPlayedLevelId() == i;
                int passedDistance = _userData.GetLevelPassedDistancePercent(i);
                int dieCount = _userData.GetLevelDieCount(i);
                levelButtonController.Unlocked(isAttempt, passedDistance, dieCount);
            }
            else
            {
                button.interactable = false;
                levelButtonController.Locked();
            }
        }

        public void LevelButtonClickHandler(int level)
        {
            _userData.SetLastPlayedLevel(level);
            if (LevelSelectedAction != null)
                LevelSelectedAction();
        }

        private void BuyLevelUnlockKey()
        {
            _controllers.InAppPurchase.PurchaseUnlockLevelKeyProduct();
        }

        public void SelectLevelButton(int level)
        {
            _levelButtons[level].Select();
        }

        public int GetButtonsCount()
        {
            return _levelButtons.Length;
        }
    }
}
