/*
 * Remove-ads popup shown as a secondary popup. Close and back hide it with HideSecondaryPopup and
 * raise ActionButtonClosePressed from the hide callback. Buy raises ActionButtonBuyPressed at once
 * and leaves the popup open. The back listener stays attached from Start until back is used or the
 * object is destroyed.
 */
using System;
using Assets._Scripts.Control;
using Assets._Scripts.Util;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Assets._Scripts.Popup {
    public class PopupRemoveAdsController : MonoBehaviour {

		public Action ActionButtonClosePressed;
		
		public Action ActionButtonBuyPressed;

        private PopupController _popupController;
        private GesturesController _gesturesController;

	    private void Awake() {
            _popupController = FindObjectOfType<PopupController>();
	        _gesturesController = FindObjectOfType<GesturesController>();
        }

        private void Start() {
            UIUtils.SetHighlight();
            _gesturesController.BackListener += BackButtonPressedListener;
	    }

	    private void BackButtonPressedListener() {
	        _gesturesController.BackListener -= BackButtonPressedListener;
	        ButtonClosePressedActionListener();
	    }

        public void ButtonClosePressedActionListener() {
            // Hides only the secondary popup. The level-fail popup ignores back while a secondary
            // popup is shown, so back reaches this handler instead.
            _popupController.HideSecondaryPopup(PopupHideWithButtonClosedPressedAction);
		}

		private void PopupHideWithButtonClosedPressedAction() {
			if (ActionButtonClosePressed != null) {
				ActionButtonClosePressed();
			}
		}

        public void ButtonBuyPressedActionListener() {
	        if (ActionButtonBuyPressed != null) {
		        ActionButtonBuyPressed();
	        }
        }

	    private void OnDestroy() {
	        if (null != _gesturesController) {
	            _gesturesController.BackListener -= BackButtonPressedListener;
	        }
	    }
	}
}
