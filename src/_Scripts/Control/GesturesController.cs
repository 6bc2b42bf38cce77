/*
 * Turns one-finger touch swipes, arrow-key releases and the Click and Back input buttons into
 * events, checked once per frame. Update resets the swipe result to Tap and lets TouchSwipe follow
 * the finger. Once the finger has moved far enough from its start point, SetSwipeDirection picks a
 * direction, and a result other than Tap is raised through SwipeListener. Arrow keys raise
 * SwipeListener directly, with at most one key per frame. The object persists across scene loads.
 */
using UnityEngine;

namespace Assets._Scripts.Control
{
	public class GesturesController : MonoBehaviour
	{
	    [System.NonSerialized]
		private SwipeDirection _swipeDirection;

		[SerializeField]
		private float _minDelta;

		private Vector2 _touchPosition;

		private bool _checkInput;

		private bool _isTouchDown;

		public delegate void SwipeAction(SwipeDirection direction);
		public event SwipeAction SwipeListener;
		public delegate void ClickAction();
		public event ClickAction ClickListener;
		public delegate void BackAction();
		public event BackAction BackListener;

		private float _lastHorizontalAxis;
		private float _lastVerticalAxis;
		private bool _isTouchTap;

		void Awake()
		{
			DontDestroyOnLoad(gameObject);
			// Converts the inspector value from a percent of a quarter of the screen height into
			// pixels. For example, 20 on a 1920-pixel-high screen gives 1920/4*20/100 = 96 pixels.
			// This runs once, so _minDelta holds pixels from then on.
			_minDelta = Screen.height / 4f * _minDelta / 100f;
		}

		void Update()
		{
			// The result is reset every frame, so a swipe detected in one frame is raised only in
			// that frame.
			_swipeDirection = SwipeDirection.Tap;

            if (Input.GetButtonDown("Click"))
            {
                Debug.Log("Clicked ==========TVOS");
                if (ClickListener != null)
                {
                    ClickListener();
                }
            }
            if (Input.GetButtonDown("Back"))
            {
                Debug.Log("Back ==========TVOS");
                if (BackListener != null)
                {
                    BackListener();
                }
            }

            // Frames with zero touches or more than one touch skip swipe tracking entirely.
            if (Input.touchCount == 1)
            {
                TouchSwipe(Input.GetTouch(0));
            }

            if (_swipeDirection != SwipeDirection.Tap && SwipeListener != null)
            {
                if (SwipeListener != null)
                {
                    SwipeListener(_swipeDirection);
                }
            }


			if (Input.GetKeyUp(KeyCode.LeftArrow))
			{
				if (SwipeListener != null)
				{
					SwipeListener(SwipeDirection.Left);
				}
			}
			else if (Input.GetKeyUp(KeyCode.RightArrow))
			{
				if (SwipeListener != null)
				{
					SwipeListener(SwipeDirection.Right);
				}
			}
			else if (Input.GetKeyUp(KeyCode.DownArrow))
			{
				if (SwipeListener != null)
				{
					SwipeListener(SwipeDirection.Down);
				}
			}
			else if (Input.GetKeyUp(KeyCode.UpArrow))
			{
				if (SwipeListener != null)
				{
					SwipeListener(SwipeDirection.Up);
				}
			}
		}

		void TouchSwipe(Touch touch)
		{
			switch (touch.phase)
			{
				case TouchPhase.Began:
					// Arms detection for this touch. It is cleared after the first swipe, so one
					// drag yields at most one swipe.
					_checkInput = true;
					_touchPosition = touch.position;
					break;

				case TouchPhase.Moved:
					{
						if (!_checkInput)
						{
							return;
						}
						var delta = touch.position - _touchPosition;
						if (delta.magnitude >= _minDelta)
						{
							SetSwipeDirection(delta);
							_checkInput = false;
						}
            }
					break;

				case TouchPhase.Stationary:
					// When the finger rests, the start point moves to where it rested, so later
					// distance is measured from there.
					_touchPosition = touch.position;
					break;

				case TouchPhase.Ended:
					_checkInput = false;
					break;

				case TouchPhase.Canceled:
					_checkInput = false;
					break;

				default:
					throw new System.ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Translates the delta to the <see cref="SwipeDirection" />.
		/// </summary>
		private void SetSwipeDirection(Vector3 delta)
		{
			// Tilts the angle by 15 degrees before classifying, which shifts each direction's
			// sector boundaries. Atan covers only -90 to 90 degrees, so leftward deltas add pi to
			// reach the other half. For example, delta (10, 10) gives 45 - 15 = 30 degrees; cos
			// 30° is larger than sin 30°, so the result is Right.
			float corner = Mathf.Atan(delta.y / delta.x) - 15 * Mathf.Deg2Rad;
			if (delta.x < 0)
				corner += Mathf.PI;

			// Rebuilds the vector from its length at the tilted angle, so the axis comparison
			// below uses the tilted vector.
			delta.x = delta.magnitude * Mathf.Cos(corner);
			delta.y = delta.magnitude * Mathf.Sin(corner);

			// When |x| equals |y| the vertical branch is taken. A component that is exactly zero
			// in the chosen branch leaves the direction at Tap.
			if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
			{
				if (delta.x > 0)
				{
					_swipeDirection = SwipeDirection.Right;
				}
				else if (delta.x < 0)
				{
		            _swipeDirection = SwipeDirection.Left;
                }
			}
			else
			{
				if (delta.y > 0)
				{
					_swipeDirection = SwipeDirection.Up;
				}
				else if (delta.y < 0)
				{
					_swipeDirection = SwipeDirection.Down;
				}
			}
		}
	}
}
