/*
 * Holds per-level settings edited in the Unity inspector: player mode, gravity direction, jumping,
 * start offset, camera background colour and speed. It exposes them through read-only getters.
 * Speed defaults to 8 when not set.
 */
using Assets._Scripts.Player;

using UnityEngine;

namespace Assets._Scripts.Level {

    public class LevelProperties : MonoBehaviour {

        [SerializeField] private Mode _playerState;
        [SerializeField] bool _isReverseGravity;
        [SerializeField] bool _isJumpEnabled;
        /// <summary>
        /// LevelController shifts the level to x equal to the negative of this value when loading
        /// and on restart.
        /// </summary>
        [SerializeField] int _startPosition;
        [SerializeField] private Color _cameraBgColor;
        [SerializeField] private int _speed = 8;

        public int GetSpeed() {
            return _speed;
        }

        public Mode GetPlayerState() {
            return _playerState;
        }

        public bool IsReverseGravity() {
            return _isReverseGravity;
        }

        public bool IsJumpEnabled() {
            return _isJumpEnabled;
        }

        public int StartPosition() {
            return _startPosition;
        }

        public Color GetCameraBackgroundColor() {
            return _cameraBgColor;
        }
    }
}
