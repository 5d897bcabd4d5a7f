/*
 * Drives the main eye in magic-window (non-VR) mode by combining tracked head rotation with pan
 * input from the Gvr input adapter. Awake registers the camera and records its rotation. Start,
 * after the base setup, enables manual rotation on the adapter and subscribes to VRToggler's
 * toggle event. Each magic-window frame, Update eases the eye toward the rotation built by
 * GetMagicWindowRotation, which also limits vertical pan.
 */
using UnityEngine;
using UnityEngine.XR;

namespace Eltalix
{
    /// <summary> Handles magic window camera rotation. </summary>
    public class GvrPlayerModule : PlayerModule
    {
        /// <summary>
        /// Static copy of the serialized reticle transform, set in Awake so other code can reach it
        /// without a reference.
        /// </summary>
        public static Transform ReticleConfirmation;

        [SerializeField] private Transform _reticleConfirmation;
        [SerializeField] private GameObject _alwaysOnMenu;   // GameObject containing all alwaysON UI elements & EventSystem
        [SerializeField] private GameObject _rotationResetButton;

        private FB_GvrInputAdapter _gvrInputAdapter;

        private Quaternion _preMagicWindowRotation;

        // BUTTONS
        public void __UseAlwaysOnMenu() {
            MenuManager.instance.__OpenMenuAligned();
        }

        public void __ResetMagicWindowRotation() {
            // With zero pan only head rotation remains, so Update eases the eye back to it.
            _gvrInputAdapter.PanAmount = Vector2.zero;
        }

        private void Awake() {
            PlayerManager.instance.RoomScaleCamera = _mainEye.transform;
            ReticleConfirmation = _reticleConfirmation;
            _preMagicWindowRotation = PlayerManager.instance.RoomScaleCamera.localRotation;
        }

        protected override void Start() {
            base.Start();
            // InputManager.Adapter must be an FB_GvrInputAdapter here, since the cast result is
            // used without a check.
            _gvrInputAdapter = InputManager.Adapter as FB_GvrInputAdapter;
            _gvrInputAdapter.UseManualRotation = true;
            MenuManager.instance.AlwaysOnMenu = _alwaysOnMenu;
            // Handlers run in subscription order on each toggle: close menu, save or restore
            // rotation, then show or hide the reset button.
            VRToggler.OnVRToggled += MenuManager.instance.__CloseMenu;
            VRToggler.OnVRToggled += ToggleMagicWindowRotation;
            VRToggler.OnVRToggled += ToggleRotationResetButton;
        }

        private void Update() {
            if (VRToggler.InMagicWindow) {
                var mwRotation = GetMagicWindowRotation();
                var trans = _mainEye.transform;
                // Slerp clamps t to 1, so at 60 fps each frame covers half the remaining angle,
                // and below about 33 fps it snaps.
                var newRot = Quaternion.Slerp(trans.localRotation, mwRotation, Time.deltaTime * 30f);
                trans.localRotation = newRot;
            }
        }

        private Quaternion GetMagicWindowRotation() {
            Quaternion newRot;
            if (_gvrInputAdapter.UseManualRotation) {
                var headRotation = InputTracking.GetLocalRotation(XRNode.Head).eulerAngles;

                // bring the pitch into the -180..180 range
                var hRot = headRotation.x;
                hRot %= 360f;
                if (hRot > 180f) {
                    hRot -= 360f;
                }

                var up = false;
                var down = false;
                if (hRot < 0f) {
                    up = true;
                    down = hRot > -85f;
                } else {
                    up = hRot < 85f;
                    down = true;
                }

                // Create a clamp in the theoretical final vertical angle (according to the pan input)
                var vRot = _gvrInputAdapter.PanAmount.y;
                // Traced: head pitch -10 with pan -90 gives a limit of -75, so pitch plus pan
                // stops at -85; upward, pitch 10 with pan 90 stops at 75.
                var clamped = false;
                if (down && vRot < 0f) { // trying to go down
                    var clampAmount = -85f - hRot; // say camera vRot is at 70, that means 15 more to go down
                    vRot = Mathf.Max(clampAmount, vRot); // using negatives here obv, 
                    clamped = true;
                } else if (up && vRot > 0f) { //  trying to go up
                    var clampAmount = 85f - hRot;
                    vRot = Mathf.Min(clampAmount, vRot);
                    clamped = true;
                }

                if (clamped) { // only clamp PanAmount.y when really needed, that way adapter can keep incrementing normally
                    _gvrInputAdapter.PanAmount = new Vector2(_gvrInputAdapter.PanAmount.x, vRot); // keep unclamped x though
                }

                var vert = vRot;
                var hor = -_gvrInputAdapter.PanAmount.x;
                // Pan yaw is applied before the head rotation, pan pitch after it in the head's
                // local frame.
                newRot = Quaternion.Euler(0, hor, 0) * InputTracking.GetLocalRotation(XRNode.Head) * Quaternion.Euler(vert, 0f, 0f);
            } else {
                newRot = InputTracking.GetLocalRotation(XRNode.Head);
            }

            return newRot;
        }

        private void ToggleMagicWindowRotation() {
            if (VRToggler.InMagicWindow) {
                _preMagicWindowRotation = PlayerManager.instance.RoomScaleCamera.localRotation;
            } else {
                PlayerManager.instance.RoomScaleCamera.localRotation = _preMagicWindowRotation;
                _preMagicWindowRotation = Quaternion.identity;
            }
        }

        private void ToggleRotationResetButton() {
            _rotationResetButton.SetActive(VRToggler.InMagicWindow);
        }
    }
}
