/*
 * Adds and spends the player's coins for purchases, level rewards and coin revives. It hands each
 * balance change to the UserData object found at startup, then refreshes every visible coin
 * display. The object survives scene loads and looks up its collaborators once in Awake, so they
 * must exist when it wakes. For rewards and revives, analytics calls come before the coin change.
 */
using Assets._Scripts.Data;
using Assets._Scripts.Popup;
using Assets._Scripts.Util;
using UnityEngine;

namespace Assets._Scripts
{
    public class EconomyController : MonoBehaviour
    {
        /// <summary>
        /// Starting balance, seeded on the first read of Coins in UserDataController.
        /// </summary>
        public const int CoinsInitialCount = 100;
        /// <summary>
        /// Cost of one coin revive.
        /// </summary>
        private const int CoinsCountForEscapeRevive = 25;
        /// <summary>
        /// Reward for passing a level for the first time.
        /// </summary>
        private const int CoinsCountFirstTime = 50;

        private const int PurchasePack1CoinsCount = 150;
        private const int PurchasePack2CoinsCount = 500;
        private const int PurchasePack3CoinsCount = 1000;

        /// <summary>
        /// Found once in Awake and reused for every later call.
        /// </summary>
        private UserData _userData;
        private PopupController _popupController;
        private AnalyticsController _analyticsController;

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);

            _userData = FindObjectOfType<UserData>();
            _popupController = FindObjectOfType<PopupController>();
            _analyticsController = FindObjectOfType<AnalyticsController>();
        }

        public bool PurchasePack1Coins()
        {
            return AddCoins(PurchasePack1CoinsCount);
        }

        public bool PurchasePack2Coins()
        {
            return AddCoins(PurchasePack2CoinsCount);
        }

        public bool PurchasePack3Coins()
        {
            return AddCoins(PurchasePack3CoinsCount);
        }

        public void CompleteLevelReward(bool isPassed, bool isBeenPassed, int levelId)
        {
            // Failed attempts and levels with id 1 or below earn nothing.
            if (!isPassed || levelId <= 1)
            {
                return;
            }
            int coins;

            // Replays earn a small random amount and first passes a fixed 50; analytics gets true
            // for a first pass.
            if (isBeenPassed)
            {
                coins = GetRandomCoinsForPassedLevel(levelId);
            }
            else
            {
                coins = CoinsCountFirstTime;
            }

            _analyticsController.TrackVirtualEconomyBalanceLevelComplete(coins, !isBeenPassed);

            AddCoins(coins);
        }

        /// <summary>
        /// Random.Range with ints excludes its upper bound. Above level 5 the base is 5 to 10, and
        /// a roll of 9951 to 9999 (49 in 10000) lowers it by 1 to 3, so the result is 2 to 10; up
        /// to level 5 the base is 1 to 5 and the same roll raises it, giving 1 to 8.
        /// </summary>
        private int GetRandomCoinsForPassedLevel(int levelId)
        {
            int coins;
            if (levelId > 5)
            {
                coins = Random.Range(5, 11);
                if (Random.Range(0, 10000) > 9950)
                {
                    coins -= Random.Range(1, 4);
                }
            }
            else
            {
                coins = Random.Range(1, 6);
                if (Random.Range(0, 10000) > 9950)
                {
                    coins += Random.Range(1, 4);
                }
            }
            return coins;
        }

        public bool CanCantinueWithCoins()
        {
            // True when the balance covers one 25-coin revive.
            return CanDenudeCoins(CoinsCountForEscapeRevive);
        }

        public void ContinueGameWithUseCoins()
        {
            // Analytics for the revive is sent before the deduction and whatever its result.
            _analyticsController.SendCoinsReviveEvent(_userData.LastPlayedPackId, _userData.GetLastPlayedLevelId());
            _analyticsController.TrackVirtualEconomyBalanceRevivePopup(CoinsCountForEscapeRevive);
            DenudeCoins(CoinsCountForEscapeRevive);
        }

        private bool CanDenudeCoins(int count)
        {
            return _userData.CanDenudeCoins(count);
        }

        private bool AddCoins(int count)
        {
            // Each balance change is followed by a refresh of the coin displays.
            var result = _userData.AddCoins(count);
            UpdateCoins();

            return result;
        }

        private bool DenudeCoins(int count)
        {
            var result = _userData.DenudeCoins(count);
            UpdateCoins();

            return result;
        }

        private void UpdateCoins()
        {
            // Refreshes the intro screen's counter if one is in the scene, and the current popup's
            // counter when that popup is a purchase or revive popup.
            var introController = FindObjectOfType<IntroController>();
            if (null != introController)
            {
                introController.UpdateCoins();
            }

            if (_popupController.IsPopupShown())
            {
                var popupPurchaseCoinsController = _popupController.CurrentPopup().GetComponent<PopupPurchaseCoinsController>();
                if (null != popupPurchaseCoinsController)
                {
                    popupPurchaseCoinsController.UpdateCoins();
                }
                var popupReviveController = _popupController.CurrentPopup().GetComponent<PopupReviveController>();
                if (null != popupReviveController)
                {
                    popupReviveController.UpdateCoins();
                }
            }
        }
    }
}
