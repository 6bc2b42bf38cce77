using System;
using Assets._Scripts.Util;
using UnityEngine;

namespace Assets._Scripts.Popup
{
    public class PopupTutorialController : MonoBehaviour
    {
        public Action CloseButtonPressedAction;

        public void Start()
        {
            UIUtils.SetHighlight();
        }

        public void CloseButtonPressedListener()
        {
            FindObjectOfType<PopupController>().HidePopup(PopupHidedWithCloseButtonPressed);
        }

        private void PopupHidedWithCloseButtonPressed()
        {
            if (null != CloseButtonPressedAction)
            {
                CloseButtonPressedAction();
            }
        }
    }
}
