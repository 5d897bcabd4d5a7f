using System;

namespace Eltalix {
    public static class VRPlatformManager {
        /// <summary>
        /// Starts as the plain VRPlatform; platform modules replace it in Awake.
        /// </summary>
        public static VRPlatform CurrentPlatform = new VRPlatform();
    }

    public class VRPlatform {

        /// <summary>
        /// Returns a new instance on each access, so handlers added to one instance are not seen by
        /// the next.
        /// </summary>
        public static VRPlatform DefaultPlatform => new VRPlatform(); 

        #region REGULAR CALLBACKS
        /// <summary>
        /// This event is fired if we go from not wearing HMD to wearing  an HMD. This could be caused by turning the HMD on 
        /// or putting it on your head if the sensors are synced but its turned off.
        /// </summary>
        /// <remarks>Not supported by Cardboard</remarks>
        public event Action HMDMounted;

        /// <summary>
        /// This event is called if we go from wearing an HMD to not wearing it. This could be caused by turning 
        /// the HMD off or taking it off your head. 
        /// </summary>
        /// <remarks>Not supported by Cardboard</remarks>
        public event Action HMDUnmounted;

        /// <summary>
        /// This event happens if our VrFocus state goes from false to true. 
        /// This is usually caused by taking the HMD off if the sensor can tell, or by bringing up the universal menu. 
        /// </summary>
        /// <remarks>Not supported by Cardboard</remarks>
        public event Action VrFocusAcquired;

        /// <summary>
        /// This event happens if we go from a state with focus to a state without focus (i.e. we loose focus). 
        /// This is usually caused by taking the HMD off or by bringing up the universal menu. 
        /// </summary>
        /// <remarks>Not supported by Cardboard</remarks>
        public event Action VrFocusLost;
        #endregion

        #region REGULAR PROPERTIES
        /// <summary>
        /// Is the HMD (or headset) present? This property reflects the actual state of the hardware and as far as I know it will be false even if presence detection is disabled.
        /// </summary>
        /// <remarks>Not supported by Cardboard</remarks>
        public virtual bool IsHmdPresent { get { return true; } }

        /// <summary>
        /// Are we VR focused? VR Focused currently has a real/obvious definition. 
        /// VrFocus means that VR is the active application and is positively tracking, true is good. 
        /// When we are not VR focused something else is happening, the user may have exited, 
        /// or a GUI style application is running, be in the preview window of the editor, etc.
        /// </summary>
        /// <remarks>Not supported by Cardboard</remarks>
        public virtual bool HasVrFocus { get { return true; } }

        #endregion

        #region REGULAR METHODS
        /// <summary> Recenter position, return false if not supported </summary>
        public virtual bool TryRecenterPose() {
            // The base platform cannot recenter, so callers must handle false.
            return false;
        }
        #endregion

        #region PROTECTED EVENT INVOKERS

        /// <summary>
        /// Events can only be raised inside the class that declares them, so subclasses raise them
        /// through these methods. Each one does nothing when no handler is attached.
        /// </summary>
        protected void OnHMDMounted() {
            if (HMDMounted != null) HMDMounted.Invoke();
        }

        protected void OnHMDUnmounted() {
            if (HMDUnmounted != null) HMDUnmounted.Invoke();
        }

        protected void OnVrFocusAcquired() {
            if (VrFocusAcquired != null) VrFocusAcquired.Invoke();
        }

        protected void OnVrFocusLost() {
            if (VrFocusLost != null) VrFocusLost.Invoke();
        }
        #endregion
    }
}
