/*
 * Runs one level of the game scene. On Start it wires the player callbacks, loads the level and
 * applies its properties, then enables the two inputs once the loading screen hides. Jump key
 * presses, on-screen buttons and swipe taps all go through LeftButtonClick and RightButtonClick:
 * the first press starts the level, and later presses jump or switch the players unless a tutorial
 * or a state change blocks them. Player collision callbacks end the level as a win or a fail,
 * which opens win, rate, revive, cross-promo or fail popups; those popups call the public methods
 * back to restart, continue or change scene. Shared boolean flags gate what each input and
 * callback may do, and a Time.timeScale of zero is treated as a pause that the next press clears.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using Assets._Scripts.Util;
using Assets._Scripts.Data;
using Assets._Scripts.Level;
using Assets._Scripts.Control;
using Assets._Scripts.Popup;
using Assets._Scripts.Obstacles;

namespace Assets._Scripts
{
    public class GameController : MonoBehaviour {

        [SerializeField]
        private PlayerController _playerController;
        [SerializeField]
        private LevelController _levelController;
        [SerializeField]
        private Button _leftButton;
        [SerializeField]
        private Button _rightButton;
        [SerializeField]
        private GameObject _immortalButton;
        [SerializeField]
        private Canvas _canvas;

        /// <summary>
        /// Raised with the pack id and level id when the first input of an attempt starts the
        /// level.
        /// </summary>
        public Action<int, int>LevelStartAction;
        /// <summary>
        /// Raised with pack id, level id and UserDataController.MaxPercent when the exit is
        /// reached.
        /// </summary>
        public Action<int, int, int>LevelWinAction;
        /// <summary>
        /// Raised with pack id, level id and the percent of the level passed when the fail popup is
        /// shown.
        /// </summary>
        public Action<int, int, int>LevelLoseAction;

        /// <summary>
        /// While true, PlayerHitObstacleListener ignores obstacle hits. The test-mode button
        /// toggles it, and ContinuePlaying turns it on for three seconds after a revive.
        /// </summary>
        private bool _isImmortalMode;
        /// <summary>
        /// False until the first input of an attempt calls StartLevel. While false, the next jump
        /// or switch input starts the level instead of acting.
        /// </summary>
        private bool _isGameStart = false;
        /// <summary>
        /// Update scrolls the backgrounds and the level only while this is true. Tutorial stops,
        /// pauses and level completion clear it.
        /// </summary>
        private bool _isGamePlaying = false;
        /// <summary>
        /// Set while the player is changing state and after the level end is hit. While set, jump
        /// and switch input is ignored.
        /// </summary>
        private bool _isBusy = false;
        private bool _isTutorialMode = false;
        private bool _isTutorialScreenShown = false;
        /// <summary>
        /// Inputs are ignored while these are set. They are set during loading and level
        /// completion, and while the tutorial prompt is not yet answerable.
        /// </summary>
        private bool _isLeftButtonDisabled = false;
        private bool _isRightButtonDisabled = false;
        /// <summary>
        /// Allows one revive per attempt. It is set on load and on restart, and cleared by
        /// ContinuePlaying, so a second death in the same attempt goes straight to the fail popup.
        /// </summary>
        private bool _isCanCantinue;
        /// <summary>
        /// Records which button the current tutorial prompt accepts: true means right, false means
        /// left.
        /// </summary>
        private bool _isRightButtonEnabled;

        /// <summary>
        /// Lets the tutorial popup show only once per level load. ShowTutorialPopup clears it, so a
        /// restart skips the popup and starts the level directly.
        /// </summary>
        private bool _isTutorialPopupCanBeShown = false;
        /// <summary>
        /// Set by LevelResolve after the last level of the last pack, so the next scene change goes
        /// to ThankYouScene.
        /// </summary>
        private bool _isThankYouScreenCanBeShown = false;

        private GameObject _tutorialScreen;

        private int _gameSpeed;

        private UserData _userData;
        private LevelBackgroundController _bgController;
        private GesturesController _gestureController;
        private AudioController _audioController;
        private AdController _adController;
        private PopupController _popupController;
        private AnalyticsController _analyticsController;
        private RecordController _recordController;
        private LoadingScreenController _loadingScreenController;
        private ApplicationController _applicationController;
        private GeneralController _controllers;

        private bool _isPausePopupShown = false;
        private bool _isPlayer1HitBigHedgehog = false;

        /// <summary>
        /// Freezes the game only mid-level. LeftButtonClick and RightButtonClick treat a zero time
        /// scale as paused and restore it on the next press.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus && _isGamePlaying)
            {
                Time.timeScale = 0;
            }
        }

        private void Awake()
        {
            // The time scale carries over between scenes, and this class sets it to 0 or 0.3, so
            // it is reset here.
            Time.timeScale = 1;
            _userData = FindObjectOfType<UserData>();
            _gestureController = FindObjectOfType<GesturesController>();
            _controllers = FindObjectOfType<GeneralController>();
            _audioController = FindObjectOfType<AudioController>();
            _adController = FindObjectOfType<AdController>();
            _analyticsController = FindObjectOfType<AnalyticsController>();
            _recordController = FindObjectOfType<RecordController>();
            _loadingScreenController = FindObjectOfType<LoadingScreenController>();
            _applicationController = FindObjectOfType<ApplicationController>();
            _popupController = FindObjectOfType<PopupController>();
            // Gives these controllers a back-reference so their popups and events can call the
            // public methods here.
            _popupController.GameController = this;
            _analyticsController.GameController = this;
        }

        /// <summary>
        /// Runs as a coroutine so both inputs stay disabled while the level loads.
        /// LevelLoadComplete re-enables them when the loading screen hides.
        /// </summary>
        private IEnumerator Start()
        {
            AddListeners();
            _isLeftButtonDisabled = true;
            _isRightButtonDisabled = true;
            if (_applicationController.IsTestMode())
            {
                _immortalButton.gameObject.SetActive(true);
            }
            // Keeps the visible world width fixed at 2 × 9.8 units on any screen, because
            // half-width = size × width / height = 9.8. For a 1080×1920 screen the size is about
            // 17.42.
            Camera.main.orthographicSize = 9.8f * Screen.height / Screen.width;
            yield return _levelController.LoadLevel();
            LevelLoadComplete();
            _audioController.PlayIngameMusic();
        }

        private void Update()
        {
            // The jump key is checked before the playing gate. This lets the key start a level or
            // clear a pause while nothing moves.
            if (Input.GetButtonDown("Jump"))
            {
                LeftButtonClick();
            }
            if (!_isGamePlaying)
            {
                return;
            }
            _bgController.MoveBackgrounds();
            _levelController.Move(_gameSpeed);
        }

        /// <summary>
        /// Subscribed to the gesture back event. A death is counted only when the attempt had
        /// started, and an open popup is hidden before leaving, so GoToNextScene can pick
        /// ThankYouScene.
        /// </summary>
        private void CheckBackButtonClick()
        {
            Time.timeScale = 1;
            _recordController.StopRecording();
            _isGamePlaying = false;
            if (_playerController != null)
            {
                _playerController.StopAnimation();
            }
            if (_isGameStart)
            {
                _userData.IncrementLevelDieCount();
            }
            if (_popupController.IsPopupShown())
            {
                _popupController.HidePopup(GoToNextScene);
            }
            else
            {
                LoadIntroScene();
            }
        }

        /// <summary>
        /// Uses assignment, so calling this again replaces the handlers instead of stacking them.
        /// LevelFailAnimationCompleteAction is cleared only by its own listener.
        /// </summary>
        private void AddListeners()
        {
            _playerController.PlayerHitObstacleAction = PlayerHitObstacleListener;
            _playerController.PlayerHitExitAction = PlayerHitExitListener;
            _playerController.PlayerHitLevelEndAction = PlayerHitLevelEndListener;
            _playerController.PlayerHitTutorialPropertiesAction = PlayerHitTutorialActionListener;
            _playerController.PlayerHitTutorialPlayerStopLineAction = PlayerHitTutorialPlayerStopLineActionListener;
            _playerController.PlayerHitTutorialEndAction = PlayerHitTutorialEndActionListener;
            _playerController.LevelFailAnimationCompleteAction = LevelFailedAnimationCompleteListener;
            _playerController.PlayerStateChangeStartAction = PlayerStateChangeStartActionListener;
            _playerController.PlayerStateChangeEndAction = PlayerStateChangeEndActionListener;
        }

        /// <summary>
        /// Called before popups and scene changes so that later collisions cannot rerun the win or
        /// fail path. It also detaches the back and swipe handlers when a gesture controller
        /// exists.
        /// </summary>
        private void RemovePlayersListeners()
        {
            if (null != _gestureController)
            {
                _gestureController.SwipeListener -= SwipeListener;
                _gestureController.BackListener -= CheckBackButtonClick;
            }
            _playerController.PlayerHitObstacleAction -= PlayerHitObstacleListener;
            _playerController.PlayerHitExitAction -= PlayerHitExitListener;
            _playerController.PlayerHitLevelEndAction -= PlayerHitLevelEndListener;
            _playerController.PlayerHitTutorialPropertiesAction -= PlayerHitTutorialActionListener;
            _playerController.PlayerHitTutorialPlayerStopLineAction -= PlayerHitTutorialPlayerStopLineActionListener;
            _playerController.PlayerHitTutorialEndAction -= PlayerHitTutorialEndActionListener;
            _playerController.PlayerStateChangeStartAction -= PlayerStateChangeStartActionListener;
            _playerController.PlayerStateChangeEndAction -= PlayerStateChangeEndActionListener;
        }

        public void GoToNextScene()
        {
            if (_isThankYouScreenCanBeShown)
            {
                ShowThankYouScene();
                return;
            }
            LoadIntroScene();
        }

        /// <summary>
        /// Resets the per-attempt flags, including the revive allowance, then rebuilds the level
        /// behind the loading screen through ReInitParamas.
        /// </summary>
        public void RestartLevel()
        {
            Time.timeScale = 1;
            _recordController.StopRecording();
            _isGameStart = false;
            _isBusy = false;
            _isPausePopupShown = false;
            _isCanCantinue = true;
            _isPlayer1HitBigHedgehog = false;
            _popupController.HidePopup(null);
            _loadingScreenController.Show(ReInitParamas);
        }

        /// <summary>
        /// Resets the player to the level's starting state. The gravity argument is the negation of
        /// IsReverseGravity, so a reverse-gravity level passes false.
        /// </summary>
        private void ReInitParamas()
        {
            LevelProperties levelProperties = _levelController.GetLevelProperties();
            _playerController.Restart(levelProperties.GetPlayerState(), (!levelProperties.IsReverseGravity()));
            _playerController.IsJumpEnabled = levelProperties.IsJumpEnabled();
            _playerController.SetState(levelProperties.GetPlayerState(), !levelProperties.IsReverseGravity(), false);
            if (null != _gestureController)
            {
                // Back presses are ignored until the loading screen hides. The handler is removed
                // before it is added so it is attached exactly once.
                _gestureController.BackListener -= CheckBackButtonClick;
            }
            AddListeners();
            _bgController.Restart();
            _rightButton.gameObject.SetActive(true);
            _leftButton.gameObject.SetActive(true);
            _levelController.Restart();
            TutorialController tutorialController = FindObjectOfType<TutorialController>();
            if (null != tutorialController)
            {
                tutorialController.Restart();
            }
            // Input is re-enabled only after the loading screen is gone. In tutorial mode
            // StartTutorial immediately disables it again.
            _loadingScreenController.Hide(()=> {
                if (null != _gestureController)
                {
                    _gestureController.BackListener -= CheckBackButtonClick;
                    _gestureController.BackListener += CheckBackButtonClick;
                }
                _isLeftButtonDisabled = false;
                _isRightButtonDisabled = false;
                if (_isTutorialMode)
                {
                    StartTutorial();
                }
            });
        }

        public void LoadIntroScene()
        {
            RemovePlayersListeners();
            _loadingScreenController.Show(()=> {
                SceneManager.LoadSceneAsync("IntroScene");
            });
        }

        private void ShowThankYouScene()
        {
            SceneManager.LoadSceneAsync("ThankYouScene");
        }

        /// <summary>
        /// Goes to the intro scene when the current level is the last one (after advancing the
        /// pack) or when the next level is locked. Otherwise it stores the next level and reloads
        /// GameScene. For example, after level 5 of a pack with more levels, level 6 is saved as
        /// last played and shown on the loading screen.
        /// </summary>
        public void LoadNextScene()
        {
            if (_isThankYouScreenCanBeShown)
            {
                ShowThankYouScene();
                return;
            }
            int nextLevel = GetNextLevel();
            if (_userData.IsLastLevel() || nextLevel == -1)
            {
                _userData.GotoNextPack();
                LoadIntroScene();
            }
            else if (!_userData.IsLevelUnlocked(nextLevel))
            {
                LoadIntroScene();
            }
            else
            {
                _userData.SetLastPlayedLevel(nextLevel);
                RemovePlayersListeners();
                _loadingScreenController.ShowWithText(nextLevel, () =>
                {
                    SceneManager.LoadSceneAsync("GameScene");
                });
            }
        }

        /// <summary>
        /// Returns the last played level id plus one, or -1 when UserData reports that id as the
        /// last level.
        /// </summary>
        private int GetNextLevel()
        {
            int nextLevel = _userData.GetLastPlayedLevelId();
            if (!_userData.IsLastLevel(nextLevel))
            {
                return ++nextLevel;
            }
            return -1;
        }

        public void ImmortalButtonPressHandler()
        {
            _isImmortalMode = !_isImmortalMode;
        }

        public void LeftButtonClick()
        {
            // While time is frozen, the first press only resumes play. The float is compared
            // against a small tolerance rather than exact zero.
            if (Math.Abs(Time.timeScale) < 0.00001)
            {
                Time.timeScale = 1;
                return;
            }
            if (_isLeftButtonDisabled)
            {
                return;
            }
            // While a tutorial prompt is shown, the press answers the prompt, which also performs
            // the jump, instead of going through JumpPlayers.
            if (_isTutorialScreenShown)
            {
                HideTutorial(true);
            }
            else
            {
                JumpPlayers();
            }
        }
        public void RightButtonClick()
        {
            // Mirrors LeftButtonClick: a zero time scale is resumed first, and a shown prompt is
            // answered with a switch.
            if (Math.Abs(Time.timeScale) < 0.00001)
            {
                Time.timeScale = 1;
                return;
            }
            if (_isRightButtonDisabled)
            {
                return;
            }
            if (_isTutorialScreenShown)
            {
                HideTutorial(false);
            }
            else
            {
                SwitchPlayer();
            }
        }

        /// <summary>
        /// The first input of an attempt only starts the level. After that, switching is refused
        /// during tutorial mode or while a state change is running.
        /// </summary>
        private void SwitchPlayer()
        {
            if (!_isGameStart)
            {
                StartLevel();
                return;
            }
            if (_isTutorialMode ||_isBusy)
            {
                return;
            }
            _playerController.SwitchPlayers();
        }
        /// <summary>
        /// Uses the same gating as SwitchPlayer, but ends in a jump.
        /// </summary>
        private void JumpPlayers()
        {
            if (!_isGameStart)
            {
                StartLevel();
                return;
            }
            if (_isTutorialMode ||_isBusy)
            {
                return;
            }
            _playerController.JumpPlayers();
        }

        private void ShowPopupRate()
        {
            _popupController.ShowPopupRate();
        }

        private void PlayerHitTutorialActionListener(GameObject tutorialScreen, bool isRightButtonEnabled)
        {
            if (_isTutorialMode)
            {
                ShowTutorial(tutorialScreen, isRightButtonEnabled);
            }
        }

        /// <summary>
        /// Slows the game to 0.3 speed and places the prompt under the canvas at sibling index 0,
        /// so it is drawn behind the other canvas children. Invoke uses scaled time: 0.3 × 0.7 =
        /// 0.21 game seconds, which is about 0.7 real seconds before the prompt can be answered.
        /// </summary>
        private void ShowTutorial(GameObject tutorialScreen, bool isRightButtonEnabled)
        {
            _isTutorialScreenShown = true;
            Time.timeScale = 0.3f;
            _isLeftButtonDisabled = true;
            _isRightButtonDisabled = true;
            _isRightButtonEnabled = isRightButtonEnabled;
            _tutorialScreen = Instantiate(tutorialScreen);
            _tutorialScreen.transform.SetParent(_canvas.transform, false);
            _tutorialScreen.transform.SetSiblingIndex(0);
            Invoke("EnableButtonForTutorial", Time.timeScale*0.7f);
        }

        /// <summary>
        /// Enables only the button the prompt asks for. With the right button prompted, left stays
        /// disabled and right is enabled; otherwise it is the reverse.
        /// </summary>
        private void EnableButtonForTutorial()
        {
            _isLeftButtonDisabled = _isRightButtonEnabled;
            _isRightButtonDisabled = !_isRightButtonEnabled;
        }

        /// <summary>
        /// Calls the player controller directly, so the prompted action runs even though tutorial
        /// mode blocks JumpPlayers and SwitchPlayer. The prompt object is deactivated, not
        /// destroyed.
        /// </summary>
        private void HideTutorial(bool isLeftButton)
        {
            _isGamePlaying = true;
            Time.timeScale = 1;
            _playerController.PlayIdleAnimation();
            if (isLeftButton)
            {
                _playerController.JumpPlayers();
            }
            else
            {
                _playerController.SwitchPlayers();
            }
            _tutorialScreen.SetActive(false);
            _isLeftButtonDisabled = false;
            _isRightButtonDisabled = false;
            _isTutorialScreenShown = false;
        }

        private void CheckPlatinumAcheivments()
        {
            _controllers.Achievements.UnlockPlatinumAchievement();
        }

        private void PlayerHitObstacleListener(GameObject player, GameObject obstacle)
        {
            if (_isImmortalMode)
            {
                return;
            }
            RemovePlayersListeners();
            LevelFail(player, obstacle);
        }

        private void PlayerHitExitListener()
        {
            RemovePlayersListeners();
            _recordController.StopRecording();
            LevelResolve();
            if (_popupController.IsRatePopupCanShown())
            {
                ShowPopupRate();
            }
            else
            {
                ShowPopupWin();
            }
        }

        /// <summary>
        /// Detaches only the level-end and state-change handlers. This keeps _isBusy true, blocking
        /// input while the exit and obstacle handlers stay live.
        /// </summary>
        private void PlayerHitLevelEndListener()
        {
            _playerController.PlayerHitLevelEndAction -= PlayerHitLevelEndListener;
            _playerController.PlayerStateChangeStartAction -= PlayerStateChangeStartActionListener;
            _playerController.PlayerStateChangeEndAction -= PlayerStateChangeEndActionListener;

            _isBusy = true;
            _playerController.SetLevelEndState();
        }

        /// <summary>
        /// Stops the run at the stop line only while a prompt is on screen, so the players wait for
        /// the answer.
        /// </summary>
        private void PlayerHitTutorialPlayerStopLineActionListener()
        {
            if (!_isTutorialMode || !_isTutorialScreenShown)
            {
                return;
            }
            _isGamePlaying = false;
            _playerController.StopAnimation();
        }

        public void CheckTutorial(Tutorial tutorialName)
        {
            // Tutorial mode applies only to an unpassed level on its first two attempts (attempt
            // count 0 or 1). StartLevel increments that count.
            if (!_userData.IsLevelPassed() && _userData.GetLevelAttemptCount() < 2)
            {
                _isTutorialMode = true;
                _isTutorialPopupCanBeShown = true;
            }
        }

        private void ShowTutorialPopup()
        {
            _isTutorialPopupCanBeShown = false;
            _popupController.ShowPopupTutorial();
        }

        /// <summary>
        /// Re-enables input, then resumes movement if the attempt has started. Otherwise it starts
        /// the level through SwitchPlayer, which sees _isGameStart is false.
        /// </summary>
        public void ContinueTutorial()
        {
            _isLeftButtonDisabled = false;
            _isRightButtonDisabled = false;
            if (_isGameStart)
            {
                StartMove();
            }
            else
            {
                SwitchPlayer();
            }
        }

        /// <summary>
        /// Leaves tutorial mode and restores normal speed while the end popup is shown.
        /// ContinuePlayingAfterTutorialPopupEndClose restarts movement.
        /// </summary>
        private void PlayerHitTutorialEndActionListener(Tutorial tutorialName)
        {
            if (!_isTutorialMode)
            {
                return;
            }
            _popupController.ShowPopupTutorialEnd();
            _isGamePlaying = false;
            _playerController.StopAnimation();
            _isTutorialMode = false;
            Time.timeScale = 1;
        }

        public void ContinuePlayingAfterTutorialPopupEndClose()
        {
            _isGamePlaying = true;
            _playerController.PlayIdleAnimation();
        }

        private void PlayerStateChangeStartActionListener()
        {
            _isBusy = true;
        }
        private void PlayerStateChangeEndActionListener()
        {
            _isBusy = false;
        }

        /// <summary>
        /// Picks one popup in priority order: the hedgehog-jump tip, then revive, then cross-promo,
        /// then level failed. Revive needs the popup enabled, no revive yet this attempt, a level
        /// id above 1, and either coins or an available video.
        /// </summary>
        private void LevelFailedAnimationCompleteListener()
        {
            _playerController.LevelFailAnimationCompleteAction -= LevelFailedAnimationCompleteListener;
            _recordController.StopRecording();
            if (_isPlayer1HitBigHedgehog && _popupController.IsPopupTutorialHedgehogJumpCanBeShown())
            {
                _popupController.ShowPopupTutorialHedgehogJump();
            }
            else if (_applicationController.IsPopupReviveAvailable() && _isCanCantinue && 1<_userData.GetLastPlayedLevelId() && (_applicationController.IsCoinsAvailable() || (!_applicationController.IsCoinsAvailable() && _adController.IsVideoAvailable())))
            {
                ShowPopupRevive();
            }
            else if (_popupController.IsCrossPromoPopupCanShown())
            {
                _popupController.ShowPopupCrossPromo();
            }
            else
            {
                ShowPopupLevelFailed();
            }
        }

        public void ShowPopupRevive()
        {
            RemovePlayersListeners();
            // Remaining percent is MaxPercent minus the passed percent. With a MaxPercent of 100
            // and 70 passed, the popup gets 30.
            int passDistancePercent = _levelController.PassDistancePercent(_playerController.ActorHitedObsyacleLocalPosition);
            int remainingPercentForWin = UserDataController.MaxPercent - passDistancePercent;
            _popupController.ShowPopupRevive(remainingPercentForWin);
        }

        public void ShowPopupLevelFailed()
        {
            RemovePlayersListeners();
            int passDistancePercent = _levelController.PassDistancePercent(_playerController.ActorHitedObsyacleLocalPosition);
            // The popup gets the attempt count before the death count is incremented. The ad call
            // is told whether a revive would have been allowed on this level.
            _popupController.ShowPopupLevelFailed(passDistancePercent, _userData.GetLevelAttemptCount());
            _userData.IncrementLevelDieCount();
            if (LevelLoseAction != null)
            {
                LevelLoseAction(_userData.LastPlayedPackId, _userData.GetLastPlayedLevelId(), _levelController.PassDistancePercent(_playerController.ActorHitedObsyacleLocalPosition));
            }
            _adController.ShowAd(_isCanCantinue && 1 < _userData.GetLastPlayedLevelId());
        }

        private void LevelFail(GameObject player, GameObject obstacle)
        {
            HedgehogObstacleCantroller hedgehog = obstacle.GetComponent<HedgehogObstacleCantroller>();
            // Only a hit by the Actor1-tagged player on an obstacle with a hedgehog component sets
            // the flag that LevelFailedAnimationCompleteListener checks for the hedgehog-jump tip.
            if (player.CompareTag("Actor1") && null != hedgehog)
            {
                _isPlayer1HitBigHedgehog = true;
            }
            _userData.SetLevelPassedDistancePercent(_userData.GetLastPlayedLevelId(), _levelController.PassDistancePercent(_playerController.ActorHitedObsyacleLocalPosition), _levelController.PassDistance(_playerController.ActorHitedObsyacleLocalPosition));

            _playerController.LevelFailed();
            LevelComplete();
        }

        /// <summary>
        /// The thank-you flag is set only for the last level of the last pack. The stored progress
        /// is MaxPercent, with the full LevelSize as the distance.
        /// </summary>
        private void LevelResolve()
        {
            _isThankYouScreenCanBeShown = _userData.IsLastPack() && _userData.IsLastLevel();
            _userData.SetLevelPassedDistancePercent(_userData.GetLastPlayedLevelId(), UserDataController.MaxPercent, _levelController.LevelSize);
            _playerController.LevelResolved();
            if (LevelWinAction != null)
            {
                LevelWinAction(_userData.LastPlayedPackId, _userData.GetLastPlayedLevelId(), UserDataController.MaxPercent);
            }
            LevelComplete();
            _playerController.StopAnimation();
        }

        public void ShowPopupWin()
        {
            _popupController.ShowPopupLevelWin(_userData.GetLevelAttemptCount());
        }

        /// <summary>
        /// Shared by win and fail. It hides and disables both buttons, stops scrolling, adds this
        /// attempt's switch, jump and air-switch counts to the user data, then checks the platinum
        /// achievement.
        /// </summary>
        private void LevelComplete()
        {
            _rightButton.gameObject.SetActive(false);
            _leftButton.gameObject.SetActive(false);
            _isLeftButtonDisabled = true;
            _isRightButtonDisabled = true;
            _isGamePlaying = false;
            _userData.IncreaseSwitchCount(_playerController.SwitchCount);
            _userData.IncreaseJumpCount(_playerController.JumpCount);
            _userData.IncreaseAirSwitchCount(_playerController.AirSwitchCount);
            CheckPlatinumAcheivments();
        }

        private void LevelLoadComplete()
        {
            // Clears any pending EnableButtonForTutorial or StopPlayerBlinking call left over from
            // before.
            CancelInvoke();
            _isCanCantinue = true;
            LevelProperties levelProperties = _levelController.GetLevelProperties();
            _playerController.IsJumpEnabled = levelProperties.IsJumpEnabled();
            _playerController.SetState(levelProperties.GetPlayerState(), !levelProperties.IsReverseGravity(), false);

            _gameSpeed = levelProperties.GetSpeed();
            Camera.main.backgroundColor = levelProperties.GetCameraBackgroundColor();
            // The background controller is found only here. Update touches it only while playing,
            // which starts after this runs.
            _bgController = FindObjectOfType<LevelBackgroundController>();
            _bgController.SetSpeed(_gameSpeed);
            _popupController.HidePopup(null);
            _loadingScreenController.Hide(()=>{
                if (null != _gestureController)
                {
                    _gestureController.BackListener -= CheckBackButtonClick;
                    _gestureController.BackListener += CheckBackButtonClick;
                }
                _isLeftButtonDisabled = false;
                _isRightButtonDisabled = false;
                if (_isTutorialMode)
                {
                    StartTutorial();
                }
            });
        }
        
        /// <summary>
        /// Input stays disabled while the popup is open, and ContinueTutorial re-enables it.
        /// Without the popup, the level starts at once through SwitchPlayer.
        /// </summary>
        private void StartTutorial()
        {
            _isLeftButtonDisabled = true;
            _isRightButtonDisabled = true;
            if (_isTutorialPopupCanBeShown)
            {
                ShowTutorialPopup();
            }
            else
            {
                SwitchPlayer();
            }
        }

        /// <summary>
        /// Counts the attempt before raising LevelStartAction, so listeners and later popups see
        /// the new count.
        /// </summary>
        private void StartLevel()
        {
            _userData.IncrementPlayedLevelAttemptCount();
            _isGameStart = true;
            StartMove();
            if (LevelStartAction != null)
            {
                LevelStartAction(_userData.LastPlayedPackId, _userData.GetLastPlayedLevelId());
            }
        }
        private void StartMove()
        {
            _isGamePlaying = true;
            _playerController.PlayIdleAnimation();
            _recordController.StartRecording();
        }

        /// <summary>
        /// A tap maps to the right button and the four directional swipes are ignored. Any other
        /// direction value falls through to the left button.
        /// </summary>
        public void SwipeListener(SwipeDirection direction)
        {
            switch (direction)
            {
                case SwipeDirection.Tap:
                    RightButtonClick();
                    break;
                case SwipeDirection.Down:
                    break;
                case SwipeDirection.Up:
                    break;
                case SwipeDirection.Left:
                    break;
                case SwipeDirection.Right:
                    break;
                default:
                    LeftButtonClick();
                    break;
            }
        }

        /// <summary>
        /// Movement stops only if it was running, but the jump is paused and the popup shown in
        /// every case.
        /// </summary>
        public void PauseGame()
        {
            if (_isGamePlaying)
            {
                _isGamePlaying = false;
                _playerController.StopAnimation();
            }
            _playerController.PauseJump();
            _popupController.ShowPopupPause();
            _isPausePopupShown = true;
        }

        /// <summary>
        /// Sets playing to true unconditionally, even if the level had not started before the
        /// pause.
        /// </summary>
        public void UnPauseGame()
        {
            _isGamePlaying = true;
            _isPausePopupShown = false;
            _playerController.UnPause();
        }

        /// <summary>
        /// Handlers are assigned, not added, so only this class's listeners receive the result.
        /// Without a video, the fail popup is shown directly.
        /// </summary>
        public void ShowHeyzapRewardVideo()
        {
            if (_adController.IsVideoAvailable())
            {
                _adController.RewardedVideoWatchedAction = RewardedVideoWatchedActionListener;
                _adController.RewardedVideoWatchedFailedAction = RewardedVideoWatchedFailActionListener;
                _adController.RewardedVideoNotWatchedAction = RewardedVideoNotWatchedActionListener;
                _adController.ShowRewardedVideo();
            }
            else
            {
                ShowPopupLevelFailed();
            }
        }

        private void RemoveReviveVideoListeners()
        {
            _adController.RewardedVideoWatchedAction -= RewardedVideoWatchedActionListener;
            _adController.RewardedVideoNotWatchedAction -= RewardedVideoNotWatchedActionListener;
            _adController.RewardedVideoWatchedFailedAction -= RewardedVideoWatchedFailActionListener;
        }

        private void RewardedVideoWatchedActionListener()
        {
            RemovePlayersListeners();
            _analyticsController.SendVideoWatchedEvent(_userData.LastPlayedPackId, _userData.GetLastPlayedLevelId());
            ContinuePlaying();
        }

        private void RewardedVideoWatchedFailActionListener()
        {
            RemovePlayersListeners();
            // Shows a native dialog and then falls back to the fail popup.
            AndroidDialog.Create("Oops...","Something Went Wrong.","OK","");
            ShowPopupLevelFailed();
        }

        private void RewardedVideoNotWatchedActionListener()
        {
            RemovePlayersListeners();
            ShowPopupLevelFailed();
        }

        /// <summary>
        /// Revives the player. Listeners are removed and re-added so each is attached once. The
        /// revive allowance is used up, and the player is immortal for 3 × timeScale = 3 seconds
        /// (the scale was just set to 1) until StopPlayerBlinking runs.
        /// </summary>
        public void ContinuePlaying()
        {
            RemovePlayersListeners();
            Time.timeScale = 1;
            _popupController.HidePopup(null);
            if (null != _gestureController)
            {
                _gestureController.BackListener -= CheckBackButtonClick;
                _gestureController.BackListener += CheckBackButtonClick;
            }
            AddListeners();
            _isCanCantinue = false;
            _isBusy = false;
            _isPlayer1HitBigHedgehog = false;
            _isGamePlaying = true;
            _playerController.ContinuePlaying();
            _rightButton.gameObject.SetActive(true);
            _leftButton.gameObject.SetActive(true);
            _isLeftButtonDisabled = false;
            _isRightButtonDisabled = false;
            _isImmortalMode = true;
            _recordController.StartRecording();
            Invoke("StopPlayerBlinking", 3*Time.timeScale);
        }

        /// <summary>
        /// Ends the post-revive immortality window and stops the blinking animation.
        /// </summary>
        private void StopPlayerBlinking()
        {
            _isImmortalMode = false;
            _playerController.StopBlinkingAnimation();
        }
    }
}
