/*
 * Pressing OK asks the scene's PopupController to hide the popup, and ButtonOkPressedAction is
 * raised from the callback given to HidePopup if a listener is set.
 */
using System;
using Assets._Scripts.Util;
using UnityEngine;

namespace Assets._Scripts.Popup
{
    public class PopupTutorialHedgehogJump : MonoBehaviour
    {
        public Action ButtonOkPressedAction;

        public void Start()
        {
            UIUtils.SetHighlight();
        }

        public void ButtonOkPressedListener()
        {
            FindObjectOfType<PopupController>().HidePopup(PopupHidedWithButtonOkPressed);
        }

        private void PopupHidedWithButtonOkPressed()
        {
            if (null != ButtonOkPressedAction)
            {
                ButtonOkPressedAction();
            }
        }
    }
}
