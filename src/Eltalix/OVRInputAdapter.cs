/*
 * Abstract InputAdapter subclass that adds no members of its own.
 */
using UnityEngine;

namespace Eltalix
{
    public abstract class OVRInputAdapter : InputAdapter
    {
    }
}
