/*
 * Runs the level-complete popup. Start shows the coin balance and fades a black overlay out over
 * one second, then reuses that overlay as a loader for GIF sharing. Sharing either goes straight
 * to SharelMedia or, when GIFs are available, waits while Update polls IsSaving on the record
 * controller. Close and next-level presses hide the popup through PopupController first, and raise
 * the matching public Action only in the hide callback.
 */
using System;
using Assets._Scripts.Control;
using Assets._Scripts.Data;
using Assets._Scripts.Util;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets._Scripts.Popup {
    public class PopupLevelCompleteController : MonoBehaviour {
        [SerializeField]
        private Button _nextButton;

        [SerializeField]
        private Text _textCoins;

        [SerializeField]
        private GameObject _coinsTab;

        [SerializeField]
        private GameObject _loaderScreen;

        [SerializeField] private Image _loaderImage;
        [SerializeField] private GameObject _loaderGirl;
        [SerializeField] private Text _loaderTextLoading;
        [SerializeField] private Text _loaderTextDotNet;
        public Text Attempt;

		public Action CloseButtonPressedAction;

		public Action NextLevelButtonPressedAction;

		private SocialController _socialController;

        private RecordController _recordController;

	    private GesturesController _gestureController;

        private UserData _userData;

		private ApplicationController _applicationController;

	    private PopupController _popupController;

	    private GeneralController _controllers;

        private void Awake() {
            _socialController = FindObjectOfType<SocialController>();
            _recordController = FindObjectOfType<RecordController>();
            _userData = FindObjectOfType<UserData>();
            _popupController = FindObjectOfType<PopupController>();
            _applicationController= FindObjectOfType<ApplicationController>();
            _controllers = FindObjectOfType<GeneralController>();
	        _gestureController = FindObjectOfType<GesturesController>();
        }

        private void Start() {
	        // Also removed in CloseButtonPressedListener and OnDestroy. Removing a handler that is
	        // not attached leaves a C# delegate unchanged, so the repeated removal has no effect.
	        _gestureController.BackListener += CloseButtonPressedListener;
            UIUtils.SetHighlight();
            _coinsTab.gameObject.SetActive(_applicationController.IsCoinsAvailable()); 
	        _textCoins.text = _userData.Coins.ToString();
	        FadeIn();

	    }

        /// <summary>
        /// Hides the girl and both texts so only an opaque black overlay fades. Update skips this
        /// phase because it requires _loaderGirl to be active.
        /// </summary>
        private void FadeIn() {
            
            _loaderGirl.SetActive(false);
            _loaderTextLoading.gameObject.SetActive(false);
            _loaderTextDotNet.gameObject.SetActive(false);
            _loaderImage.color = new Color(0,0,0,1);
	        _loaderScreen.SetActive(true);
            _loaderImage.DOFade(0, 1).OnComplete(() => {
                _loaderScreen.SetActive(false);
                // Alpha 226/255 is about 0.89, so the overlay stays dark but see-through when
                // ShowLoader reactivates it.
                _loaderImage.color = new Color(0, 0, 0, 226 / 255f); //Different only with alpha channel
                _loaderGirl.SetActive(true);
                _loaderTextLoading.gameObject.SetActive(true);
                _loaderTextDotNet.gameObject.SetActive(true);
                // The balance animates only when the last played level id is above 1. Otherwise
                // the text set in Start stays as it is.
                if (_userData.GetLastPlayedLevelId() > 1) {
                    UpdateCoins();
                }
            });
            
        }
	    /// <summary>
	    /// Polls only in the ShowLoader state, where both the overlay and the girl are active. Once
	    /// IsSaving is true, ShareOnTwitter hides the loader, so the share runs on one frame and
	    /// polling ends.
	    /// </summary>
	    void Update()
	    {
            if (!_loaderScreen.activeSelf || !_loaderGirl.activeSelf) {
	            return;
	        }
	        if (_applicationController.IsGifAvailable() && _recordController.IsSaving) {
		        ShareOnTwitter();
		    }
	    }

	    private void UpdateCoins()
	    {
	        _textCoins.DOText(_userData.Coins.ToString(), 1.3f, true, ScrambleMode.Numerals).SetEase(Ease.InOutBounce);
	    }

		public void CloseButtonPressedListener() {
		    _gestureController.BackListener -= CloseButtonPressedListener;
		    _popupController.HidePopup(PopupHidedWithCloseButtonPressed);
		}

		private void PopupHidedWithCloseButtonPressed() {
			if (CloseButtonPressedAction != null) {
				CloseButtonPressedAction();
			}
		}
        
        public void NextLevelButtonPressedListener() {
            _popupController.HidePopup(PopupHidedWithNextLevelButtonPressed);
		}

		private void PopupHidedWithNextLevelButtonPressed() {
			if (NextLevelButtonPressedAction != null) {
				NextLevelButtonPressedAction();
			}
		}

	    public void GameCenterButtonPressedListener() {
	        _controllers.Leaderboard.Show();
	    }

        /// <summary>
        /// With GIFs, this shares at once if IsSaving is already true; otherwise it shows the
        /// loader and leaves Update to finish. The HideLoader invoked by name runs after 10 s
        /// either way, acting on an already hidden loader if the share came first.
        /// </summary>
        public void ShareButtonPressedListener() {
            if (!_applicationController.IsGifAvailable()) {
                _socialController.SharelMedia();
            }
            else {
                if (_recordController.IsSaving) {
                    ShareOnTwitter();
                    return;
                }
                ShowLoader();
                Invoke("HideLoader", 10);
            }
        }


        private void ShareOnTwitter()
        {
            HideLoader();
            _socialController.ShareLevelWinOnTwitterWithGif(_recordController.LastFile);
        }

        private void ShowLoader() {
            _loaderScreen.SetActive(true);
            _loaderGirl.SetActive(true);
            _loaderTextLoading.gameObject.SetActive(true);
            _loaderTextDotNet.gameObject.SetActive(true);
            // SetLoops(-1) repeats the dot typing without end until DOKill in HideLoader stops it.
            _loaderTextDotNet.DOText("...", 1.5f).SetLoops(-1);
        }
        private void HideLoader() {
            _loaderScreen.SetActive(false);
            _loaderTextDotNet.DOKill();
        }

	    /// <summary>
	    /// Appends to the label's current text, so a label reading 'Attempt' with 3 becomes
	    /// 'Attempt : #3'. A second call appends again.
	    /// </summary>
	    public void SetData(int attemptCount) {
	        Attempt.text += " : #" + attemptCount;
	    }

	    private void OnDestroy() {
	        if (null != _gestureController) {
	            _gestureController.BackListener -= CloseButtonPressedListener;
	        }
	    }
	}
}
