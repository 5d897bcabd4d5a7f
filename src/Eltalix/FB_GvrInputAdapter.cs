/*
 * Turns touchscreen and mouse input into the shared InputManager button states for the
 * magic-window view. Each frame UpdateInput reads the VR toggle key. UpdateAdvancedTouch then
 * moves ActionButton through Down, Pressed and Up. It turns long horizontal drags into one-frame
 * turn pulses or, with UseManualRotation, adds to PanAmount, and aims _touchRaycastTransform along
 * the screen ray through the touch point. A press only counts once __TouchAreaPressed has set
 * _touchIsValid, and release clears it. The raycast overrides switch on VRToggler.InMagicWindow,
 * so consumers read this transform, the TOUCHSCREEN type and the action status only in that mode.
 */
using UnityEngine;

namespace Eltalix
{
    public class FB_GvrInputAdapter : InputAdapter
    {
        /// <summary>
        /// Moved each valid frame to the camera ray through the touch point; returned as the
        /// raycast source only in magic-window mode.
        /// </summary>
        [SerializeField] Transform _touchRaycastTransform;

        [SerializeField] KeyCode _vrToggleKey = KeyCode.Escape;

        private bool _isDragging;
        private Vector2 _touchPosStart;
        private Vector2 _touchPos;
        private Vector2 _touchPosPrev;
        private Vector2 _touchDragDelta;

        /// <summary>
        /// Set by __TouchAreaPressed and cleared on release or by a turn swipe. While false, a
        /// press is not promoted to Pressed, drags neither turn nor pan, and the raycast transform
        /// is not moved.
        /// </summary>
        private bool _touchIsValid;

        public bool UseManualRotation { get; set; }
        /// <summary>
        /// Pan angles for manual rotation; x is wrapped by one 360 step into (-180, 180] on each
        /// update.
        /// </summary>
        public Vector2 PanAmount { get; set; }

        /// <summary>
        /// Drives BackButton from mouse press and release while controls are overridden, and is
        /// cancelled on every other valid frame.
        /// </summary>
        TimedButton _timedBackButton = new TimedButton("timedBackButton", 0.33f);

        // for calculating the PanAmount from screen tap drags
        private Vector2 _oldPanAmount = Vector2.zero;

        // All pressed events must originate here to avoid accidentally interacting 
        // with the scene when the fade overlay is present
        public void __TouchAreaPressed()
        {
            // Only the flag is set here; the button state itself still comes from the touch or
            // mouse phases in UpdateAdvancedTouch.
            _touchIsValid = true;
        }

