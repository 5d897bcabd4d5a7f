using UnityEngine;
using UnityEngine.XR;
using Eltalix;

public class VRToggler : MonoBehaviour {
    public static VRToggler instance;

    public delegate void VRToggled();

    public static event VRToggled OnVRToggled;

    public static bool InMagicWindow { get; private set; }

    private void Awake() {
        instance = this;
        // The app starts in magic window, with XR disabled by UpdateXRSettings.
        InMagicWindow = true;

        // Initialize XR for magic window (instead of SDK does on app start)
        XRSettings.LoadDeviceByName("cardboard");

        UpdateXRSettings();
    }

    public void __PressToggle() {
        // Toggling is ignored while a scene loads or an overlay transition runs.
        if (NexusManager.IsLoading || NexusManager.IsTransitioningWithOverlay) {
            return; // don't toggle VR if loading a new scene
        }

        ToggleVR();
    }

    private void ToggleVR() {
        InMagicWindow = !InMagicWindow;
        UpdateXRSettings();

        // Listeners run after InMagicWindow and the XR settings have changed.
        if (OnVRToggled != null) {
            OnVRToggled.Invoke();
        }
    }

    private void UpdateXRSettings() {
        XRSettings.enabled = !InMagicWindow;
        // This object stays active only in magic window, so its toggle button is hidden while in
        // VR.
        gameObject.SetActive(InMagicWindow);

        // Enable timed interaction when in VR mode
        InputManager.Adapter.UseTimedInteraction = !InMagicWindow;
    }
}
