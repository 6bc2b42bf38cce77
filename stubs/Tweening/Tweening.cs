// Stand-in for the DG.Tweening tween library: a small tween runner updated once a frame by the host in
// scaled time. Values move from their start to their end over the duration, then OnComplete runs.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Unset,
        Linear,
        OutQuad,
        InBack,
        OutBack,
        InOutBounce
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum ScrambleMode
    {
        None,
        Numerals
    }

    public class Tween
    {
        private static readonly List<Tween> Running = new List<Tween>();
        private readonly Action<float> _apply;
        private readonly float _duration;
        private float _elapsed;
        private int _loops = 1;
        private int _loopsDone;
        private LoopType _loopType;
        private Ease _ease = Ease.OutQuad;
        private TweenCallback _onComplete;
        internal readonly object Target;
        internal bool Paused;

        static Tween()
        {
            Host.Frame += () => Update(Time.deltaTime);
            Host.Resetting += Running.Clear;
        }

        internal Tween(object target, float duration, Action<float> apply)
        {
            Target = target;
            _duration = duration;
            _apply = apply;
            Running.Add(this);
        }

        public Tween SetEase(Ease ease)
        {
            _ease = ease;
            return this;
        }

        /// <summary>-1 repeats for ever.</summary>
        public Tween SetLoops(int loops, LoopType loopType = LoopType.Restart)
        {
            _loops = loops;
            _loopType = loopType;
            return this;
        }

        public Tween OnComplete(TweenCallback action)
        {
            _onComplete = action;
            return this;
        }

        internal static int Pause(object target, bool paused)
        {
            List<Tween> tweens = Running.Where(t => t.Target == target).ToList();
            tweens.ForEach(t => t.Paused = paused);
            return tweens.Count;
        }

        internal static int Kill(object target)
        {
            return Running.RemoveAll(t => t.Target == target);
        }

        private static void Update(float deltaTime)
        {
            foreach (Tween tween in Running.ToList())
            {
                if (tween.Target is Object o && o == null)
                {
                    Running.Remove(tween);
                }
                else if (!tween.Paused && Running.Contains(tween))
                {
                    tween.Step(deltaTime);
                }
            }
        }

        private void Step(float deltaTime)
        {
            _elapsed += deltaTime;
            float t = _duration <= 0 ? 1 : Math.Min(1, _elapsed / _duration);
            bool backwards = _loopType == LoopType.Yoyo && _loopsDone % 2 == 1;
            _apply(Eased(backwards ? 1 - t : t));
            if (t < 1)
            {
                return;
            }
            _loopsDone++;
            _elapsed = 0;
            if (_loops < 0 || _loopsDone < _loops)
            {
                return;
            }
            Running.Remove(this);
            if (_onComplete != null)
            {
                Host.Run(() => _onComplete());
            }
        }

        private float Eased(float t)
        {
            const float back = 1.70158f;
            switch (_ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InBack:
                    return t * t * ((back + 1) * t - back);
                case Ease.OutBack:
                    t -= 1;
                    return t * t * ((back + 1) * t + back) + 1;
                case Ease.InOutBounce:
                    return t < 0.5f ? (1 - Bounce(1 - 2 * t)) / 2 : (1 + Bounce(2 * t - 1)) / 2;
                default:
                    return t * (2 - t);
            }
        }

        private static float Bounce(float t)
        {
            if (t < 1 / 2.75f)
            {
                return 7.5625f * t * t;
            }
            if (t < 2 / 2.75f)
            {
                return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
            }
            if (t < 2.5f / 2.75f)
            {
                return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
            }
            return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
        }
    }

    public static class ShortcutExtensions
    {
        private static Tween Float(object target, float from, float to, float duration, Action<float> set)
        {
            return new Tween(target, duration, t => set(from + (to - from) * t));
        }

        public static Tween DOFade(this Image target, float endValue, float duration)
        {
            Color c = target.color;
            return Float(target, c.a, endValue, duration, a => target.color = new Color(c.r, c.g, c.b, a));
        }

        public static Tween DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            Color c = target.color;
            return Float(target, c.a, endValue, duration, a => target.color = new Color(c.r, c.g, c.b, a));
        }

        public static Tween DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return Float(target, target.anchoredPosition.x, endValue, duration, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y));
        }

        public static Tween DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return Float(target, target.anchoredPosition.y, endValue, duration, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y));
        }

        public static Tween DOScale(this Transform target, float endValue, float duration)
        {
            // Starts from localScale.x alone, so a non-uniform start scale snaps to uniform on the
            // first step; DOTween tweens from the whole current scale vector.
            return Float(target, target.localScale.x, endValue, duration, s => target.localScale = new Vector3(s, s, s));
        }

        public static Tween DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Float(target, target.localPosition.y, endValue, duration, y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z));
        }

        /// <summary>The text is written in from the start; with Numerals the rest shows random digits until the end.</summary>
        public static Tween DOText(this Text target, string endValue, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            System.Random random = new System.Random();
            // richTextEnabled and scrambleChars are ignored: every character, rich-text tags
            // included, counts towards the length shown, while DOTween with richTextEnabled skips
            // tags when revealing.
            return new Tween(target, duration, t =>
            {
                int shown = (int)Math.Round(endValue.Length * t);
                string rest = scrambleMode == ScrambleMode.Numerals
                    ? new string(Enumerable.Range(0, endValue.Length - shown).Select(_ => (char)('0' + random.Next(10))).ToArray())
                    : "";
                target.text = endValue.Substring(0, shown) + rest;
            });
        }

        public static int DOPause(this Component target)
        {
            return Tween.Pause(target, true);
        }

        public static int DOPause(this Material target)
        {
            return Tween.Pause(target, true);
        }

        public static int DOPlay(this Component target)
        {
            return Tween.Pause(target, false);
        }

        /// <summary>Stops the target's tweens where they are; OnComplete does not run.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            // The complete argument is ignored, so OnComplete never runs here; in DOTween,
            // DOKill(true) first jumps the tweens to their end and fires their OnComplete.
            return Tween.Kill(target);
        }
    }
}
