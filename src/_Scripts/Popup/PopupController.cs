/*
 * Runs every game popup, keeping one main popup and one stacked secondary popup on a shared
 * canvas. Each Show method instantiates a prefab under the canvas, slides it in over 0.1 s and
 * wires the popup's button callbacks to private listeners here. Those listeners hand the outcome
 * to the game, economy, purchase or analytics controllers. Hiding slides a popup out and runs an
 * optional callback after the tween, just before the object is destroyed. The revive,
 * coin-purchase, cross-promo and level-failed popups call one another through these callbacks, so
 * each popup opens only after the previous one has gone.
 */
using System;
using Assets._Scripts.Data;
using Assets._Scripts.Level;
using Assets._Scripts.Util;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace Assets._Scripts.Popup
{
    public class PopupController : MonoBehaviour
    {
        /// <summary>
        /// Prefab references. Each Show method instantiates a fresh copy under the canvas, so none
        /// of these objects is ever shown directly.
        /// </summary>
        [SerializeField] private GameObject _popupFail;
        [SerializeField] private GameObject _popupWin;
        [SerializeField] private GameObject _popupPause;
        [SerializeField] private GameObject _popupRevive;
        [SerializeField] private GameObject _popupRate;
        [SerializeField] private GameObject _popupCrossPromo;
        [SerializeField] private GameObject _popupSettings;
        [SerializeField] private GameObject _popupPurchaseCoins;
        [SerializeField] private GameObject _popupTutorialEnd;
        [SerializeField] private GameObject _popupTutorialHedgehogJump;
        [SerializeField] private GameObject _popupRemoveAds;

        public Canvas CanvasObject;
        public GameObject LoadingPopup;
        /// <summary>
        /// Remembers which instance the loading popup produced, so HideLoadingPopup can tell it
        /// apart from a popup that later replaced it.
        /// </summary>
        private GameObject _loadingPopupInstance;
        /// <summary>
        /// _currentPopup and _secondaryPopup are the visible popups. The _hiding fields hold the
        /// instance whose exit tween is running, so the OnComplete callbacks destroy that object
        /// even if a new popup has been shown meanwhile.
        /// </summary>
        private GameObject _currentPopup;
        private GameObject _hidingPopup;
        private GameObject _secondaryPopup;
        private GameObject _hidingSecondaryPopup;
        private Rect _canvasRect;
        /// <summary>
        /// Entry animation of the current main popup. HidePopup reads it to pick the matching exit
        /// direction.
        /// </summary>
        private AnimationType _currentType;
        /// <summary>
        /// Callback passed to HidePopup. RemoveCurrentPopup runs it after the exit tween and then
        /// clears it.
        /// </summary>
        private UnityAction _hideAction;
        private UnityAction _hideSecondaryAction;
        private GameController _gameController;
        private UserData _userData;
        private EconomyController _economyController;
        private AnalyticsController _analyticsController;
        private GeneralController _controllers;

        /// <summary>
        /// Each name gives the direction of travel. For example, UpDown enters from one canvas
        /// height above and also leaves downward, ending one height below.
        /// </summary>
        public enum AnimationType
        {
            None,
            UpDown,
            DownUp,
            LeftRight,
            RightLeft
        }

        private void Awake()
        {
            // The controller survives scene loads, and its references to the other controllers are
            // looked up once here. The game controller is not found here; it arrives through the
            // GameController setter.
            DontDestroyOnLoad(gameObject);
            _userData = FindObjectOfType<UserData>();
            _controllers = FindObjectOfType<GeneralController>();
            _economyController = FindObjectOfType<EconomyController>();
            _analyticsController = FindObjectOfType<AnalyticsController>();
        }

        private void Start()
        {
            // The canvas size is captured once. Every slide animation offsets popups by one full
            // height or width of this rect.
            _canvasRect = CanvasObject.GetComponent<RectTransform>().rect;
        }

        /// <summary>
        /// Устанавливаем игровой контроллер для взаимодействия с попапами во время игры
        /// </summary>
        public GameController GameController
        {
            // Write-only. The win listeners check it for null, while the other listeners that use
            // it assume it has already been set for the current scene.
            set { _gameController = value; }
        }

        /// <summary>
        /// Отображаем загрузочный попап
        /// </summary>
        public void ShowLoadingPopup()
        {
            // Shown without animation, so it appears at once and is removed at once by HidePopup.
            _loadingPopupInstance = ShowPopup(LoadingPopup, AnimationType.None);
        }

        /// <summary>
        /// Отображаем основной попап
        /// </summary>
        /// <param name="gObject">
        /// Игровой объект
        /// </param>
        /// <param name="type">
        /// Тип анимации появления попапа
        /// </param>
        /// <returns></returns>
        public GameObject ShowPopup(GameObject gObject, AnimationType type)
        {
            // Only one main popup is tracked. Showing a new one first starts hiding the old one,
            // which also hides any secondary popup.
            if (_currentPopup != null)
            {
                HidePopup();
            }
            _currentType = type;

            // SetParent with worldPositionStays false keeps the prefab's local layout relative to
            // the canvas. The popup is then centred and given unit scale before any slide offset
            // is applied.
            _currentPopup = Instantiate(gObject);
            _currentPopup.transform.SetParent(CanvasObject.transform, false);
            _currentPopup.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            _currentPopup.transform.localScale = new Vector3(1f, 1f, 1f);
            // Each animated case moves the popup one canvas dimension off-screen and tweens it
            // back to 0 with OutBack. For a canvas 1920 high, UpDown starts at y = 1920 and eases
            // to 0. AnimationType.None leaves the popup centred.
            switch (type)
            {
                    case AnimationType.UpDown:
                        _currentPopup.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, _canvasRect.height);
                        _currentPopup.GetComponent<RectTransform>().DOAnchorPosY(0f, 0.1f).SetEase(Ease.OutBack);
                        break;
                    case AnimationType.DownUp:
                        _currentPopup.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -_canvasRect.height);
                        _currentPopup.GetComponent<RectTransform>().DOAnchorPosY(0, 0.1f).SetEase(Ease.OutBack);
                        break;
                    case AnimationType.LeftRight:
                        _currentPopup.GetComponent<RectTransform>().anchoredPosition = new Vector2(-_canvasRect.width, 0);
                        _currentPopup.GetComponent<RectTransform>().DOAnchorPosX(0f, 0.1f).SetEase(Ease.OutBack);
                        break;
                    case AnimationType.RightLeft:
                        _currentPopup.GetComponent<RectTransform>().anchoredPosition = new Vector2(_canvasRect.width, 0);
                        _currentPopup.GetComponent<RectTransform>().DOAnchorPosX(0, 0.1f).SetEase(Ease.OutBack);
                        break;
                case AnimationType.None:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
            }
            return _currentPopup;
        }

        /// <summary>
        /// Отображаем вторисчный попап
        /// </summary>
        /// <param name="gObject">Игровой объект</param>
        /// <returns></returns>
        public GameObject ShowSecondaryPopup(GameObject gObject)
        {
            if (_secondaryPopup != null)
            {
                HideSecondaryPopup();
            }

            // The secondary popup is tracked separately from the main one, so it stacks on top
            // without replacing it.
            _secondaryPopup = Instantiate(gObject);
            _secondaryPopup.transform.SetParent(CanvasObject.transform, false);
            _secondaryPopup.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            _secondaryPopup.transform.localScale = new Vector3(1f, 1f, 1f);

             // Secondary popups always drop in from one canvas height above.
             _secondaryPopup.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, _canvasRect.height);
             _secondaryPopup.GetComponent<RectTransform>().DOAnchorPosY(0f, 0.1f).SetEase(Ease.OutBack);

            return _secondaryPopup;
        }

        /// <summary>
        /// Прячем вторисчный попап
        /// </summary>
        /// <param name="action"></param>
        public void HideSecondaryPopup(UnityAction action = null)
        {
            if (_secondaryPopup == null)
            {
                return;
            }

            // The instance is moved to the hiding slot, and it always slides down to one height
            // below before RemoveSecondaryPopup runs.
            _hidingSecondaryPopup = _secondaryPopup;
            _hideSecondaryAction = action;

            _hidingSecondaryPopup.GetComponent<RectTransform>().DOAnchorPosY(-_canvasRect.height, 0.1f)
                .OnComplete(RemoveSecondaryPopup).SetEase(Ease.InBack);
        }


        /// <summary>
        /// Скрываем загрузочный попап
        /// </summary>
        public void HideLoadingPopup()
        {
            // Hides only when the current popup is still the loading instance. If another popup
            // has replaced it, that popup stays.
            if (_currentPopup == null)
            {
                return;
            }

            if (_currentPopup == _loadingPopupInstance)
            {
                HidePopup();
            }
        }

        /// <summary>
        /// Скрываем основной попап
        /// </summary>
        /// <param name="action"></param>
        public void HidePopup(UnityAction action = null)
        {
            if (_currentPopup == null)
            {
                return;
            }

            // The popup and callback are stored in fields because the tween's OnComplete callback
            // takes no arguments.
            _hidingPopup = _currentPopup;
            _hideAction = action;

            // The exit continues the entry's direction. A popup that entered UpDown leaves to
            // -height, and one that entered LeftRight leaves to +width.
            switch (_currentType)
            {
                case AnimationType.UpDown:
                    _hidingPopup.GetComponent<RectTransform>().DOAnchorPosY(-_canvasRect.height, 0.1f)
                          .OnComplete(RemoveCurrentPopup).SetEase(Ease.InBack);
                    break;
                case AnimationType.DownUp:
                    _hidingPopup.GetComponent<RectTransform>().DOAnchorPosY(_canvasRect.height, 0.1f)
                        .OnComplete(RemoveCurrentPopup).SetEase(Ease.InBack);
                    break;
                case AnimationType.LeftRight:
                    _hidingPopup.GetComponent<RectTransform>().DOAnchorPosX(_canvasRect.width, 0.1f)
                        .OnComplete(RemoveCurrentPopup).SetEase(Ease.InBack);
                    break;
                case AnimationType.RightLeft:
                    _hidingPopup.GetComponent<RectTransform>().DOAnchorPosX(-_canvasRect.width, 0.1f)
                        .OnComplete(RemoveCurrentPopup).SetEase(Ease.InBack);
                    break;
                case AnimationType.None:
                    // With no animation, removal and the callback run synchronously, before
                    // HidePopup returns.
                    RemoveCurrentPopup();
                    break;
                    default:
                        throw new ArgumentOutOfRangeException();
            }

            // Hiding the main popup always dismisses the secondary popup too, without a callback.
            HideSecondaryPopup();
      }

        public void RemoveSecondaryPopup()
        {
            // The callback runs before Destroy, so anything it opens is created while the old
            // popup still exists.
            if (_hideSecondaryAction != null)
            {
                _hideSecondaryAction();
            }

            Destroy(_hidingSecondaryPopup);
            _hideSecondaryAction = null;
        }

        /// <summary>
        /// OnComplete target of HidePopup's tweens, and called directly for AnimationType.None. The
        /// hide callback runs first, then the hiding instance is destroyed.
        /// </summary>
        public void RemoveCurrentPopup()
        {
            if (_hideAction != null)
            {
                _hideAction();
            }

            Destroy(_hidingPopup);
            _hideAction = null;
        }

        public bool IsPopupShown()
        {
            // True while a popup is shown and during its exit tween. After Destroy, Unity's
            // overloaded equality makes the stale reference compare equal to null, so this returns
            // false.
            return null != _currentPopup;
        }

        public bool IsSecondaryPopupShown()
        {
            return null != _secondaryPopup;
        }

        public bool IsShownPopupRevive()
        {
            // Identifies the revive popup by its component rather than by prefab reference.
            return (null != _currentPopup) && (null != _currentPopup.GetComponent<PopupReviveController>());
        }

        public GameObject CurrentPopup()
        {
            return _currentPopup;
        }

        /// <summary>
        /// Отображаем попап с поражением
        /// </summary>
        /// <param name="distance">
        /// Дистанция
        /// </param>
        /// <param name="attemptCount">
        /// Количество попыток
        /// </param>
        public void ShowPopupLevelFailed(int distance, int attemptCount)
        {
            // Uses the PopupLevelFailController from the new instance. The buttons route to the
            // intro scene or a level restart.
            PopupLevelFailController popup = ShowPopup(_popupFail, AnimationType.UpDown).GetComponent<PopupLevelFailController>();
            popup.SetData(distance, attemptCount);
            popup.CloseButtonPressedAction = PopupLevelFailedButtonClosePressedListener;
            popup.RestartButtonPressedAction = PopupLevelFailedButtonRestartPressedListener;
        }

        private void PopupLevelFailedButtonClosePressedListener()
        {
            _gameController.LoadIntroScene();
        }

        private void PopupLevelFailedButtonRestartPressedListener()
        {
            _gameController.RestartLevel();
        }

        /// <summary>
        /// Отображаем попап победы
        /// </summary>
        /// <param name="levelAttemptCount">
        /// Количество попыток
        /// </param>
        public void ShowPopupLevelWin(int levelAttemptCount)
        {
            PopupLevelCompleteController popup = ShowPopup(_popupWin, AnimationType.None).GetComponent<PopupLevelCompleteController>();
            popup.SetData(levelAttemptCount);
            popup.CloseButtonPressedAction = PopupLevelWinButtonClosePressedListener;
            popup.NextLevelButtonPressedAction = PopupLevelWinButtonNextPressedListener;
        }

        private void PopupLevelWinButtonClosePressedListener()
        {
            // These listeners skip the call when no game controller has been assigned.
            if (null != _gameController)
            {
                _gameController.GoToNextScene();
            }
        }

        private void PopupLevelWinButtonNextPressedListener()
        {
            if (null != _gameController)
            {
                _gameController.LoadNextScene();
            }
        }

        #region Popup Revive

        /// <summary>
        /// Отображаем попап перезапуска уровня
        /// </summary>
        /// <param name="remainPercent">
        /// Процент до конца уровня
        /// </param>
        public void ShowPopupRevive(int remainPercent)
        {
            PopupReviveController popup = ShowPopup(_popupRevive, AnimationType.UpDown).GetComponent<PopupReviveController>();
            popup.SetData(remainPercent);
            popup.TimeOverAction = PopupReviveTimeOverListiner;
            popup.ButtonWatchVideoPressedAction = PopupReviveButtonContinuePressedListiner;
            popup.CloseButtonPressedAction = PopupReviveButtonClosePressedListiner;
            popup.ButtonCoinsPressedAction = PopupReviveButtonCoinsPressedListiner;
            popup.ButtonFreeRevivePressedAction = PopupReviveButtonFreeRevivePressedListiner;

            // Every time the revive popup is shown, a show event is reported with the last played
            // pack and level.
            _analyticsController.SendShowPopupReviveEvent(_userData.LastPlayedPackId, _userData.GetLastPlayedLevelId());
        }

        /// <summary>
        /// Обработчик истечения времени для попапа
        /// </summary>
        private void PopupReviveTimeOverListiner()
        {
            // Unsubscribing first stops a later button press on this popup from reaching these
            // handlers while it slides out. The same applies to the timer expiring.
            RemoveRevivePopupButtonsListeners();

            // The follow-up runs only after the exit tween, so the next popup opens once this one
            // has gone. The cross-promo popup takes priority over the level-failed popup when it
            // qualifies.
            HidePopup(() =>
            {
                _analyticsController.SendTimeOutReviveEvent(_userData.LastPlayedPackId, _userData.GetLastPlayedLevelId());
                if (IsCrossPromoPopupCanShown())
                {
                    ShowPopupCrossPromo();
                }
                else
                {
                    _gameController.ShowPopupLevelFailed();
                }
            });
    }

        /// <summary>
        /// Обработчик нажатия на кнопку видео-рекламы
        /// </summary>
        private void PopupReviveButtonContinuePressedListiner()
        {
            _gameController.ShowHeyzapRewardVideo();
        }

        /// <summary>
        /// Обработчик нажатия на кнопку закрытия во всплывающих попапах
        /// </summary>
        private void PopupReviveButtonClosePressedListiner()
        {
            RemoveRevivePopupButtonsListeners();

            HidePopup(() =>
            {
                _analyticsController.SendCloseReviveEvent(_userData.LastPlayedPackId, _userData.GetLastPlayedLevelId());
                if (IsCrossPromoPopupCanShown())
                {
                    ShowPopupCrossPromo();
                }
                else
                {
                    _gameController.ShowPopupLevelFailed();
                }
            });
        }
        /// <summary>
        /// Обработчик покупок за монетки
        /// </summary>
        private void PopupReviveButtonCoinsPressedListiner()
        {
            RemoveRevivePopupButtonsListeners();
            HidePopup(() =>
            {
                // Spends coins and resumes only when the economy controller allows it. Otherwise
                // the purchase popup opens, and closing that popup in GameScene brings the revive
                // popup back.
                if (_economyController.CanCantinueWithCoins())
                {
                    _economyController.ContinueGameWithUseCoins();
                    _gameController.ContinuePlaying();
                }
                else
                {
                    ShowPopupPurchaseCoins();
                }
            });
        }

        /// <summary>
        /// Обработчик бесплатного перезапуска
        /// </summary>
        private void PopupReviveButtonFreeRevivePressedListiner()
        {
            RemoveRevivePopupButtonsListeners();
            // A free revive resumes play directly after the popup has hidden.
            HidePopup(() => { _gameController.ContinuePlaying(); });
        }


        /// <summary>
        /// Удаляем обработчики кнопок всплывающего попапа
        /// </summary>
        private void RemoveRevivePopupButtonsListeners()
        {
            // Found by scene search because the popup instance isn't stored here. If no revive
            // popup exists, nothing is unsubscribed.
            PopupReviveController controller = FindObjectOfType<PopupReviveController>();
            if (null == controller)
            {
                return;
            }

            controller.TimeOverAction -= PopupReviveTimeOverListiner;
            controller.ButtonWatchVideoPressedAction -= PopupReviveButtonContinuePressedListiner;
            controller.CloseButtonPressedAction -= PopupReviveButtonClosePressedListiner;
            controller.ButtonCoinsPressedAction -= PopupReviveButtonCoinsPressedListiner;
            controller.ButtonFreeRevivePressedAction -= PopupReviveButtonFreeRevivePressedListiner;
        }
        #endregion        
        #region Popup Rate

        public bool IsRatePopupCanShown()
        {
            int levelNumber = _userData.GetLastPlayedLevelId() + 1;
            // With last played level id n, levelNumber is n + 1. The popup qualifies when n + 1 is
            // even, n > 2 and it hasn't been rated yet. For example, n = 3 gives levelNumber 4 and
            // returns true, n = 4 gives 5 and returns false, and n = 1 gives 2 but fails n > 2.
            return !_userData.IsRatePopupShown && levelNumber % 2 == 0 && 2 < _userData.GetLastPlayedLevelId();
        }

        public void ShowPopupRate()
        {
            PopupRateController popup = ShowPopup(_popupRate, AnimationType.UpDown).GetComponent<PopupRateController>();
            popup.ButtonLaterPressedAction = PopupRateButtonLaterPressedListener;
            popup.ButtonSurePressedAction = PopupRateButtonSurePressedListener;
        }

        private void PopupRateButtonSurePressedListener()
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.examplestudio.parallyzed");
            // Only the "sure" choice sets the flag. "Later" leaves it unset, so the rate popup can
            // appear again on a later qualifying level.
            _userData.IsRatePopupShown = true;
            _gameController.ShowPopupWin();
        }

        private void PopupRateButtonLaterPressedListener()
        {
            _gameController.ShowPopupWin();
        }

        #endregion
        #region Popup Cross Promo

        public bool IsCrossPromoPopupCanShown()
        {
            bool result = false;
            // All three checks must pass: the flag is unset, the last played level id is above 1,
            // and DieCount is exactly 20, 40, 60 or 100. A DieCount of 80 or 21 returns false.
            if (!_userData.IsRoofbotCrossPromoPopupShown)
            {
                if (1 < _userData.GetLastPlayedLevelId())
                {
                    if (_userData.DieCount == 20 || _userData.DieCount == 40
                            || _userData.DieCount == 60 || _userData.DieCount == 100)
                    {
                        result = true;
                    }
                }
            }
            return result;
        }

        public void ShowPopupCrossPromo()
        {
            PopupCrossPromoController popup = ShowPopup(_popupCrossPromo, AnimationType.UpDown).GetComponent<PopupCrossPromoController>();
            popup.ButtonClosePressedAction = PopupCrossPromoButtonClosePressedListener;
            popup.ButtonPlayPressedAction = PopupCrossPromoButtonPlayPressedListener;
        }

        private void PopupCrossPromoButtonClosePressedListener()
        {
            // The level-failed popup follows only in the scene named "GameScene". In any other
            // scene, closing just hides the popup.
            if ("GameScene" == SceneManager.GetActiveScene().name)
            {
                _gameController.ShowPopupLevelFailed();
            }
        }

        private void PopupCrossPromoButtonPlayPressedListener()
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.examplestudio.roofbot&referrer=utm_source%3Dingame_crosspromo");
            // Opens the store page and marks the promo as shown, so IsCrossPromoPopupCanShown
            // returns false from then on.
            _userData.IsRoofbotCrossPromoPopupShown = true;


            if ("GameScene" == SceneManager.GetActiveScene().name)
            {
                _gameController.ShowPopupLevelFailed();
            }
        }

        #endregion

        #region Popup Pause

        public void ShowPopupPause()
        {
            PopupPauseController popup = ShowPopup(_popupPause, AnimationType.UpDown).GetComponent<PopupPauseController>();
            popup.ButtonResumePressedAction = PopupPauseButtonResumePressedListener;
            popup.ButtonRestartPressedAction = PopupPauseButtonRestartPressedListener;
            popup.ButtonQuitPressedAction = PopupPauseButtonQuitPressedListener;
        }

        private void PopupPauseButtonResumePressedListener()
        {
            _gameController.UnPauseGame();
        }

        private void PopupPauseButtonRestartPressedListener()
        {
            _gameController.RestartLevel();
        }

        private void PopupPauseButtonQuitPressedListener()
        {
            // Quitting from pause counts as a death before the intro scene loads.
            _userData.IncrementLevelDieCount();
            _gameController.LoadIntroScene();
        }

        #endregion

        #region Tutorial

        public void ShowPopupTutorial()
        {
            // The tutorial prefab is not serialized here. It comes from whichever
            // TutorialController is in the scene, via GetPopup.
            PopupTutorialController popup = ShowPopup(GetTutorialPopup(), AnimationType.UpDown)
                .GetComponent<PopupTutorialController>();
            popup.CloseButtonPressedAction = TutorialPopupButtonClosePressedListener;
        }

        private GameObject GetTutorialPopup()
        {
            TutorialController controller = FindObjectOfType<TutorialController>();
            return controller.GetPopup();
        }

        private void TutorialPopupButtonClosePressedListener()
        {
            _gameController.ContinueTutorial();
        }

        public void ShowPopupTutorialEnd()
        {
            PopupEndTutorialController popup = ShowPopup(_popupTutorialEnd, AnimationType.UpDown).GetComponent<PopupEndTutorialController>();
            popup.CloseButtonPressedAction = PopupTutorialEndButtonClosePressedListener;
        }

        private void PopupTutorialEndButtonClosePressedListener()
        {
            _gameController.ContinuePlayingAfterTutorialPopupEndClose();
        }

        #endregion

        #region Popup Settings

        public void ShowPopupSettings()
        {
            PopupSettingsController popup = ShowPopup(_popupSettings, AnimationType.UpDown).GetComponent<PopupSettingsController>();
            popup.ButtonClosePressedAction = PopupSettingsButtonClosePressedListener;
        }

        private void PopupSettingsButtonClosePressedListener()
        {
        }

        #endregion

        #region Purchase Coins

        public void ShowPopupPurchaseCoins()
        {
            PopupPurchaseCoinsController popup = ShowPopup(_popupPurchaseCoins, AnimationType.UpDown).GetComponent<PopupPurchaseCoinsController>();
            popup.ButtonClosePressedAction = PopupPurchaseCoinsButtonClosePressedListener;
            popup.ButtonCoinsPack1PressedAction = PopupPurchaseCoinsButtonCoinsPack1PressedListener;
            popup.ButtonCoinsPack2PressedAction = PopupPurchaseCoinsButtonCoinsPack2PressedListener;
            popup.ButtonCoinsPack3PressedAction = PopupPurchaseCoinsButtonCoinsPack3PressedListener;
        }

        private void PopupPurchaseCoinsButtonClosePressedListener()
        {
            if ("GameScene" == SceneManager.GetActiveScene().name)
            {
                // Only in GameScene does closing the purchase popup route back to the revive
                // popup.
                _gameController.ShowPopupRevive();
            }
        }

        private void PopupPurchaseCoinsButtonCoinsPack1PressedListener()
        {
            _controllers.InAppPurchase.PurchaseCoinsPack1();
        }

        private void PopupPurchaseCoinsButtonCoinsPack2PressedListener()
        {
            _controllers.InAppPurchase.PurchaseCoinsPack2();
        }

        private void PopupPurchaseCoinsButtonCoinsPack3PressedListener()
        {
            _controllers.InAppPurchase.PurchaseCoinsPack3();
        }

        #endregion

        #region Popup Tutorial Hedgehog Jump

        public bool IsPopupTutorialHedgehogJumpCanBeShown()
        {
            bool result = false;
            // Qualifies while the last played level id is below 5 and the popup has been shown
            // fewer than 5 times.
            if (5 > _userData.GetLastPlayedLevelId()
                && 5 > _userData.PopupTutorialHedgehogShownCount)
            {
                result = true;
            }
            return result;
        }

        public void ShowPopupTutorialHedgehogJump()
        {
            // The counter is incremented here on each show, so callers that check
            // IsPopupTutorialHedgehogJumpCanBeShown first see it at most five times.
            _userData.PopupTutorialHedgehogShownCount++;

            PopupTutorialHedgehogJump popup = ShowPopup(_popupTutorialHedgehogJump, AnimationType.UpDown).GetComponent<PopupTutorialHedgehogJump>();
            popup.ButtonOkPressedAction = PopupTutorialHedgehogJumpButtonOkPressedListener;
        }

        private void PopupTutorialHedgehogJumpButtonOkPressedListener()
        {
            _gameController.ShowPopupLevelFailed();
        }

        #endregion

        #region Popup Remove Ads

        public void ShowPopupRemoveAds()
        {
            // Opened as a secondary popup, so it stacks over whatever main popup is showing and is
            // dismissed whenever that main popup hides.
            PopupRemoveAdsController popup = ShowSecondaryPopup(_popupRemoveAds).GetComponent<PopupRemoveAdsController>();
            popup.ActionButtonClosePressed = PopupRemoveAdsButtonClosePressedActionListener;
            popup.ActionButtonBuyPressed = PopupRemoveAdsButtonBuyPressedActionListener;
        }

        private void PopupRemoveAdsButtonClosePressedActionListener()
        {
        }

        private void PopupRemoveAdsButtonBuyPressedActionListener()
        {
            _controllers.InAppPurchase.PurchaseRemoveAdsProduct();
        }

        #endregion
    }
}
