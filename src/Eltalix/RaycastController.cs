/*
 * Each frame, casts a ray from the adapter's pointer or the head camera, out to the curve's
 * length. A hit on an interactable goes to the InteractionController. Otherwise the ray can give a
 * move target: a hit on a movement layer, or, in headset mode, a point on the horizon. The avatar
 * and culler are shown at that target. Button edges then press the interactable or teleport to the
 * target, and the adapter's ButtonLock is held while an interactable press lasts. Update's order
 * matters, because UpdateButton and UpdateReticle read _interacting and _moveTarget from earlier
 * in the same frame.
 */
using UnityEngine;

namespace Eltalix
{
    /// <summary>
    /// Turns the input adapter's ray and button into pointing: interactables are hovered and
    /// pressed through the InteractionController, and a floor under the ray is a move target.
    /// </summary>
    public class RaycastController : MonoBehaviour
    {
        [SerializeField] private LayerMask _movementRaycastLayers;
        [SerializeField] private AvatarManager _avatar;
        [SerializeField] private Renderer _reticle;
        [SerializeField] private UIColorPalette _colorPalette;
        [SerializeField] private CurveGenerator _curveGenerator;

        public LayerMask MovementRaycastLayers { get { return _movementRaycastLayers; } }

        /// <summary>
        /// Used only when the adapter asks for timed interaction; its status then replaces the raw
        /// button status.
        /// </summary>
        private readonly TimedButton _timedButton = new TimedButton("raycastButton", 0.33f);
        /// <summary>
        /// Null when there is no target. Keeping the previous frame's value lets SetMoveTarget
        /// enable or disable the culler only when the target appears or disappears.
        /// </summary>
        private Vector3? _moveTarget;
        private bool _interacting;
        /// <summary>
        /// True from an accepted Down until ReleasePress.
        /// </summary>
        private bool _pressAccepted;
        /// <summary>
        /// A teleport needs the press to begin on a target, so holding the button and sweeping onto
        /// the floor doesn't move the player.
        /// </summary>
        private bool _pressOnMoveTarget;

        public void ResetAvatar()
        {
            if (_avatar) _avatar.ResetValid();
        }

        /// <summary>
        /// Drops the rig onto the movement collider below the head, where the level allows it.
        /// </summary>
        public void SnapToFloor()
        {
            if (!LevelManager.SnapToFloor) return;
            Transform head = PlayerManager.instance.RoomScaleCamera;
            if (!head) return;

            RaycastHit hit;
            // Casts straight down from the head without limit, on movement layers only. Only y
            // changes: with the head at (1, 1.6, 2) and the floor hit at y 0.5, the rig goes to y
            // 0.5 and keeps its x and z.
            if (Physics.Raycast(head.position, Vector3.down, out hit, Mathf.Infinity, _movementRaycastLayers))
            {
                Transform rig = PlayerManager.instance.transform;
                rig.position = new Vector3(rig.position.x, hit.point.y, rig.position.z);
            }
        }

        private void Update()
        {
            InteractionController interaction = InteractionController.instance;
            InputAdapter adapter = InputManager.Adapter;
            // A full-view panorama or video overrides the controls: the pointer can't reach the world behind it.
            if (!LevelManager.RaycastEnabled || InputManager.OverrideControls || !interaction || !adapter)
            {
                // UpdateButton is skipped while disabled, so an accepted press stays pending until
                // button handling runs again.
                if (interaction) interaction.ClearInteractionTarget();
                _interacting = false;
                SetMoveTarget(null);
                return;
            }

            bool headset = adapter.GetRaycastControlType() == RaycastControlType.HEADSET;
            // The mode is set again every frame, so switching adapters takes effect at once.
            if (headset) interaction.SetHeadsetMode();
            else interaction.SetControllerMode();

            Transform origin = adapter.GetRaycastTransform();
            if (!origin) origin = PlayerManager.instance.RoomScaleCamera;
            if (!origin) return;
            Ray ray = new Ray(origin.position, origin.forward);
            // Defaults to 10 without a curve generator.
            float length = _curveGenerator ? _curveGenerator.GetLineLength() : 10f;

            RaycastHit hit;
            // Casts against all layers, so any collider in front, such as a wall before the floor,
            // blocks both interaction and movement.
            bool didHit = Physics.Raycast(ray, out hit, length);
            Vector3 end = didHit ? hit.point : ray.GetPoint(length);

            // An interactable hit takes priority; while one is hovered there is no move target.
            _interacting = didHit && InteractionController.IsInteractable(hit.collider.gameObject);
            if (_interacting) interaction.SetInteractionTarget(hit);
            else interaction.ClearInteractionTarget();

            Vector3? target = null;
            if (!_interacting && LevelManager.LocomotionEnabled)
            {
                // Tests the hit's layer bit against the mask: a collider on layer 8 counts only if
                // bit 256 is set.
                if (didHit && (_movementRaycastLayers & (1 << hit.collider.gameObject.layer)) != 0)
                {
                    target = hit.point;
                }
                else if (headset && !didHit && LevelManager.instance)
                {
                    // The gaze distance away on the horizon, at the rig's height.
                    Vector3 flat = new Vector3(ray.direction.x, 0f, ray.direction.z).normalized;
                    // Looking straight up or down flattens the direction to zero, so the target
                    // lands directly below the ray's origin.
                    Vector3 point = ray.origin + flat * LevelManager.instance.HeadsetGazedistance;
                    target = new Vector3(point.x, PlayerManager.instance.transform.position.y, point.z);
                }
            }
            SetMoveTarget(target);

            UpdateButton(adapter, interaction);
            UpdateReticle(end);
        }

