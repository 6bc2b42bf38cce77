/*
 * Drives the level-select screen. Awake gathers the shared controllers. Start wires input,
 * user-data and level-selection callbacks, shows the first pack and sets which buttons appear.
 * Pack buttons swap the active pack object through LoadPack, and a level chosen in the active
 * PackController leads through the loading screen to the game scene. Back input closes a popup,
 * scrolls to the first page or quits. Before leaving for a level, and again on destroy, the screen
 * detaches its handlers.
 */
using Assets._Scripts.Control;
using Assets._Scripts.Data;
using Assets._Scripts.Pack;
using Assets._Scripts.Popup;
using Assets._Scripts.Tester;
using Assets._Scripts.Util;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Spine.Unity;
using I2.Loc;

namespace Assets._Scripts
{
    public class IntroController : MonoBehaviour
    {
        /// <summary>
        /// Used as the number of levels per scroll page when MainScreenClickedHandler picks a page.
        /// </summary>
        private const int UnlockedLevelCountToUnlockNextPack = 2;
        public const string ParallyzedGooglePlayLink = "https://play.google.com/store/apps/details?id=com.brirelia.parallyzed", GameLink = ParallyzedGooglePlayLink;

        /// <summary>
        /// The array's length becomes the user data's pack count, and button i is enabled from the
        /// progress of pack i-1, so its order must match _packItems.
        /// </summary>
        [SerializeField] 
        private Button[] _packButtons;
        /// <summary>
        /// Indexed by pack id in LoadPack; only one of these objects is active at a time.
        /// </summary>
        [SerializeField] 
        private GameObject[] _packItems;
        [SerializeField] 
        private GameObject UIButtons;
        [SerializeField] 
        private Canvas _canvasObject;
        [SerializeField] 
        private Button _firstScene;
        /// <summary>
        /// Besides showing the remove-ads animation, its position is where the rate button moves
        /// when remove-ads is hidden.
        /// </summary>
        [SerializeField] 
        private SkeletonGraphic _skeletonButtonRemoveAds;
        [SerializeField] 
        private SkeletonGraphic _quitButton;

        [SerializeField] private Button _buttonPopupPurchaseCoins;
        [SerializeField] private Button _buttonRoofbotCrossPromo;
        [SerializeField] private Button _buttonRate;
        [SerializeField] private Button _buttonTestPopups;
        [SerializeField] private Button _buttonLanguage;
        [SerializeField] private Button _buttonPremiumVersion;

        [SerializeField] private Text _textLanguage;
        [SerializeField] private Text _textCoins;

        private int _currentPackId;
        private UserData _userData;
        private GameObject _currentPack;
        private NativesController _nativeController;
        private GesturesController _gestureController;
        private AudioController _audioController;
        private EventSystem _eventSystem;
        private int _scrollToPage;
        private PopupController _popupController;
        private LoadingScreenController _loadingScreenController;
        private ApplicationController _applicationController;
        private TesterController _testerController;
        private GeneralController _controllers;

        /// <summary>
        /// Start and the handlers use these references without null checks, apart from the gesture
        /// controller, so each object must exist when this scene loads.
        /// </summary>
        private void Awake()
        {
            _nativeController = FindObjectOfType<NativesController>();
            _gestureController = FindObjectOfType<GesturesController>();
            _controllers = FindObjectOfType<GeneralController>();
            _userData = FindObjectOfType<UserData>();
            _audioController = FindObjectOfType<AudioController>();
            _popupController = FindObjectOfType<PopupController>();
            _loadingScreenController = FindObjectOfType<LoadingScreenController>();
            _applicationController = FindObjectOfType<ApplicationController>();
            _testerController = FindObjectOfType<TesterController>();
        }

