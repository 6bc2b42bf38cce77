/*
 * The music and sound buttons toggle the scene's AudioController. The close button asks
 * PopupController to hide the popup. Start selects a button for the remote highlight.
 */
using System;
using Assets._Scripts.Util;
using UnityEngine;

namespace Assets._Scripts.Popup
{
    public class PopupSettingsController : MonoBehaviour
    {
        public Action ButtonClosePressedAction;

        public void Start()
        {
            UIUtils.SetHighlight();
        }

        public void ButtonMusicPressedListener()
        {
            FindObjectOfType<AudioController>().SwitchMusicState();
        }

        public void ButtonSoundPressedListener()
        {
            FindObjectOfType<AudioController>().SwitchSoundState();
        }

        public void ButtonClosePressedListener()
        {
            // ButtonClosePressedAction is raised from the callback handed to HidePopup, and only
            // if a listener is set.
            FindObjectOfType<PopupController>().HidePopup(PopupHidedWithButtonClosePressed);
        }

        private void PopupHidedWithButtonClosePressed()
        {
            if (null != ButtonClosePressedAction)
            {
                ButtonClosePressedAction();
            }
        }
    }
}
