/*
 * Defines named input controls and a map that looks them up by handle. Button and TimedButton are
 * per-frame state machines: Update is called once a frame with that frame's down and up edges, and
 * Status then reads Down on the first frame, Pressed while held, Up on release and None
 * afterwards. TimedButton holds back Down until the button has been held for a set time.
 * ControlMap indexes every control in Controls and also files plain buttons and axes in typed
 * dictionaries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Eltalix
{
    public abstract class Control
    {
        /// <summary>
        /// Key used by ControlMap, so it must be unique within one map.
        /// </summary>
        public string Handle;
    }

    public class Button : Control
    {
        public ButtonStatus Status;

        public Button( string handle )
        {
            Handle = handle;
        }

        /// <summary>
        /// Frame trace: down, neither, neither, up, neither gives Down, Pressed, Pressed, Up, None.
        /// An up edge while Status is None leaves it None, so a release with no recorded press
        /// produces no Up.
        /// </summary>
        public void Update( bool down, bool up )
        {
            if ( down ) {
                Status = ButtonStatus.Down;
            }
            else if ( up ) {
                if ( Status != ButtonStatus.None ) {
                    Status = ButtonStatus.Up;
                }
            }
            else {
                switch ( Status ) {
                    case ButtonStatus.Down:
                        Status = ButtonStatus.Pressed;
                        break;

                    case ButtonStatus.Up:
                        Status = ButtonStatus.None;
                        break;
                }
            }
        }
    }

    public class TimedButton : Control
    {
        public ButtonStatus Status;

        private float _holdDuration;
        private float _pressTime;
        private ButtonStatus _holdStatus;

        public TimedButton( string handle, float holdDuration )
        {
            Handle = handle;
            _holdDuration = holdDuration;
        }

        /// <summary>
        /// The public Status stays None during the hold period, while _holdStatus tracks the actual
        /// press.
        /// </summary>
        public void Update( bool down, bool up )
        {
            if ( down ) {
                _holdStatus = ButtonStatus.Down;
                // Time.time on the press frame is the reference for the hold timer.
                _pressTime = Time.time;
                Status = ButtonStatus.None;
            }
            else if ( up ) {
                // A release reports Up whether or not the hold time was reached, so a short tap
                // reports Up without ever reporting Down.
                switch ( _holdStatus ) {
                    case ButtonStatus.Down:
                    case ButtonStatus.Pressed:
                    case ButtonStatus.Up:
                        _holdStatus = ButtonStatus.Up;
                        Status = ButtonStatus.Up;
                        break;
                    default:
                        break;
                }
            }
            else {
                switch ( _holdStatus ) {
                    case ButtonStatus.Down:
                        float timeSincePress = Time.time - _pressTime;
                        // With holdDuration 0.5 and a press at 1.0 s, the first frame at or after
                        // 1.5 s reports Down, and later frames report Pressed.
                        if ( timeSincePress >= _holdDuration ) {
                            _holdStatus = ButtonStatus.Pressed;
                            Status = ButtonStatus.Down;
                        }
                        break;

                    case ButtonStatus.Pressed:
                        Status = ButtonStatus.Pressed;
                        break;

                    case ButtonStatus.Up:
                        _holdStatus = ButtonStatus.None;
                        Status = ButtonStatus.None;
                        break;
                }
            }

        }

        /// <summary>
        /// Drops any press in progress, so a button still held reports nothing, not even Up on
        /// release, until it is pressed again.
        /// </summary>
        public void Cancel()
        {
            Status = ButtonStatus.None;
            _holdStatus = ButtonStatus.None;
            _pressTime = 0;
        }
    }

    public class Axis : Control
    {
        public float Value;

        public Axis( string handle )
        {
            Handle = handle;
        }
    }

    public class ControlMap
    {
        public Dictionary<string, Control> Controls = new Dictionary<string, Control>();
        public Dictionary<string, Button> Buttons = new Dictionary<string, Button>();
        public Dictionary<string, Axis> Axes = new Dictionary<string, Axis>();

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a duplicate handle. A TimedButton is not a
        /// Button, so it is stored only in Controls.
        /// </summary>
        public ControlMap( params Control[] controls )
        {
            foreach ( var control in controls ) {
                Controls.Add( control.Handle, control );
                if ( control is Button ) {
                    Buttons.Add( control.Handle, control as Button );
                }
                if ( control is Axis ) {
                    Axes.Add( control.Handle, control as Axis );
                }
            }
        }
    }
}
