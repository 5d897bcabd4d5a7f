/*
 * Base class for platform input sources: subclasses supply the raycast transform, control type and
 * button status, and refresh their input in UpdateInput, which the base Update calls every frame.
 */
using UnityEngine;

namespace Eltalix
{
    public abstract class InputAdapter : MonoBehaviour
    {
        public bool ChangedActiveHand { get; set; }
        public bool ButtonLock { get; set; }
        /// <summary>
        /// If true, only trigger DOWN event when a button is held for a certain amount of time (set in TimedButton class)
        /// </summary>
        public bool UseTimedInteraction { get; set; }
        [HideInInspector]
        public HandSide ActiveHandSide;

        public abstract Transform GetRaycastTransform();

        public abstract RaycastControlType GetRaycastControlType();

        public abstract ButtonStatus GetRaycastButtonStatus();

        /// <summary>
        /// A subclass that overrides Update must call the base method, or UpdateInput stops
        /// running.
        /// </summary>
        protected virtual void Update() {
            UpdateInput();
        }

        protected abstract void UpdateInput();
    }

    /// <summary>
    /// Holds control names as plain strings, all null until assigned.
    /// </summary>
    public class ControlNames
    {
        public string teleportButton;
        public string menuButton;
        public string crouchButton;
        public string turnControl;
    }


}
