/*
 * Controls how an actor looks. It switches between the default and juggler Spine skeletons, plays
 * the walk and jump animations and the grass particle, and runs the death effects. A death either
 * dissolves the actor through a shader property while a particle sweeps down, or shrinks the
 * skeletons and grows a silhouette; both end by showing the silhouette. Restart undoes these
 * effects, and a timer loop makes the actor blink until stopped.
 */
using System;
using System.Collections;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using Time = UnityEngine.Time;

namespace Assets._Scripts.Player.Actor
{
    public class ActorAnimationController : MonoBehaviour
    {
        private const string IdleAnimation = "Idle";
        private const string WalkingAnimation = "walking";
        private const string JumpAnimation = "jumping";
        [SerializeField] private GameObject _defaultState;
        [SerializeField] private GameObject _jugglerState;
        [SerializeField] private SkeletonAnimation _defaultAnimation;
        [SerializeField] private SkeletonAnimation _jugglerAnimation;
        [SerializeField] private Transform _defaultSilouhette;
        [SerializeField] private Transform _jugglerSilouhette;
        [SerializeField] private ParticleSystem _grassParticle;
        [SerializeField] private SpriteRenderer _defaultDissolve;
        [SerializeField] private SpriteRenderer _jugglerDissolve;
        [SerializeField] private ParticleSystem _dieParticle;
        private Material _defaultMaterialDissolve;
        private Material _jugglerMaterialDissolve;
        public ParticleSystem DissolveParticle;
        private ActorController _actorController;
        private bool _isAnimationEnbaled;

        private void Awake()
        {
            _actorController = GetComponent<ActorController>();
            // Reading material gives each renderer its own material instance, so setting _Dissolve
            // later changes only that sprite.
            _defaultMaterialDissolve = _defaultDissolve.GetComponent<SpriteRenderer>().material;
            _jugglerMaterialDissolve = _jugglerDissolve.GetComponent<SpriteRenderer>().material;
        }

        public void ChooseAnimationSprite(bool isJugglerState)
        {
            _defaultState.gameObject.SetActive(!isJugglerState);
            _jugglerState.gameObject.SetActive(isJugglerState);
        }

        public void SetIdleAnimation()
        {
            // Both skeletons loop the walking animation on track 0; the idle clip is used only in
            // Restart.
            _defaultAnimation.state.SetAnimation(0, WalkingAnimation, true);
            _jugglerAnimation.state.SetAnimation(0, WalkingAnimation, true);
        }

        public void PlayGrassAnimation(bool isEnable)
        {
            if (isEnable)
                _grassParticle.Play();
            else
                _grassParticle.Stop();
        }

        public void Stop()
        {
            _grassParticle.Stop();
            _defaultAnimation.state.ClearTracks();
            _jugglerAnimation.state.ClearTracks();
        }

        public void SetJumpingAnimation(bool isJugglerMode)
        {
            _grassParticle.Stop();
            _defaultAnimation.state.SetAnimation(0, JumpAnimation, false);
            _jugglerAnimation.state.SetAnimation(0, JumpAnimation, false);
            // The jump clip starts part way in, 0.2 s for the default skeleton and 0.3 s for the
            // juggler, with the events before that point skipped.
            JumpToTime(_defaultAnimation, 0, 0.2f, true, false);
            JumpToTime(_jugglerAnimation, 0, 0.3f, true, false);
        }

        private TrackEntry JumpToTime(SkeletonAnimation skeletonAnimation, int trackNumber,
            float time, bool skipEvents, bool stop)
        {
            return skeletonAnimation == null
                ? null
                : JumpToTime(skeletonAnimation.state.GetCurrent(trackNumber), time, skipEvents, stop);
        }


        public TrackEntry JumpToTime(TrackEntry trackEntry, float time, bool skipEvents, bool stop)
        {
            if (trackEntry == null)
            {
                return null;
            }
            trackEntry.time = time;
            // Setting lastTime to the same value makes the skipped span count as already played,
            // so its events do not fire; stop sets timeScale to 0 to freeze the clip there.
            if (skipEvents)
                trackEntry.lastTime = time;
            if (stop)
                trackEntry.timeScale = 0;
            return trackEntry;
        }

        public void DissolveActors(bool isJugglerMode, Action action = null)
        {
            Stop();
            _defaultAnimation.gameObject.SetActive(false);
            _jugglerAnimation.gameObject.SetActive(false);
            (isJugglerMode ? _jugglerDissolve : _defaultDissolve).gameObject.SetActive(true);
            // Only the dissolve sprite for the current mode is shown, and the 1.5 s Dissolve then
            // fades it and calls action.
            Dissolve(isJugglerMode, 1.5f, action);
        }

        public void DissolveActors2Variants(bool isJugglerMode, Action action = null)
        {
            Stop();
            _defaultAnimation.transform.DOScale(0, 0.25f);
            // The callback is attached only to the juggler tween; both tweens last 0.25 s, then
            // the silhouette grows from 0 to full size in another 0.25 s before action runs, about
            // 0.5 s in all.
            _jugglerAnimation.transform.DOScale(0, 0.25f).OnComplete(() =>
            {
                _defaultAnimation.gameObject.SetActive(false);
                _jugglerAnimation.gameObject.SetActive(false);
                (isJugglerMode ? _jugglerSilouhette : _defaultSilouhette).transform.localScale = Vector3.zero;
                (isJugglerMode ? _jugglerSilouhette : _defaultSilouhette).gameObject.SetActive(true);
                (isJugglerMode ? _jugglerSilouhette : _defaultSilouhette).transform.DOScale(1, 0.25f).OnComplete(() =>
                {
                    if (action != null)
                        action();
                });
            });
        }

