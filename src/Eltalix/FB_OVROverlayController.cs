using UnityEngine;

namespace Eltalix {
    public class FB_OVROverlayController : OverlayController
    {
        [SerializeField] private GameObject _loadingScreenMobile;
        [SerializeField] private GameObject _loadingScreenWindows;

        /// <summary>
        /// Returns the mobile loading screen on a mobile platform and the desktop one elsewhere.
        /// </summary>
        private GameObject _overlayObject { get { return Application.isMobilePlatform ? _loadingScreenMobile : _loadingScreenWindows; } }

        /// <summary>
        /// Shows or hides the overlay when the base controller asks for it.
        /// </summary>
        protected override void SetActivePrivate(bool active) {
            _overlayObject.SetActive(active);
        }
    }
}
