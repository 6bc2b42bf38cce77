/*
 * Both actors are driven as one player through shared flags. _isJumping and _isSwitching block a
 * second jump or swap until the running tweens or animation callbacks finish, and ResetActors
 * clears them along with the counts. Trigger hits pass through _isRunOver and _hitTriggers, then
 * go by tag to the public actions, except Switcher hits, which call SetState here. Awake must run
 * first: the start positions it stores give every ground y and the x that Restart uses.
 */
using System;
using System.Collections.Generic;
using Assets._Scripts.Level;
using Assets._Scripts.Player;
using Assets._Scripts.Player.Actor;
using DG.Tweening;
using UnityEngine;

namespace Assets._Scripts
{
    /// <summary>
    /// The two actors. They stand in a row (their local x differ) on the ground at their start local
    /// y; with reverse gravity they are mirrored about this object's local y = 0 and turned upside
    /// down. A jump moves both up by _jumpHeight and back; a switch swaps their x. Trigger hits come
    /// from ActorController and are told apart by the other object's tag.
    /// </summary>
    public class PlayerController : MonoBehaviour
    {
        [SerializeField] private ActorController _actor1;
        [SerializeField] private ActorController _actor2;
        /// <summary>
        /// Added to the ground y at a jump's top: with ground y 1 the actor rises to 4.5, or to
        /// -4.5 with reverse gravity.
        /// </summary>
        [SerializeField] private float _jumpHeight = 3.5f;
        /// <summary>
        /// Length of a whole jump, split evenly: 0.35 s up and 0.35 s down.
        /// </summary>
        [SerializeField] private float _jumpDuration = 0.7f;

        public Action<GameObject, GameObject> PlayerHitObstacleAction;
        public Action PlayerHitExitAction;
        public Action PlayerHitLevelEndAction;
        public Action<GameObject, bool> PlayerHitTutorialPropertiesAction;
        public Action PlayerHitTutorialPlayerStopLineAction;
        public Action<Tutorial> PlayerHitTutorialEndAction;
        public Action LevelFailAnimationCompleteAction;
        public Action PlayerStateChangeStartAction;
        public Action PlayerStateChangeEndAction;

        /// <summary>
        /// Only JumpPlayers checks this; switching and state changes are not gated by it.
        /// </summary>
        public bool IsJumpEnabled;

        private ActorAnimationController _actor1Animation;
        private ActorAnimationController _actor2Animation;
        private Vector3 _actor1Start;
        private Vector3 _actor2Start;
        private AudioController _audioController;
        private Mode _mode;
        private bool _isNormalGravity = true;
        private bool _isJumping;
        private bool _isSwitching;
        /// <summary>
        /// Set by LevelFailed and LevelResolved and cleared by ResetActors; while it is set,
        /// ActorTriggerEnter drops every hit without recording it.
        /// </summary>
        private bool _isRunOver;
        // Triggers already hit in this run, so a trigger both actors pass counts once.
        private readonly HashSet<Collider2D> _hitTriggers = new HashSet<Collider2D>();

        public int JumpCount { get; private set; }

        public int SwitchCount { get; private set; }

        public int AirSwitchCount { get; private set; }

        /// <summary>
        /// Local x of the actor that last touched an obstacle, set just before
        /// PlayerHitObstacleAction is raised so listeners can read it.
        /// </summary>
        public float ActorHitedObsyacleLocalPosition { get; private set; }

        private void Awake()
        {
            // An AudioController must be in the scene by now, since JumpPlayers, SwitchPlayers and
            // LevelFailed call it with no null check.
            _audioController = FindObjectOfType<AudioController>();
            _actor1Animation = _actor1.GetComponent<ActorAnimationController>();
            _actor2Animation = _actor2.GetComponent<ActorAnimationController>();
            // Taken before any state change, so y is the normal-gravity ground height that Sign()
            // later mirrors.
            _actor1Start = _actor1.transform.localPosition;
            _actor2Start = _actor2.transform.localPosition;
        }

