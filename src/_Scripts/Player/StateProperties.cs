using UnityEngine;

namespace Assets._Scripts.Player
{
    /// <summary>
    /// On a trigger tagged "Switcher": the state the actors take when they touch it. PlayerController
    /// switches its collider off on the hit.
    /// </summary>
    public class StateProperties : MonoBehaviour
    {
        [SerializeField] private Mode _playerState;
        [SerializeField] private bool _isReverseGravity;

        public Mode GetPlayerState()
        {
            return _playerState;
        }

        public bool IsReverseGravity()
        {
            return _isReverseGravity;
        }

        public void Restart()
        {
            GetComponent<Collider2D>().enabled = true;
        }
    }
}
