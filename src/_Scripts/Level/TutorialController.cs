/*
 * On Awake and on every Restart, re-enables the colliders of all objects tagged
 * "TutorialProperties". When the game is flagged busy at start, it also asks the GameController to
 * check this tutorial.
 */
using UnityEngine;

namespace Assets._Scripts.Level {
    public class TutorialController : MonoBehaviour {

        [SerializeField] private GameObject _popup;
        [SerializeField] private Tutorial _tutorialName;
        private GameController _gameController;
        [SerializeField] private bool _isGameBusyInStart = true;

        public bool IsGameBusyInStart {
            get { return _isGameBusyInStart; }
        }

        void Awake() {
            Init();
        }

        void Init() {
            GameObject[] props = GameObject.FindGameObjectsWithTag("TutorialProperties");

            foreach (GameObject tutorialProps in props) {
                tutorialProps.GetComponent<Collider2D>().enabled = true;
            }

            // When the flag is false, the GameController is never looked up, so _gameController
            // stays null.
            if (_isGameBusyInStart == false) {
                return;
            }

            _gameController = FindObjectOfType<GameController>();
            _gameController.CheckTutorial(_tutorialName);
        }

        /// <summary>
        /// Reruns the whole Init, so CheckTutorial is called again on each restart.
        /// </summary>
        public void Restart() {
            Init();
        }

        public GameObject GetPopup() {
            return _popup;
        }

        public Tutorial GetTutorial() {
            return _tutorialName;
        }
    }
}