        private void SetMoveTarget(Vector3? target)
        {
            TelemeshCuller culler = PlayerManager.instance && PlayerManager.instance.movementController
                ? PlayerManager.instance.movementController.TelemeshCuller : null;
            if (target.HasValue)
            {
                // The culler is enabled only as a target appears, not on every frame it moves.
                if (!_moveTarget.HasValue && culler) culler.ScaleEnable();
                if (culler) culler.transform.position = target.Value;
                if (_avatar)
                {
                    _avatar.gameObject.SetActive(true);
                    _avatar.transform.position = target.Value;
                    // Set valid on every frame with a target; the release check below reads this
                    // flag.
                    _avatar.isValid = true;
                }
            }
            else
            {
                // Disabled only when a target existed before, pairing with ScaleEnable.
                if (_moveTarget.HasValue && culler) culler.ScaleDisable();
                if (_avatar) _avatar.gameObject.SetActive(false);
            }
            _moveTarget = target;
        }

        private void UpdateButton(InputAdapter adapter, InteractionController interaction)
        {
            ButtonStatus status = adapter.GetRaycastButtonStatus();
            if (adapter.UseTimedInteraction)
            {
                // The timed button is fed the raw edges and produces its own status.
                _timedButton.Update(status == ButtonStatus.Down, status == ButtonStatus.Up);
                status = _timedButton.Status;
            }

            if (status == ButtonStatus.Down)
            {
                // No press is taken while the overlay transition runs.
                _pressAccepted = !adapter.ButtonLock && !NexusManager.IsTransitioningWithOverlay;
                // Whether the press began on a move target is recorded even if the press was not
                // accepted.
                _pressOnMoveTarget = _moveTarget.HasValue;
                if (_pressAccepted && _interacting)
                {
                    interaction.PressDown();
                    // The lock is taken only when an accepted press lands on an interactable;
                    // while it is held, new presses are refused.
                    adapter.ButtonLock = true;
                }
            }
            else if (status == ButtonStatus.Up)
            {
                // The action depends on where the ray is at release. Over an interactable it sends
                // PressUp. Otherwise it teleports only if the press began on a target and a valid
                // target still exists.
                if (_pressAccepted && !NexusManager.IsTransitioningWithOverlay)
                {
                    if (_interacting) interaction.PressUp();
                    else if (_pressOnMoveTarget && _moveTarget.HasValue && (!_avatar || _avatar.isValid))
                        PlayerManager.instance.movementController.QuickTeleportTo(_moveTarget.Value);
                }
                // Runs on every Up, including presses that were not accepted.
                ReleasePress(adapter);
            }
            else if (status == ButtonStatus.None && _pressAccepted)
            {
                // The press was taken away without an Up, as ending a control override does.
                ReleasePress(adapter);
            }

            // The confirmation reticle shows only while an accepted press is held.
            if (GvrPlayerModule.ReticleConfirmation)
                GvrPlayerModule.ReticleConfirmation.gameObject.SetActive(_pressAccepted && (status == ButtonStatus.Down || status == ButtonStatus.Pressed));
        }

        private void ReleasePress(InputAdapter adapter)
        {
            _pressAccepted = false;
            // The lock stays set through an overlay transition.
            if (!NexusManager.IsTransitioningWithOverlay) adapter.ButtonLock = false;
        }

        private void UpdateReticle(Vector3 end)
        {
            if (!_reticle) return;
            // Placed at the hit point, or at the ray's full length when nothing is hit.
            _reticle.transform.position = end;
            if (_colorPalette)
            {
                bool teleporting = PlayerManager.instance.movementController && PlayerManager.instance.movementController.IsTeleporting;
                // The colour comes from the hover, target and teleport state of this frame.
                _reticle.material.color = _colorPalette.GetColor(_interacting, _moveTarget.HasValue, teleporting);
            }
        }
    }
}
