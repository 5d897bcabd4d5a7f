/*
 * Empty MonoBehaviour; attaching it adds no behavior.
 */
using UnityEngine;

public class VRCameraOverride : MonoBehaviour
{
}
