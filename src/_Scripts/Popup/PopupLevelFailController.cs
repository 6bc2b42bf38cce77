/*
 * Runs the level-fail popup. It shows the attempt count and distance given to SetData, offers
 * restart, close, leaderboard and share, and can thin its own background while hiding three
 * buttons. Start records the Image color so transparency can be restored, hides the loader and
 * hooks the back gesture. Sharing with GIFs shows a loader, and Update shares once IsSaving turns
 * true. Restart and close hide the popup through PopupController and raise their Action in the
 * hide callback.
 */
using System;
using Assets._Scripts.Control;
using Assets._Scripts.Util;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets._Scripts.Popup {
	public class PopupLevelFailController : MonoBehaviour
    {
		public Action RestartButtonPressedAction;

		public Action CloseButtonPressedAction;
        [SerializeField] private Text _passedDistance;
        [SerializeField] private Text _attempt;
        [SerializeField] private Button _eyeButton;

		[SerializeField]
		private Button _gameCenterButton;

		[SerializeField]
		private Button _replayButton;

		[SerializeField]
		private Button _shareButton;

        [SerializeField] private GameObject _loader;
        [SerializeField] private Text _textLoading;
        [SerializeField] private Text _textDot;

        /// <summary>
        /// Captured in Start, and both transparency methods build their colors from it, so they
        /// depend on Start having run.
        /// </summary>
        private Color _bgColor;

		private SocialController _socialController;
	    private RecordController _recordController;
	    private GesturesController _gestureController;

		private ApplicationController _applicationController;

	    private PopupController _popupController;

	    private GeneralController _controllers;
	    private bool _isTransparent;

	    private void Awake() {
	        
            _socialController = FindObjectOfType<SocialController>();
	        _recordController = FindObjectOfType<RecordController>();
			_applicationController = FindObjectOfType<ApplicationController>();
		    _popupController = FindObjectOfType<PopupController>();
	        _controllers = FindObjectOfType<GeneralController>();
		    _gestureController = FindObjectOfType<GesturesController>();
		}
        
        public void Start() {
            _bgColor = GetComponent<Image>().color;
            _gestureController.BackListener += BackButtonPressedListener;
            UIUtils.SetHighlight();
            // Starts with the loader hidden and any dot tween killed.
            HideLoader();
        }

	    /// <summary>
	    /// Back is ignored while a secondary popup is shown, leaving that popup to handle it.
	    /// Otherwise this detaches before closing, so a repeated back cannot request a second hide.
	    /// </summary>
	    private void BackButtonPressedListener() {
	        if (_popupController.IsSecondaryPopupShown()) {
	            return;
	        }
	        _gestureController.BackListener -= BackButtonPressedListener;
	        CloseButtonPressedListener();
	    }

        void Update()
        {
            // Only the GIF branch of ShareButtonPressedListener shows the loader, so the GIF check
            // is not repeated here.
            if (!_loader.activeSelf) {
                return;
            }
            if (_recordController.IsSaving) {
                ShareOnTwitter();
            }
        }


        /// <summary>
        /// Divides the stored alpha by 2.5, so 1.0 becomes 0.4. It also hides the leaderboard,
        /// share and replay buttons.
        /// </summary>
        public void DecreaseTransparency() {
			_isTransparent = true;
            GetComponent<Image>().color = new Color(_bgColor.r, _bgColor.g, _bgColor.b, _bgColor.a / 2.5f);
			_gameCenterButton.gameObject.SetActive(false);
			_shareButton.gameObject.SetActive(false);
			_replayButton.gameObject.SetActive(false);
        }

		public void RestoreTransparency() {
			_isTransparent = false;
			GetComponent<Image>().color = new Color(_bgColor.r, _bgColor.g, _bgColor.b, _bgColor.a);
			_gameCenterButton.gameObject.SetActive(true);
			_shareButton.gameObject.SetActive(true);
			_replayButton.gameObject.SetActive(true);
		}
        
        /// <summary>
        /// Does not detach the back listener itself. BackButtonPressedListener detaches before
        /// calling here, and OnDestroy detaches on the button path.
        /// </summary>
        public void CloseButtonPressedListener() {
		    _popupController.HidePopup(PopupHidedWithCloseButtonPressed);
	    }

	    private void PopupHidedWithCloseButtonPressed() {
			if (CloseButtonPressedAction != null) {
				CloseButtonPressedAction();
			}
		}

	    public void RestartButtonPressedListener() {
	        _gestureController.BackListener -= BackButtonPressedListener;
	        _popupController.HidePopup(PopupHidedWithRestartButtonPressed);
	    }

	    private void PopupHidedWithRestartButtonPressed() {
			if (RestartButtonPressedAction != null) {
				RestartButtonPressedAction();
			}
		}

	    public void GameCenterButtonPressedListener() {
	        _controllers.Leaderboard.Show();
	    }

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
                // Update shares when IsSaving turns true. This timer hides the loader after 10 s
                // regardless.
                Invoke("HideLoader", 10);
            }
        }

        private void ShareOnTwitter() {
            HideLoader();
            _socialController.ShareLevelFailOnTwitterWithGif(_recordController.LastFile);
        }
        
        private void ShowLoader() {
            _loader.SetActive(true);
            // Loops the dot typing endlessly until DOKill in HideLoader.
            _textDot.DOText("...", 1.5f).SetLoops(-1);
        }
        private void HideLoader() {
            _loader.SetActive(false);
            _textDot.DOKill();
        }
        

	    /// <summary>
	    /// Appends to both labels, so distance 75 and attempt 2 add ' : 75%' and ' : #2'. Repeated
	    /// calls append again.
	    /// </summary>
	    public void SetData(int distance,int attemptCount) {
            _attempt.text += " : #" + attemptCount;
	        _passedDistance.text += " : " + distance + "%";

	    }

	    /// <summary>
	    /// Flips between the two states, using _isTransparent to tell which one applies.
	    /// </summary>
	    public void SwitchTransparency() {
	        if (_isTransparent) {
	            RestoreTransparency();
	        }
	        else {
	            DecreaseTransparency();
	        }
	    }

	    private void OnDestroy() {
	        if (null != _gestureController) {
	            _gestureController.BackListener -= BackButtonPressedListener;
	        }
	    }
	}
}
