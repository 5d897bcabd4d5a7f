/*
 * On Awake, makes OpenVR the current VR platform and registers the main eye as room-scale camera.
 */
using UnityEngine;

namespace Eltalix
{
    public class FB_OpenVRPlayerModule : PlayerModule
    {
        public bool SeatedModeEnabled;

        private void Awake()
        {
            VRPlatformManager.CurrentPlatform = new VRPlatformOpenVR();
            PlayerManager.instance.RoomScaleCamera = _mainEye.transform;
        }
    }
}
