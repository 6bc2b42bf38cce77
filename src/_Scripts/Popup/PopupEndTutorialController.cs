/*
 * Closes the end-of-tutorial popup through the PopupController found in the scene.
 * CloseButtonPressedAction fires only after the hide has finished, and SetData takes no values and
 * sets nothing.
 */
using System;
using Assets._Scripts.Util;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets._Scripts.Popup
{
    public class PopupEndTutorialController : MonoBehaviour
    {
        public Action CloseButtonPressedAction;

        [SerializeField] private Button _mainButton;

        public void Start()
        {
            UIUtils.SetHighlight();
        }

        public void CloseButtonPressedListener()
        {
            // Hides whatever the current main popup is. The callback is invoked just before that
            // instance is destroyed.
            FindObjectOfType<PopupController>().HidePopup(PopupHidedWithCloseButtonPressed);
        }

        private void PopupHidedWithCloseButtonPressed()
        {
            if (null != CloseButtonPressedAction)
            {
                CloseButtonPressedAction();
            }
        }

        #region Set Data for Popup

        public void SetData()
        {
        }

        #endregion
    }
}