        private void UpdateAdvancedTouch()
        {
            // Up lasts exactly one update: it is cleared to None here before new input is read.
            if (InputManager.ActionButton.Status == ButtonStatus.Up)
            {
                InputManager.ActionButton.Status = ButtonStatus.None;
            }

            // A touch takes priority over the mouse, and only the first touch is read.
            if (Input.touchCount > 0)
            {
                Touch touch = Input.GetTouch(0);
                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        // All three positions start at the press point, so the drag delta is zero
                        // until the first move.
                        _touchPosStart = _touchPos = _touchPosPrev = touch.position;
                        InputManager.ActionButton.Status = ButtonStatus.Down;
                        break;

                    case TouchPhase.Stationary:
                        // A valid Down is promoted to Pressed on any later frame where the finger
                        // stays down.
                        if (_touchIsValid && InputManager.ActionButton.Status == ButtonStatus.Down)
                        {
                            InputManager.ActionButton.Status = ButtonStatus.Pressed;
                        }
                        break;

                    case TouchPhase.Moved:
                        _touchPosPrev = _touchPos;
                        _touchPos = touch.position;
                        // The delta is measured from the press start, not from the previous frame,
                        // so it grows over the whole drag; e.g. start (100,200) and now (180,210)
                        // give (80,10).
                        _touchDragDelta = _touchPos - _touchPosStart;

                        _isDragging = true;

                        if (_touchIsValid && InputManager.ActionButton.Status == ButtonStatus.Down)
                        {
                            InputManager.ActionButton.Status = ButtonStatus.Pressed;
                        }
                        break;

                    case TouchPhase.Ended:
                        _isDragging = false;
                        // Vector3.zero converts implicitly to Vector2.zero; resetting it makes the
                        // next pan drag start fresh.
                        _oldPanAmount = Vector3.zero;

                        if (_touchIsValid)
                        {
                            _touchIsValid = false;

                            if (InputManager.ActionButton.Status == ButtonStatus.Down || InputManager.ActionButton.Status == ButtonStatus.Pressed)
                            {
                                InputManager.ActionButton.Status = ButtonStatus.Up;
                            }
                        }
                        break;
                }
            }
            else if (Input.GetMouseButtonDown(0))
            {
                _touchPosStart = _touchPos = _touchPosPrev = Input.mousePosition;
                InputManager.ActionButton.Status = ButtonStatus.Down;
            }
            else if (Input.GetMouseButton(0))
            {
                _touchPosPrev = _touchPos;
                _touchPos = Input.mousePosition;
                _touchDragDelta = _touchPos - _touchPosStart;

                // Enables opening doors while moving around
                _isDragging = _touchDragDelta.sqrMagnitude > 0;

                if (_touchIsValid && InputManager.ActionButton.Status == ButtonStatus.Down)
                {
                    InputManager.ActionButton.Status = ButtonStatus.Pressed;
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                _isDragging = false;
                _oldPanAmount = Vector3.zero;

                if (_touchIsValid)
                {
                    _touchIsValid = false;

                    if (InputManager.ActionButton.Status == ButtonStatus.Down || InputManager.ActionButton.Status == ButtonStatus.Pressed)
                    {
                        InputManager.ActionButton.Status = ButtonStatus.Up;
                    }
                }
            }
            else
            {
                // With no touch and no mouse activity, any lingering Down or Pressed is released
                // to Up whatever the validity, so a press cannot stay held.
                if (InputManager.ActionButton.Status == ButtonStatus.Down || InputManager.ActionButton.Status == ButtonStatus.Pressed)
                {
                    InputManager.ActionButton.Status = ButtonStatus.Up;
                }
            }

            // Clear turn buttons
            InputManager.TurnLeftButton.Status = ButtonStatus.None;
            InputManager.TurnRightButton.Status = ButtonStatus.None;

            if (_touchIsValid && _isDragging)
            {
                // If player's up vector is pointed close to world up
                bool isPitchedTowardsUp = Mathf.Abs(Vector3.Dot(Camera.main.transform.right, Vector3.up)) > 0.55f;

                // The branch below is taken when |right·up| > 0.55, i.e. camera right is tilted
                // more than about 33 degrees toward world up or down. Screen x and y then swap
                // roles, so a swipe still maps to the world horizontal.
                float horizontalAxis;
                float verticalAxis;

                if (isPitchedTowardsUp)
                {
                    // E.g. with right.y positive, a drag of (0, 50) gives horizontalAxis -50 and
                    // verticalAxis 0.
                    horizontalAxis = _touchDragDelta.y * -Mathf.Sign(Camera.main.transform.right.y);
                    verticalAxis = _touchDragDelta.x * Mathf.Sign(Camera.main.transform.right.y);
                }
                else
                {
                    horizontalAxis = _touchDragDelta.x * Mathf.Sign(Camera.main.transform.up.y);
                    // Multiplying by the sign of up.y flips both axes when the camera is upside
                    // down.
                    verticalAxis = _touchDragDelta.y * (Mathf.Sign(Camera.main.transform.up.y));
                }

                // CONTROLLER BUTTONS
                // Turn current director 90 degrees if swiping left or right
                // Note: this is overridden if UseManaulRotation is true

                if (UseManualRotation)   // pan screen, i.e. for skyboxes
                {
                    // Panning starts only once |h|+|v| exceeds 10 screen pixels, so a tap with
                    // slight jitter does not pan.
                    if (Mathf.Abs(horizontalAxis) + Mathf.Abs(verticalAxis) > 10f)
                    {
                        if (_oldPanAmount == Vector2.zero)
                        {
                            // On the first pan frame of a drag, the action is cancelled so that
                            // the drag is not also taken as a press.
                            InputManager.CancelActionButton.Status = ButtonStatus.Down;
                            InputManager.ActionButton.Status = ButtonStatus.None;
                        }

                        // E.g. h=200 and v=100 give diff (20, 4.8).
                        Vector2 diff = new Vector2((horizontalAxis * 0.1f), (verticalAxis * 0.048f));

                        // The drag delta is cumulative, so diff is the total pan of this drag.
                        // Taking away the previous diff and adding the new one applies only the
                        // increment; e.g. PanAmount (30,0), old diff (10,0) and new diff (15,0)
                        // give (35,0).
                        Vector2 delta = (PanAmount - _oldPanAmount) + diff;

                        // A single wrap: e.g. 185 becomes -175 and -180 becomes 180.
                        if (delta.x <= -180)
                        {
                            delta.x += 360;
                        }
                        else if (delta.x > 180)
                        {
                            delta.x -= 360;
                        }

                        PanAmount = delta;

                        _oldPanAmount = diff;
                    }
                }
                else if (Mathf.Abs(horizontalAxis) > 65)
                {
                    // HACK: Cancel the action button so that this right-horizontal swiping motion 
                    // does NOT end up interacting with whatever happens to be attached to the 
                    // mouse raycast itself.  There are some instances such as the fixed Slate.
                    InputManager.CancelActionButton.Status = ButtonStatus.Down;
                    // Clearing validity ends the handling of this drag, so one swipe gives one
                    // turn pulse and further movement until release does nothing.
                    _touchIsValid = false;

                    // A positive horizontal axis presses TurnLeft and a negative one presses
                    // TurnRight.
                    if (horizontalAxis > 0)
                    {
                        InputManager.TurnLeftButton.Status = ButtonStatus.Down;
                    }
                    else
                    {
                        InputManager.TurnRightButton.Status = ButtonStatus.Down;
                    }
                }
            }

            // Always make the raycast transform point towards the device and cursor

            if (_touchIsValid)
            {
                // Who cares about what the Z position is here.
                var hit = Camera.main.ScreenPointToRay(_touchPos);

                // Only the ray's origin and direction are used, so the transform casts from the
                // camera through the touch point.
                _touchRaycastTransform.position = hit.origin;
                _touchRaycastTransform.forward = hit.direction; 
            }
        }

