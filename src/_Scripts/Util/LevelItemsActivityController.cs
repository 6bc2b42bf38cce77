/*
 * Shows a group of level items only while its x position lies in a window. Children appear once x
 * drops below the start bound, colliders turn on below 2, and both are switched off below the end
 * bound. Distorted widens the bounds from ±15 to ±35. Restart returns the group to its hidden
 * state with colliders off.
 */
using UnityEngine;

namespace Assets._Scripts.Util
{
    public class LevelItemsActivityController : MonoBehaviour
    {
        public bool Distorted;
        
        private bool _isActive;
        private bool _isColiderActive;
        private int _startPosition = 15;
        private int _endPosition = -15;

        void Awake ()
        {
            Init();
        }

        void Init()
        {
            _isActive = false;
            // Colliders are disabled before the children are hidden, because
            // GetComponentsInChildren skips inactive objects by default.
            SetCollidersEnabled(false);

            foreach (Transform child in transform)
            {
                child.gameObject.SetActive(false);
            }
            
            if(!Distorted)
                return;
            
            _startPosition = 35;
            _endPosition = -35;
        }

        void Update()
        {
            if (!_isActive)
            {
                var position = transform.position;
                if (position.x < _startPosition)
                {
                    foreach (Transform child in transform)
                    {
                        child.gameObject.SetActive(true);
                    }

                    _isActive = true;                    
                }
            }

            if (!_isColiderActive && _isActive)
            {
                var position = transform.position;
                if (position.x < 2)
                {
                    SetCollidersEnabled(true);
                    _isColiderActive = true;
                }
            }

            // _isActive stays true afterwards, so this branch keeps running each frame past the
            // end bound.
            if (_isActive)
            {
                var position = transform.position;
                if (position.x < _endPosition)
                {
                    SetCollidersEnabled(false);
                    foreach (Transform child in transform)
                    {
                        child.gameObject.SetActive(false);
                    }
                }
            }
        }

        public void SetCollidersEnabled(bool flag)
        {
            Collider2D[] colliders2D = gameObject.GetComponentsInChildren<Collider2D>();
            foreach (Collider2D collider2D in colliders2D)
            {
                collider2D.enabled = flag;
            }
        }

        public void Restart()
        {
            // Children are activated first so that Init can find and disable their colliders
            // before hiding them again.
            foreach (Transform child in transform)
            {
                child.gameObject.SetActive(true);
            }

            _isColiderActive = false;
            Init();
        }
    }
}
