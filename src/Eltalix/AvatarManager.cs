/*
 * Keeps the player avatar's head and torso in step with crouching and with a validity flag. Each
 * frame while the player is not standing, Update casts down to find the ground, then up from there
 * to find a crouch collider, sets the movement controller's crouch flag and places the avatar
 * under the hit. It then shows whichever torso renderer matches the crouch flag. Awake and
 * ResetValid put the valid material on both renderers, and Update shows or hides the low-ceiling
 * subtitle when isValid changes, tracked through wasValid.
 */
using UnityEngine;

namespace Eltalix
{
    public class AvatarManager : MonoBehaviour
    {
        /// <summary>
        /// These point at the renderers in use; torso follows whichever torso object Update last
        /// activated, so ResetValid recolours that one.
        /// </summary>
        private Renderer head;
        private Renderer torso;

        [SerializeField] private Renderer avatarhead = null;
        [SerializeField] private Renderer crouchTorso = null;
        [SerializeField] private Renderer uncrouchTorso = null;


        [SerializeField] private Material valid = null;
        [SerializeField] private Material invalid = null;
        [SerializeField] private RaycastController raycastController = null;

        public bool isValid = true;
        /// <summary>
        /// isValid from the previous frame, so the subtitle calls below run only on a change.
        /// </summary>
        private bool wasValid = true;

        private void Awake()
        {
            isValid = true;
            head = avatarhead;
            torso = uncrouchTorso;
            head.material = valid;
            torso.material = valid;
        }

        public void ResetValid()
        {
            isValid = true;
            head.material = valid;
            torso.material = valid;
            SubtitleManager.instance.HideSubtitle();
        }
        // Update is called once per frame
        void Update()
        {
            if (!PlayerManager.instance.movementController.isStanding)
            {
                RaycastHit hit;
                // This stays the zero vector when the downward ray misses, and the upward cast
                // below then starts from the avatar's own position instead.
                Vector3 groundContactPoint = new Vector3();

                // raycasts for ground first.
                // getting there from standing, don't want to clip through and get wrong hit.
                if (Physics.Raycast(transform.position, Vector3.down, out hit, 5f, 1 << LayerMask.NameToLayer("MovementColliders")))
                {
                    groundContactPoint = hit.point;
                }

                // try not crouch first
                if (Physics.Raycast(groundContactPoint == default ? transform.position : groundContactPoint, Vector3.up, out hit, 5f, 1 << LayerMask.NameToLayer("CrouchColliders")))
                {
                    if (hit.transform.gameObject.layer == LayerMask.NameToLayer("CrouchColliders"))
                    {
                        PlayerManager.instance.movementController.m_Crouching = true;
                        // The avatar sits 0.33 below the ceiling hit and is clamped between the
                        // ground and 1.755 above it. For example, with ground at y 0.5 and a
                        // ceiling hit at 2.0, y becomes 1.67, inside the clamp; with the hit at
                        // 0.6, y is 0.27 and is clamped up to 0.5.
                        transform.position = hit.point - new Vector3(0, 0.33f, 0);
                        transform.position = new Vector3(transform.position.x,
                           (Mathf.Clamp(transform.position.y, groundContactPoint.y, groundContactPoint.y + 1.755f))
                           , transform.position.z);
                    }
                }
                else // un-crouch
                {
                    // No crouch collider within 5 units above, so the crouch flag is cleared.
                    PlayerManager.instance.movementController.m_Crouching = false;
                }
            }


            // update torso
            if (PlayerManager.instance.movementController.m_Crouching)
            {
                // The swap runs only when the wrong torso is showing, so SetActive and the torso
                // reassignment happen once per change, not every frame.
                if (!crouchTorso.gameObject.activeSelf || uncrouchTorso.gameObject.activeSelf)
                {
                    uncrouchTorso.gameObject.SetActive(false);
                    crouchTorso.gameObject.SetActive(true);
                    torso = crouchTorso;
                }
            }
            if (!PlayerManager.instance.movementController.m_Crouching)
            {
                if (!uncrouchTorso.gameObject.activeSelf || crouchTorso.gameObject.activeSelf)
                {
                    crouchTorso.gameObject.SetActive(false);
                    uncrouchTorso.gameObject.SetActive(true);
                    torso = uncrouchTorso;
                }
            }

            // Shown once when it turns invalid, and hidden once when it is valid again, so other
            // subtitles are left alone.
            if (isValid)
            {
                if (!wasValid)
                    SubtitleManager.instance.HideSubtitle();
            }
            else if (wasValid)
            {
                // The message joins a bold heading with the crouch control's name.
                SubtitleManager.instance.ShowSubtitle("<b>Low Ceiling</b>\n" + Eltalix.InputManager.ControlNames.crouchButton + " to move.", false, false);
            }
            wasValid = isValid;
        }
    }
}
