/*
 * Revive popup with a countdown ring. Update fills _imageScript over _fillTime seconds and calls
 * TimeOver when the ring is full. Start picks which revive options appear, based on coin
 * availability, video-ad availability and whether the free revive was already used. Choosing an
 * option detaches the back listener and raises that option's Action; watching a video or paying
 * coins also stops the fill. The back gesture is attached only once the close button appears.
 */
using System;
using Assets._Scripts.Control;
using Assets._Scripts.Data;
using Assets._Scripts.Util;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Assets._Scripts.Popup {
	public class PopupReviveController : MonoBehaviour
	{
		public Action CloseButtonPressedAction;

		public Action ButtonWatchVideoPressedAction;

		public Action TimeOverAction;
        [SerializeField]
        private Button _buttonClose;
        [SerializeField]
        private Button _buttonWatchVideo;
        [SerializeField]
        private Button _buttonCoins;

        [SerializeField]
        private Button _buttonReviveFree;

        [SerializeField]
	    private GameObject _tabCoin;

        [SerializeField]
        private int _fillTime = 4;
        
        [SerializeField]
        private Image _imageScript;

        [SerializeField] 
        private Text _textCoins;

        [SerializeField]
        private Text _remainPercent;

		public Action ButtonCoinsPressedAction;
		public Action ButtonFreeRevivePressedAction;

	    private bool _isProgressCanFill;
	    private UserData _userData;
	    private AdController _adController;
		private ApplicationController _applicationController;
	    private GesturesController _gesturesController;

	    private bool _isCloseButtonShown;

	    private void Awake() {
            _userData = FindObjectOfType<UserData>();
	        _adController = FindObjectOfType<AdController>();
			_applicationController = FindObjectOfType<ApplicationController>();
            _gesturesController = FindObjectOfType<GesturesController>();
        }

        private void Start() {
            UIUtils.SetHighlight();
            _buttonClose.gameObject.SetActive(false);
	        _imageScript.fillAmount = 0;
			_isProgressCanFill = true;
			_textCoins.text = _userData.Coins.ToString();
			// Without coins, the video button takes the coin button's height at world x 0. With
			// coins but no video ad, the coin button moves to x 0 instead.
			if (!_applicationController.IsCoinsAvailable())
			{
				_buttonCoins.gameObject.SetActive(false);
				_buttonWatchVideo.transform.position = new Vector2(0, _buttonCoins.transform.position.y);
				_buttonWatchVideo.gameObject.SetActive(true);
			}
			else if (_adController.IsPopupReviveButtonVideoAvailable()) {
				_buttonWatchVideo.gameObject.SetActive(true);
			}
			else {
				_buttonWatchVideo.gameObject.SetActive(false);

				_buttonCoins.transform.position = new Vector2(0, _buttonCoins.transform.position.y);
			}
			// An unused free revive overrides the layout above: only the free button shows, and
			// the coin tab is hidden.
			if (_userData.IsFreeReviveShown)
			{
				_buttonReviveFree.gameObject.SetActive(false);
			}
			else
			{
				_buttonReviveFree.gameObject.SetActive(true);
				_buttonClose.gameObject.SetActive(false);
				_buttonWatchVideo.gameObject.SetActive(false);
				_buttonCoins.gameObject.SetActive(false);
				_tabCoin.SetActive(false);
			}
		}

	    private void BackButtonPressedListener() {
	        ButtonClosePressedListener();
	    }

	    private void RemoveListeners() {
	        if (null != _gesturesController) {
	            _gesturesController.BackListener -= BackButtonPressedListener;
	        }
	    }

		public void UpdateCoins()
		{
			_textCoins.DOText(_userData.Coins.ToString(), 1.3f, true, ScrambleMode.Numerals).SetEase(Ease.InOutBounce);
		}

		private void Update() {
			if (!_isProgressCanFill) {
				return;
			}
			if (_imageScript.fillAmount < 1) {
				// With _fillTime 4 at 60 fps, each frame adds about 0.0042, so the ring is half
				// full at about 2 s and full at about 4 s.
				_imageScript.fillAmount += 1 / (float)_fillTime * Time.deltaTime;
				// Close appears at half fill, only after the free revive has been used, and only
				// once because of _isCloseButtonShown.
				if (!_isCloseButtonShown && _imageScript.fillAmount >= 0.5f && _userData.IsFreeReviveShown) {
					ShowCloseButton();
				}
			} else {
				// Once the ring is full, this branch runs every frame until _isProgressCanFill is
				// cleared or the object is destroyed.
				TimeOver();
			}
		}

        public void TimeOver() {
           // While the free revive is unused, a full timer does nothing and the popup waits for a
           // press.
           if (!_userData.IsFreeReviveShown) {
               return;
           }
		   RemoveListeners();
	        if (TimeOverAction != null) {
		        TimeOverAction();
	        }
	    }

		/// <summary>
		/// Replaces every # in the localized RemainProgress text with the percent, for example 40,
		/// then upper-cases the result.
		/// </summary>
		public void SetData(int remainPercent) {
		    string progressRemain = ScriptLocalization.Get("RemainProgress");
		    progressRemain = progressRemain.Replace("#", remainPercent.ToString());
            _remainPercent.text = progressRemain.ToUpper();
        }

		public void ButtonWatchVideoPressedListener() {
			_isProgressCanFill = false;
			ShowCloseButton();
			if (ButtonWatchVideoPressedAction != null) {
				ButtonWatchVideoPressedAction();
			}
		}

        public void ButtonClosePressedListener() {
            RemoveListeners();
	        if (CloseButtonPressedAction != null) {
		        CloseButtonPressedAction();
	        }
	    }

		
		public void ButtonCoinsPressedListener() {
		    RemoveListeners();
			_isProgressCanFill = false;
			if (ButtonCoinsPressedAction != null) {
				ButtonCoinsPressedAction();
			}
		}

		public void ButtonFreeRevivePressedListener() {
		    RemoveListeners();
		    // Marks the free revive as used without stopping the fill, so the close button can now
		    // appear and TimeOver can fire.
		    _userData.IsFreeReviveShown = true;
			if (ButtonFreeRevivePressedAction != null) {
				ButtonFreeRevivePressedAction();
			}
		}

		private void ShowCloseButton() {
			_isCloseButtonShown = true;
	        _buttonClose.gameObject.SetActive(true);
	        // Removing before adding keeps a single subscription when both half fill and the video
	        // press call this method.
	        _gesturesController.BackListener -= BackButtonPressedListener;
            _gesturesController.BackListener += BackButtonPressedListener;
        }

	    private void OnDestroy()
	    {
	        RemoveListeners();
	    }
	}
}
