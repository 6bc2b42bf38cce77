/*
 * Rate prompt with later and sure buttons. Each button hides the popup through PopupController and
 * raises its Action from the hide callback. The device back gesture counts as later; its listener
 * is attached in Start and detached either when back is used or in OnDestroy.
 */
using System;
using Assets._Scripts.Control;
using Assets._Scripts.Util;
using UnityEngine;

namespace Assets._Scripts.Popup {
	public class PopupRateController : MonoBehaviour {

		public Action ButtonLaterPressedAction;
		public Action ButtonSurePressedAction;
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

	    /// <summary>
	    /// Detaches first so that a second back gesture during the hide does not request another
	    /// hide.
	    /// </summary>
	    private void BackButtonPressedListener() {
	        _gesturesController.BackListener -= BackButtonPressedListener;
	        ButtonLaterPressedListener();
	    }

        public void ButtonLaterPressedListener() {
            _popupController.HidePopup(PopupHideWithButtonLaterPressedAction);
		}

		private void PopupHideWithButtonLaterPressedAction() {
			if (ButtonLaterPressedAction != null) {
				ButtonLaterPressedAction();
			}
		}

        public void ButtonSurePressedListener() {
            _popupController.HidePopup(PopupHidedWithButtonSurePressedAction);
		}

		private void PopupHidedWithButtonSurePressedAction() {
			if (ButtonSurePressedAction != null) {
				ButtonSurePressedAction();
			}
		}

	    private void OnDestroy() {
	        if (null !=_gesturesController) {
	            _gesturesController.BackListener -= BackButtonPressedListener;
	        }
	    }
	}
}
