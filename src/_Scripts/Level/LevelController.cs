/*
 * Loads the scene for the user's last played pack and level additively. It measures the level from
 * its start and end markers and scrolls the whole level left, past a stationary player. Awake must
 * run before LoadLevel, and LoadLevel must finish before Move, PassDistance or Restart, since they
 * all use the loaded level object. Progress is measured from the level's horizontal offset and
 * shown as a clamped percentage.
 */
using System;
using System.Collections;

using Assets._Scripts.Data;
using Assets._Scripts.Player;
using Assets._Scripts.Util;

using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets._Scripts.Level {

    public class LevelController : MonoBehaviour {
        [SerializeField] private GameObject _bestDistancePoint;
        private GameObject _bestDistanceGameObject;

        private UserData _userData;
        private string _sceneName;
        private int _packId;
        private int _levelId;

        private GameObject _level;
        private LevelProperties _levelProperties;

        public float LevelStartPosition { get; private set; }

        public float LevelEndPosition { get; private set; }

        public float LevelSize { get; private set; }

        private void Awake() {
            _userData = FindObjectOfType<UserData>();
            _packId = _userData.LastPlayedPackId;
            _levelId = _userData.GetLastPlayedLevelId();
            // For example, pack 2 and level 5 give the scene name "Pack2Level5".
            _sceneName = "Pack" + _packId + "Level" + _levelId;
        }

        public IEnumerator LoadLevel() {
            // The scene of that name is unloaded before the additive load, so a copy already open
            // is not loaded a second time.
            SceneManager.UnloadScene(_sceneName);
            yield return LoadLevelSceneAsync(_sceneName);
            // The loaded scene must contain an object tagged "Level" with a LevelProperties
            // component; otherwise the next line fails on null.
            _level = GameObject.FindWithTag("Level");
            _levelProperties = _level.GetComponent<LevelProperties>();
            InitLevel();
            PlaceBestDistance();

            yield return new WaitForEndOfFrame();
        }

        private static IEnumerator LoadLevelSceneAsync(string levelName) {
            AsyncOperation operation = SceneManager.LoadSceneAsync(levelName, LoadSceneMode.Additive);
            // Yields once per frame until Unity reports the load as done.
            while (!operation.isDone) {
                yield return operation.isDone;
            }
            Debug.Log("Finished loading scene " + levelName);
        }

        private void InitLevel() {
            LevelStartPosition = _level.transform.Find("LevelStart").position.x;
            LevelEndPosition = _level.transform.Find("LevelEnd").position.x;
            // For example, start x 5 and end x 105 give a size of 100.
            LevelSize = LevelEndPosition - LevelStartPosition;
            // The level is shifted so that its x equals the negative of the configured start
            // offset.
            _level.transform.position = new Vector2(-_levelProperties.StartPosition(), _level.transform.position.y);
        }

        private void PlaceBestDistance() {
            var levelPassedDistance = _userData.GetLevelPassedDistance();

            // No marker is placed when the stored distance is effectively zero (under 0.001) or
            // when the level is already passed.
            if (Math.Abs(levelPassedDistance) < 0.001 || _userData.IsLevelPassed()) {
                return;
            }

            levelPassedDistance += LevelStartPosition;
            _bestDistanceGameObject = Instantiate(_bestDistancePoint,
                new Vector3(levelPassedDistance, _bestDistancePoint.transform.position.y,
                    _bestDistancePoint.transform.position.z), Quaternion.identity);
            // The marker is parented to the level, so it scrolls along with it.
            _bestDistanceGameObject.transform.SetParent(_level.transform);
        }

        public float PassDistance(float actorShift) {
            // The level moves into negative x, so its absolute x is the distance scrolled. For
            // example, x -30, start 5 and shift 2 give 27.
            return Math.Abs(_level.transform.position.x) - LevelStartPosition + actorShift;
        }

        public int PassDistancePercent(float actorShift) {
            // Continuing the example above, 27 / 100 * 100 gives 27. The result is clamped to
            // 1..99, so zero progress shows 1 and a full run shows 99.
            var percent = (int)((PassDistance(actorShift) / LevelSize) * 100);
            percent = Math.Max(percent, 1);
            percent = Math.Min(percent, 99);

            return percent;
        }

        public void Move(float speed) {
            // The target is only one unit to the left, so a frame moves at most one unit even when
            // speed * deltaTime is larger.
            _level.transform.position = Vector3.MoveTowards(_level.transform.position,
                _level.transform.position + Vector3.left, speed * Time.deltaTime);
        }

        public LevelProperties GetLevelProperties() {
            return _levelProperties;
        }

        /// <summary>
        /// Moves the level back to its start, replaces the best-distance marker, resets every
        /// obstacle under the object tagged "Obstacles", and re-enables and resets every object
        /// tagged "Switcher".
        /// </summary>
        public void Restart() {
            _level.transform.position = new Vector3(-_levelProperties.StartPosition(), _level.transform.position.y, _level.transform.position.z);
            Destroy(_bestDistanceGameObject);
            PlaceBestDistance();

            var obstacles = GameObject.FindWithTag("Obstacles");
            LevelItemsActivityController[] obstaclesController =
                obstacles.GetComponentsInChildren<LevelItemsActivityController>();

            foreach (LevelItemsActivityController curObstacleController in obstaclesController) {
                curObstacleController.Restart();
            }

            var switchers = GameObject.FindGameObjectsWithTag("Switcher");

            foreach (GameObject curSwitcher in switchers) {
                curSwitcher.GetComponent<Collider2D>().enabled = true;
                curSwitcher.GetComponent<StateProperties>().Restart();
            }
        }
    }
}