        public void ActorTriggerEnter(ActorController actor, Collider2D other)
        {
            // The run-over check comes first, so a hit while the run is over is not added and can
            // still count after a reset. Add gives false for a collider already hit, so a trigger
            // both actors touch fires once. Only Restart clears the set, so after ContinuePlaying
            // earlier triggers stay ignored.
            if (_isRunOver || !_hitTriggers.Add(other))
            {
                return;
            }
            // The first matching tag wins, and a collider with none of these tags is still
            // recorded in _hitTriggers.
            GameObject hit = other.gameObject;
            if (hit.CompareTag("Obstacle"))
            {
                ActorHitedObsyacleLocalPosition = actor.transform.localPosition.x;
                if (PlayerHitObstacleAction != null)
                {
                    PlayerHitObstacleAction(actor.gameObject, hit);
                }
            }
            else if (hit.CompareTag("Exit"))
            {
                if (PlayerHitExitAction != null)
                {
                    PlayerHitExitAction();
                }
            }
            else if (hit.CompareTag("LevelEnd"))
            {
                if (PlayerHitLevelEndAction != null)
                {
                    PlayerHitLevelEndAction();
                }
            }
            else if (hit.CompareTag("TutorialStopLine"))
            {
                if (PlayerHitTutorialPlayerStopLineAction != null)
                {
                    PlayerHitTutorialPlayerStopLineAction();
                }
            }
            else if (hit.CompareTag("TutorialEnd"))
            {
                if (PlayerHitTutorialEndAction != null)
                {
                    // The scene's TutorialController is looked up only when a listener is set, and
                    // must exist then.
                    PlayerHitTutorialEndAction(FindObjectOfType<TutorialController>().GetTutorial());
                }
            }
            else if (hit.CompareTag("TutorialProperties"))
            {
                // Disabling the collider keeps this trigger from firing again, even after Restart
                // clears _hitTriggers.
                other.enabled = false;
                TutorialProperties properties = hit.GetComponent<TutorialProperties>();
                if (PlayerHitTutorialPropertiesAction != null)
                {
                    PlayerHitTutorialPropertiesAction(properties.TutorialPrefab, properties.IsRightButtonEnabled);
                }
            }
            else if (hit.CompareTag("Switcher"))
            {
                other.enabled = false;
                StateProperties state = hit.GetComponent<StateProperties>();
                // The flag is inverted here: a reverse-gravity Switcher gives isNormalGravity
                // false. The change is animated.
                SetState(state.GetPlayerState(), !state.IsReverseGravity(), true);
            }
        }

        public void JumpPlayers()
        {
            if (!IsJumpEnabled || _isJumping)
            {
                return;
            }
            _isJumping = true;
            // Counted only for a jump that actually starts; presses during a jump return above.
            JumpCount++;
            _audioController.PlayJumpSound();
            Jump(_actor1, _actor1Animation, _actor1Start.y);
            Jump(_actor2, _actor2Animation, _actor2Start.y);
        }

        private void Jump(ActorController actor, ActorAnimationController animation, float groundY)
        {
            animation.SetJumpingAnimation(_mode == Mode.Juggler);
            // Two chained tweens, each half the duration, go up to the top and back to the ground.
            // Sign() is read as each tween starts. With ground y -2 and normal gravity the actor
            // goes to 1.5 and back to -2; with reverse gravity it goes to -1.5 and back to 2. Each
            // actor's landing calls Land, so it runs twice per jump.
            actor.transform.DOLocalMoveY(Sign() * (groundY + _jumpHeight), _jumpDuration / 2).OnComplete(() =>
                actor.transform.DOLocalMoveY(Sign() * groundY, _jumpDuration / 2).OnComplete(Land));
        }

        private void Land()
        {
            // Land is reached from both actors' tweens and from SetState, and only the first call
            // after a jump starts does anything.
            if (!_isJumping)
            {
                return;
            }
            // Cleared before PlayIdleAnimation, which reads _isJumping to turn the grass animation
            // back on.
            _isJumping = false;
            PlayIdleAnimation();
        }

        public void SwitchPlayers()
        {
            if (_isSwitching)
            {
                return;
            }
            _isSwitching = true;
            SwitchCount++;
            // A switch made during a jump also counts as an air switch.
            if (_isJumping)
            {
                AirSwitchCount++;
            }
            _audioController.PlaySwipeSound();
            _actor1Animation.PlaySwitchStartAnimation();
            // The swap waits for actor2's start animation to finish, then trades the two x values
            // through a temporary. SetX keeps y, so a running jump goes on.
            _actor2Animation.PlaySwitchStartAnimation(() =>
            {
                float x = _actor1.transform.localPosition.x;
                SetX(_actor1, _actor2.transform.localPosition.x);
                SetX(_actor2, x);
                _actor1Animation.PlaySwitchEndAnimation();
                // Another switch is accepted only after actor2's end animation calls back. If that
                // never happens, only ResetActors unblocks switching.
                _actor2Animation.PlaySwitchEndAnimation(() => _isSwitching = false);
            });
        }

        private static void SetX(ActorController actor, float x)
        {
            Vector3 position = actor.transform.localPosition;
            actor.transform.localPosition = new Vector3(x, position.y, position.z);
        }

        public void SetState(Mode mode, bool isNormalGravity, bool animated)
        {
            // Applies at once: both actors keep their x but go to their ground y for the new
            // gravity. Place kills their tweens, so a jump's Land callbacks never come, and Land
            // is called here instead.
            if (!animated)
            {
                _mode = mode;
                _isNormalGravity = isNormalGravity;
                _actor1Animation.ChooseAnimationSprite(mode == Mode.Juggler);
                _actor2Animation.ChooseAnimationSprite(mode == Mode.Juggler);
                Place(_actor1, _actor1.transform.localPosition.x, _actor1Start.y);
                Place(_actor2, _actor2.transform.localPosition.x, _actor2Start.y);
                Land();
                return;
            }
            if (PlayerStateChangeStartAction != null)
            {
                PlayerStateChangeStartAction();
            }
            _actor1Animation.PlaySwitchStartAnimation();
            _actor2Animation.PlaySwitchStartAnimation(() =>
            {
                // The state itself changes between the start and end animations, through the
                // immediate branch above. PlayerStateChangeEndAction follows actor2's end
                // animation.
                SetState(mode, isNormalGravity, false);
                _actor1Animation.PlaySwitchEndAnimation();
                _actor2Animation.PlaySwitchEndAnimation(() =>
                {
                    if (PlayerStateChangeEndAction != null)
                    {
                        PlayerStateChangeEndAction();
                    }
                });
            });
        }

