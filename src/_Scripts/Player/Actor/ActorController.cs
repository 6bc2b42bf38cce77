using UnityEngine;

namespace Assets._Scripts.Player.Actor
{
    /// <summary>
    /// One actor, on the object tagged "Actor1" or "Actor2" that has the actor's collider. Its
    /// transform is moved by PlayerController; ActorTransform (a child holding the sprites) is
    /// scaled by ActorAnimationController's switch animations.
    /// </summary>
    public class ActorController : MonoBehaviour
    {
        [SerializeField] private Transform _actorTransform;
        [SerializeField] private Renderer _actorRenderer;
        private PlayerController _playerController;

        public Transform ActorTransform
        {
            get { return _actorTransform; }
        }

        public Renderer ActorRenderer
        {
            get { return _actorRenderer; }
        }

        private void Awake()
        {
            _playerController = FindObjectOfType<PlayerController>();
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            _playerController.ActorTriggerEnter(this, other);
        }
    }
}
