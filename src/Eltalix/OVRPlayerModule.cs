/*
 * PlayerModule subclass adding nothing; it relies on the base Start behavior.
 */
using UnityEngine;

namespace Eltalix {
    public class OVRPlayerModule : PlayerModule {
        
    }
}
