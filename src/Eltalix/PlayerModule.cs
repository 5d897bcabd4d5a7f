/*
 * Base for player rigs: Start registers the main eye as room-scale camera when a PlayerManager
 * exists, and forces the rig's local position back to zero, logging an error.
 */
using UnityEngine;

namespace Eltalix {
    public abstract class PlayerModule : MonoBehaviour {
        [SerializeField] protected Camera _mainEye;

        protected virtual void Start() {
            if (PlayerManager.instance) {
                PlayerManager.instance.RoomScaleCamera = _mainEye.transform;
            }

            // position seems to inevitably match the camera, so let's reset it
            if (transform.localPosition != Vector3.zero) {
                Debug.LogError("PlayerModule.Start: transform.localPosition, " + transform.localPosition + ", not equal to zero, automatically resetting");
                transform.localPosition = Vector3.zero;
            }
        }
    }
}
