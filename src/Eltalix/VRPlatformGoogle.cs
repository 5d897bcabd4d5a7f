/*
 * VRPlatform subclass with no overrides, so it keeps the base defaults.
 */
namespace Eltalix {
    public class VRPlatformGoogle : VRPlatform {

    }
}