        // Stops a jump and puts the actor on the ground (or, mirrored, on the ceiling) at x.
        private void Place(ActorController actor, float x, float groundY)
        {
            actor.transform.DOKill();
            // With ground y 2 the actor sits at y 2, or at -2 with reverse gravity, where scale y
            // -1 turns it upside down.
            actor.transform.localPosition = new Vector3(x, Sign() * groundY, actor.transform.localPosition.z);
            actor.transform.localScale = new Vector3(1, Sign(), 1);
        }

        private float Sign()
        {
            return _isNormalGravity ? 1 : -1;
        }

        public void Restart(Mode mode, bool isNormalGravity)
        {
            // Cleared first, so every trigger can fire again in the new run.
            _hitTriggers.Clear();
            // The state is applied before the actors are reset, so the Place in ResetActor uses
            // the new gravity.
            SetState(mode, isNormalGravity, false);
            ResetActors(_actor1Start.x, _actor2Start.x);
        }

        public void ContinuePlaying()
        {
            // Keeps the actors' current x rather than the start x, and unlike Restart keeps
            // _hitTriggers.
            ResetActors(_actor1.transform.localPosition.x, _actor2.transform.localPosition.x);
            PlayIdleAnimation();
            _actor1Animation.StartBlinkingAnimation();
            _actor2Animation.StartBlinkingAnimation();
        }

        // The counts restart too: GameController adds them to the totals at each level end.
        private void ResetActors(float actor1X, float actor2X)
        {
            _isRunOver = false;
            _isJumping = false;
            _isSwitching = false;
            JumpCount = 0;
            SwitchCount = 0;
            AirSwitchCount = 0;
            ResetActor(_actor1, _actor1Animation, actor1X, _actor1Start.y, true);
            ResetActor(_actor2, _actor2Animation, actor2X, _actor2Start.y, false);
        }

        private void ResetActor(ActorController actor, ActorAnimationController animation, float x, float groundY, bool isActor1)
        {
            // Tweens on ActorTransform are killed and its scale set back to 1 before Place sets
            // position and scale on actor.transform.
            actor.ActorTransform.DOKill();
            actor.ActorTransform.localScale = new Vector3(1, 1, 1);
            animation.Restart(_mode == Mode.Juggler, isActor1);
            Place(actor, x, groundY);
        }

        public void PlayIdleAnimation()
        {
            _actor1Animation.SetIdleAnimation();
            _actor2Animation.SetIdleAnimation();
            // Grass plays only while no jump is in progress.
            _actor1Animation.PlayGrassAnimation(!_isJumping);
            _actor2Animation.PlayGrassAnimation(!_isJumping);
        }

        public void StopAnimation()
        {
            _actor1Animation.Stop();
            _actor2Animation.Stop();
        }

        /// <summary>
        /// After the level end line: back to the default state, animated. GameController has
        /// removed its state change listeners first, so input stays off to the exit.
        /// </summary>
        public void SetLevelEndState()
        {
            SetState(Mode.Default, true, true);
        }

        public void LevelFailed()
        {
            _isRunOver = true;
            _audioController.PlayDeathSound();
            // Killing the tweens freezes a jump mid-air; _isJumping stays set until a reset, so no
            // new jump starts.
            _actor1.transform.DOKill();
            _actor2.transform.DOKill();
            _actor1Animation.KillAnimation();
            _actor2Animation.KillAnimation();
            _actor1Animation.DissolveActors(_mode == Mode.Juggler);
            // Only actor2's dissolve carries the callback that raises
            // LevelFailAnimationCompleteAction.
            _actor2Animation.DissolveActors(_mode == Mode.Juggler, () =>
            {
                if (LevelFailAnimationCompleteAction != null)
                {
                    LevelFailAnimationCompleteAction();
                }
            });
        }

        public void LevelResolved()
        {
            // Only stops trigger handling; actors and tweens are left as they are.
            _isRunOver = true;
        }

        public void PauseJump()
        {
            _actor1.transform.DOPause();
            _actor2.transform.DOPause();
        }

        public void UnPause()
        {
            _actor1.transform.DOPlay();
            _actor2.transform.DOPlay();
            // Idle is set on resume even mid-jump, and with _isJumping still set the grass stays
            // off.
            PlayIdleAnimation();
        }

        public void StopBlinkingAnimation()
        {
            _actor1Animation.StopBlinkingAnimation();
            _actor2Animation.StopBlinkingAnimation();
        }
    }
}
