/*
 * Pause popup with resume, restart and quit. Each press asks the PopupController found at that
 * moment to hide the popup, and the matching public Action runs only from the hide callback, so
 * its subscriber acts after the popup is gone.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets._Scripts.Popup {
	public class PopupPauseController : MonoBehaviour
	{
        [SerializeField]
        private Button _buttonResume;

        [SerializeField]
        private Button _buttonRestart;

        [SerializeField]
        private Button _buttonQuit;



		public Action ButtonResumePressedAction;

		public Action ButtonRestartPressedAction;

		public Action ButtonQuitPressedAction;

        public void ButtonResumePressedListener() {
		    FindObjectOfType<PopupController>().HidePopup(PopupHidedWithButtonResumePressed);
		}

		/// <summary>
		/// Runs once hiding completes. When no Action is assigned, nothing further happens.
		/// </summary>
		private void PopupHidedWithButtonResumePressed() {
			if (ButtonResumePressedAction != null) {
				ButtonResumePressedAction();
			}
		}

        public void ButtonRestartPressedListener() {
            FindObjectOfType<PopupController>().HidePopup(PopupHidedWithButtonRestartPressed);
		}

		private void PopupHidedWithButtonRestartPressed() {
			if (ButtonRestartPressedAction != null) {
				ButtonRestartPressedAction();
			}
		}

        public void ButtonQuitPressedListener() {
            FindObjectOfType<PopupController>().HidePopup(PopupHidedWithButtonQuitPressed);
		}

		private void PopupHidedWithButtonQuitPressed() {
			if (ButtonQuitPressedAction != null) {
				ButtonQuitPressedAction();
			}
		}
	}
}
