/*
 * Binds the cross-promo popup's close and play buttons, plus the device back gesture, to the
 * shared PopupController. Each button first hides the main popup, then invokes the matching public
 * action once the hide callback runs. The back gesture subscription is taken in Start and released
 * either on first use or in OnDestroy, so it never outlives the popup.
 */
using System;
using Assets._Scripts.Control;
using Assets._Scripts.Util;
using UnityEngine;
using UnityEngine.Events;

namespace Assets._Scripts.Popup
{
    public class PopupCrossPromoController : MonoBehaviour
    {
        private PopupController _popupController;
        private GesturesController _gesturesController;
        public Action ButtonClosePressedAction;
        public Action ButtonPlayPressedAction;

        private void Awake()
        {
            _popupController = FindObjectOfType<PopupController>();
            _gesturesController = FindObjectOfType<GesturesController>();
        }

        // Use this for initialization
        private void Start()
        {
            UIUtils.SetHighlight();
            // Subscribed in Start, after Awake has found the gestures controller.
            _gesturesController.BackListener += BackButtonPressedActionListener;
        }

        private void BackButtonPressedActionListener()
        {
            // Unsubscribes before closing, so a second back gesture during the hide tween can't
            // trigger another close.
            _gesturesController.BackListener -= BackButtonPressedActionListener;
            ButtonClosePressedListener();
        }

        public void ButtonClosePressedListener()
        {
            // The assigned action runs only after the popup's exit tween completes, via
            // PopupController.RemoveCurrentPopup.
            _popupController.HidePopup(PopupHideWithButtonClosePressedAction);
        }

        private void PopupHideWithButtonClosePressedAction()
        {
            if (ButtonClosePressedAction != null)
            {
                ButtonClosePressedAction();
            }
        }

        public void ButtonPlayPressedListener()
        {
            _popupController.HidePopup(PopupHidedWithButtonPlayPressedAction);
        }

        private void PopupHidedWithButtonPlayPressedAction()
        {
            if (ButtonPlayPressedAction != null)
            {
                ButtonPlayPressedAction();
            }
        }

        private void OnDestroy()
        {
            if (null != _gesturesController)
            {
                // Releases the subscription if the popup is destroyed without the back gesture
                // having been used.
                _gesturesController.BackListener -= BackButtonPressedActionListener;
            }
        }
    }
}
