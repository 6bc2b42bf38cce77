/*
 * Fades this object's sprite to _alpha and back without end, using a DOTween tween started once in
 * Start.
 */
using DG.Tweening;
using UnityEngine;

namespace Assets._Scripts.Animation
{
    public class SpriteBlinkAnimationController : MonoBehaviour
    {
        private SpriteRenderer _spriteRenderer;
        [SerializeField]
        private Ease _ease;
        [SerializeField]
        private float _alpha;
        [SerializeField]
        private float _duration;

        void Start()
        {
            _spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            // Loop count -1 repeats forever; Yoyo plays every other loop in reverse, so alpha
            // swings between its starting value and _alpha.
            _spriteRenderer.DOFade(_alpha, _duration).SetEase(_ease).SetLoops(-1, LoopType.Yoyo);

        }
    }
}