        private void Start()
        {
            _nativeController.Connect();

            _eventSystem = FindObjectOfType<EventSystem>();

            _currentPackId = 0;

            if (null != _gestureController)
            {
                _gestureController.BackListener += CheckBackButtonClick;
                _gestureController.ClickListener += ClickListener;
            }

            // Plain assignment replaces any listener already stored there rather than adding to
            // it.
            _userData.GetUserData().UserDataUpdatedAction = UserDataUpdatedListener;
            _userData.PackMaxCount = _packButtons.Length;

            // LoadPack sets _currentPack, which UserDataUpdatedListener, MainScreenClickedHandler
            // and ClickListener dereference, so it must run before any of them can fire.
            InitPackButtons();
            LoadPack(_currentPackId);

            UIUtils.SetHighlight();

            _audioController.PlayIntroMusic();

            // The coin purchase button shows only when coins are available, and the cross-promo
            // button hides once its popup has been shown.
            _buttonPopupPurchaseCoins.gameObject.SetActive(_applicationController.IsCoinsAvailable());
            _buttonRoofbotCrossPromo.gameObject.SetActive(!_userData.IsRoofbotCrossPromoPopupShown);
            _textCoins.text = _userData.Coins.ToString();

            _popupController.HidePopup(null);

            _loadingScreenController.Hide(null);

            CheckButtonPremiumState();
            CheckButtonRemoveAdsState();

            // Test mode only turns these buttons on; outside test mode they keep their scene
            // state.
            if (_applicationController.IsTestMode())
            {
                _buttonLanguage.gameObject.SetActive(true);
                _buttonTestPopups.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// The button shows only when premium is offered and the user does not own it yet, so
        /// calling this again after a purchase hides it.
        /// </summary>
        public void CheckButtonPremiumState()
        {
            var isVisible = _applicationController.IsPremiumVersionAvailable() && !_userData.IsPremiumVersion;
            _buttonPremiumVersion.gameObject.SetActive(isVisible);
        }

        /// <summary>
        /// When remove-ads should not show, the rate button takes its place at normal scale and the
        /// remove-ads animation is hidden. When it should show, nothing changes, so this method
        /// never brings back a hidden button.
        /// </summary>
        public void CheckButtonRemoveAdsState()
        {
            var isVisible = _applicationController.IsPurchaseAvailable() && !_userData.NoAdsBought;

            if (!isVisible)
            {
                _buttonRate.transform.localScale = new Vector3(1f, 1f, 1f);
                _buttonRate.transform.position = new Vector3(_skeletonButtonRemoveAds.transform.position.x,
                    _skeletonButtonRemoveAds.transform.position.y, _skeletonButtonRemoveAds.transform.position.z);
                _skeletonButtonRemoveAds.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Tweens the label to the new total over 1.3 seconds with rich text enabled, scrambling
        /// the digits along the way and using a bouncing ease.
        /// </summary>
        public void UpdateCoins()
        {
            _textCoins
                .DOText(_userData.Coins.ToString(), 1.3f, true, ScrambleMode.Numerals)
                .SetEase(Ease.InOutBounce);
        }

        /// <summary>
        /// Refreshes the pack locks and the current pack's level buttons when user data changes. It
        /// relies on _currentPack having been set by Start.
        /// </summary>
        public void UserDataUpdatedListener()
        {
            InitPackButtons();
            _currentPack.GetComponent<PackController>().InitButtons();
        }

        public void MainScreenClickedHandler()
        {
            var lastUnlockLevelId = _userData.GetPackLastUnlockLevelId();
            Debug.Log("Last unlocked level: " + lastUnlockLevelId);
            // Integer division picks the page: when the last unlocked level is 5, the page is 1 +
            // 5/2 = 3.
            var pageNumber = 1 + lastUnlockLevelId/UnlockedLevelCountToUnlockNextPack;

            var packItemCount = _currentPack.GetComponent<PackController>().GetButtonsCount();
            // The page is capped at the pack's button count divided by two. With 12 buttons the
            // cap is 6, so level 13 would give page 7 and is cut back to 6.
            var maxPackPageNumber = packItemCount/UnlockedLevelCountToUnlockNextPack;
            if (pageNumber > maxPackPageNumber)
            {
                pageNumber = maxPackPageNumber;
            }

            _currentPack.GetComponent<PackController>().SelectLevelButton(lastUnlockLevelId);
            _currentPack.GetComponent<ScrollSnapRect>().LerpToPage(pageNumber);
        }

        private void InitPackButtons()
        {
            // The loop starts at 1, so the button for pack 0 is never changed here. Pack i becomes
            // interactable once the last unlocked level id of pack i-1 is at least 2, and is
            // locked again otherwise.
            for (int i = 1; i < _packButtons.Length; i++)
            {
                _packButtons[i].interactable = 2 <= _userData.GetPackLastUnlockLevelId(i - 1);
            }
        }

        private void LoadPack(int packId)
        {
            Debug.Log("LoadPack : " + packId);

            if (null != _currentPack)
            {
                _currentPack.SetActive(false);
            }

            _currentPack = _packItems[packId];
            _currentPack.SetActive(true);
            _currentPack.GetComponent<PackController>().enabled = true;
            _currentPack.GetComponent<PackController>().InitPack();
            _currentPack.GetComponent<PackController>().SetUiButtons(UIButtons);
            // Removing before adding keeps the handler from being attached twice when the same
            // pack is loaded again.
            _currentPack.GetComponent<PackController>().LevelSelectedAction -= LevelSelectedListener;
            _currentPack.GetComponent<PackController>().LevelSelectedAction += LevelSelectedListener;

            Debug.Log (_canvasObject.GetComponent<RectTransform>().rect.width);
            // Sizes the UI button container to the canvas's current width and height.
            UIButtons.GetComponent<RectTransform> ().sizeDelta = new Vector2 (_canvasObject.GetComponent<RectTransform> ().rect.width, _canvasObject.GetComponent<RectTransform> ().rect.height);
        }

        private void Update()
        {
            CheckDesktopVersion();
        }

        /// <summary>
        /// Back input has three outcomes, checked in this order: close an open popup, quit when
        /// already on the first page, or scroll back to the first page.
        /// </summary>
        private void CheckBackButtonClick()
        {
            if (_popupController.IsPopupShown())
            {
                _popupController.HidePopup(null);
                return;
            }
            
            if (null == _currentPack)
            {
                return;
            }

            if (_currentPack.GetComponent<ScrollSnapRect>().GetCurrentPage() == 0)
            {
                Application.Quit();
            }
            else
            {
                _currentPack.GetComponent<ScrollSnapRect>().LerpToPage(0);
            }
        }

        public void PackButtonClickHandler(int packId)
        {
            LoadPack(packId);
        }

        /// <summary>
        /// Detaches every handler this screen added before the scene change, so gestures, data
        /// updates and pack selection stop reaching it while the loading screen runs.
        /// </summary>
        public void LevelSelectedListener()
        {
            if (null != _gestureController)
            {
                _gestureController.BackListener -= CheckBackButtonClick;
                _gestureController.ClickListener -= ClickListener;
            }

            _userData.GetUserData().UserDataUpdatedAction -= UserDataUpdatedListener;
            _currentPack.GetComponent<PackController>().LevelSelectedAction -= LevelSelectedListener;

            var levelId = _userData.GetLastPlayedLevelId();
            
            // GameScene loads only from the loading screen's completion callback. The last played
            // level id is passed to the loading screen's text.
            _loadingScreenController.ShowWithText(levelId, () =>
                {
                    SceneManager.LoadScene("GameScene");
                });
        }

        public void ClickListener()
        {
            var selectedObject = _eventSystem.currentSelectedGameObject;
            // Only clicks whose selected object carries a LevelButtonController are forwarded to
            // the current pack, along with that button's id.
            if (selectedObject != null && selectedObject.GetComponent<Assets._Scripts.Level.LevelButtonController>() != null)
            {
                _currentPack.GetComponent<PackController>().LevelButtonClickHandler(selectedObject.GetComponent<Assets._Scripts.Level.LevelButtonController>().GetId());
            }
        }

        public void LockAllPacksButtonClickHandler()
        {
            // Wiping the saved data and reloading the intro scene rebuilds the screen from empty
            // user data.
            _userData.DeleteData();
            SceneManager.LoadSceneAsync("IntroScene");
        }

        public void ShowSettingsPopup()
        {
            _popupController.ShowPopupSettings();
        }

        public void Rate()
        {
            Application.OpenURL(ParallyzedGooglePlayLink);
        }

        public void ButtonRoofbotPromoPressedListener()
        {
            _popupController.ShowPopupCrossPromo();
        }

        public void QuitButtonPressedHandler()
        {
            Application.Quit();
        }

        public void CheckDesktopVersion()
		{
		}

        private void OnDestroy()
        {
            // Removing handlers that LevelSelectedListener already removed has no effect, so this
            // also works after a level was chosen.
            if (null != _gestureController)
            {
                _gestureController.BackListener -= CheckBackButtonClick;
                _gestureController.ClickListener -= ClickListener;
            }
        }

        public void ButtonPopupPurchaseCoinsPressedListener()
        {
            _popupController.ShowPopupPurchaseCoins();
        }

        public void ButtonPurchasePremiumPressedActionListener()
        {
            // The purchase goes through the shared GeneralController, so its InAppPurchase field
            // must have been found.
            _controllers.InAppPurchase.PurchasePremiumVersionProduct();
        }

        public void ButtonRemoveAdsPressedActionListener()
        {
            _controllers.InAppPurchase.PurchaseRemoveAdsProduct();
        }

        public void ButtonTestPopupPressedActionListener()
        {
            _testerController.TestPopupController.Show();
        }

        public void ButtonTestLanguagePressedActionListener()
        {
            // The label shows LocalizationManager's current language after the switch.
            _testerController.TestLanguageController.ChangeLanguage();
            _textLanguage.text = LocalizationManager.CurrentLanguage;
        }
    }
}