        public void Dissolve(bool isJugglerMode, float duration, Action action)
        {
            DissolveParticle.gameObject.SetActive(true);
            DissolveParticle.Play();
            var startPosition = DissolveParticle.transform.localPosition;
            // The particle sweeps to local y -0.5 over the same duration as the fade, then jumps
            // back to its start so the next dissolve begins there; action runs after that reset.
            DissolveParticle.transform.DOLocalMoveY(-0.5f, duration).OnComplete(() =>
            {
                DissolveParticle.transform.localPosition = startPosition;
                if (action != null)
                    action();
            });
            StartCoroutine(DissolveEnumerator(isJugglerMode, duration));
        }

        public IEnumerator DissolveEnumerator(bool isJugglerMode, float duration)
        {
            float currentTime = 0;
            Material materialDissolve = isJugglerMode ? _jugglerMaterialDissolve : _defaultMaterialDissolve;
            // Dissolve falls from 1 toward 0 with elapsed time: with a duration of 1.5, it is 0.5
            // after 0.75 s.
            while (currentTime < duration)
            {
                materialDissolve.SetFloat("_Dissolve", 1 - currentTime / duration);
                currentTime += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            DissolveParticle.Stop();
            DissolveParticle.gameObject.SetActive(false);
            // The loop can end before writing exactly 0, so the end value is set here.
            materialDissolve.SetFloat("_Dissolve", 0);
            (isJugglerMode ? _jugglerSilouhette : _defaultSilouhette).gameObject.SetActive(true);
        }

        public void PlaySwitchStartAnimation(UnityAction action = null)
        {
            // This shrinks the actor to 0.2 scale in 0.1 s, and PlaySwitchEndAnimation grows it
            // back to 1 in the same time.
            _actorController.ActorTransform.DOScale(0.2f, 0.1f).OnComplete(() =>
            {
                if (action != null)
                    action();
            });
        }

        public void PlaySwitchEndAnimation(Action action = null)
        {
            _actorController.ActorTransform.DOScale(1f, 0.1f).OnComplete(() =>
            {
                if (action != null)
                    action();
            });
        }

        public void KillAnimation()
        {
            // DOPause pauses the tweens on the actor's material and transform rather than killing
            // them, so they can be resumed.
            _actorController.ActorRenderer.material.DOPause();
            _actorController.ActorTransform.DOPause();
        }

        public void Restart(bool isJugglerMode, bool isActor1)
        {
            _jugglerDissolve.gameObject.SetActive(false);
            _defaultDissolve.gameObject.SetActive(false);
            _defaultSilouhette.gameObject.SetActive(false);
            _jugglerSilouhette.gameObject.SetActive(false);
            // Both skeletons are re-enabled because the death effects switched them off, and their
            // scale is reset below because DissolveActors2Variants shrank them to 0.
            _defaultAnimation.gameObject.SetActive(true);
            _jugglerAnimation.gameObject.SetActive(true);
            if (isJugglerMode)
                _jugglerAnimation.gameObject.SetActive(true);
            else
                _defaultAnimation.gameObject.SetActive(true);
            _dieParticle.gameObject.SetActive(true);
            // The death particle sits higher for Actor1, at y 3.08, than for the other actor, at
            // 1.84.
            if (isActor1)
                _dieParticle.transform.localPosition = new Vector3(0, 3.08f, 0);
            else
                _dieParticle.transform.localPosition = new Vector3(0, 1.84f, 0);
            _defaultAnimation.transform.localScale = new Vector3(1, 1, 1);
            _jugglerAnimation.transform.localScale = new Vector3(1, 1, 1);
            _defaultAnimation.state.SetAnimation(0, WalkingAnimation, false);
            // The default skeleton is put 1 s into a non-looping walk with its events allowed to
            // fire, while the juggler skeleton gets the idle clip.
            JumpToTime(_defaultAnimation, 0, 1, false, false);
            _jugglerAnimation.state.SetAnimation(0, IdleAnimation, false);
        }

        public void StartBlinkingAnimation()
        {
            _isAnimationEnbaled = true;
            HideAnimation();
        }

        public void StopBlinkingAnimation()
        {
            _isAnimationEnbaled = false;
        }

        private void HideAnimation()
        {
            // Hide and show call each other every 0.13 s, a blink period of 0.26 s;
            // StopBlinkingAnimation only clears the flag, so the loop ends at the next hide step,
            // with the actor left shown.
            if (!_isAnimationEnbaled)
                return;
            _actorController.transform.gameObject.SetActive(false);
            Invoke("StartAnimation", 0.13f);
        }

        private void StartAnimation()
        {
            _actorController.transform.gameObject.SetActive(true);
            Invoke("HideAnimation", 0.13f);
        }
    }
}