        protected override void UpdateInput()
        {
            // The VR toggle is read on every frame, before touch handling, whatever the touch
            // validity.
            UpdateVRToggle();
            UpdateAdvancedTouch();

            // Without a valid touch, skip-intro and the timed back button are not updated, but for
            // the release frame, which ends the touch and gives them their up.
            if (!_touchIsValid && !Input.GetMouseButtonUp(0)) { 
                return; 
            }

            InputManager.SkipIntroButton.Update(Input.GetMouseButtonDown(0), Input.GetMouseButtonUp(0));

            if (InputManager.OverrideControls)
            {
                _timedBackButton.Update(Input.GetMouseButtonDown(0), Input.GetMouseButtonUp(0));
            }
            else
            {
                _timedBackButton.Cancel();
            }
            // BackButton mirrors the timed button on each frame that gets past the validity check.
            InputManager.BackButton.Status = _timedBackButton.Status;
        }

        void UpdateVRToggle()
        {
            if (Input.GetKeyDown(_vrToggleKey) && VRToggler.instance != null)
            {
                VRToggler.instance.__PressToggle();
            }
        }

        public override Transform GetRaycastTransform()
        {
            // Returns null outside magic-window mode.
            return VRToggler.InMagicWindow ? _touchRaycastTransform : null;
        }

        public override RaycastControlType GetRaycastControlType()
        {
            return VRToggler.InMagicWindow ? RaycastControlType.TOUCHSCREEN : RaycastControlType.HEADSET;
        }

        public override ButtonStatus GetRaycastButtonStatus()
        {
            // The raycast press state is the same ActionButton status that UpdateAdvancedTouch
            // drives.
            return InputManager.ActionButton.Status;
        }
    }
}
