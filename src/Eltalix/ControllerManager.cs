/*
 * Component exposing a static instance property that only it can set.
 */
using UnityEngine;
using UnityEngine.XR;

namespace Eltalix
{
    public class ControllerManager : MonoBehaviour
    {
        public static ControllerManager instance { get; private set; }
    }
}
