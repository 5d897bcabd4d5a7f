/*
 * VRPlatform subclass whose only override reports the headset as always present.
 */
namespace Eltalix {
    public class VRPlatformOpenVR : VRPlatform {

        public override bool IsHmdPresent { get { return true; } }
    }
}
