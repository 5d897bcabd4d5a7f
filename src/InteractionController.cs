/*
 * Turns raycast hits into hover, press and snap calls on Interactables. SetInteractionTarget
 * tracks one current target and moves hover between targets. PressDown and PressUp route presses
 * according to the active mode. SnapToInteractable moves the player to a snap point that was
 * computed when hovering began. The last instance to run Awake becomes the static instance.
 */
using System;
using UnityEngine;

public class InteractionController : MonoBehaviour
{
    #region Singleton Functions

    private static InteractionController _instance;
    /// <summary>
    /// Set in Awake, so it stays null until an instance has woken.
    /// </summary>
    public static InteractionController instance { get { return _instance; } }

    #endregion

    #region Public Functions

    public bool InteractableRequiresSnap { get; private set; }

    public Vector3 SnapPosition { get { return _snapPosition; } }
    public Vector3 SnapForward { get { return _snapForward; } }

    public static bool IsInteractable(GameObject go)
    {
        return GetInteractable(go.transform) != null;
    }

    /// <summary>
    /// Checks only the given transform: first its own Interactable, then the one cached by an
    /// InteractableCollider on it. Parents are not searched here, and a null result means neither
    /// matched.
    /// </summary>
    public static Eltalix.Interactable GetInteractable(Transform transform)
    {
        Eltalix.Interactable interactable = transform.GetComponent<Eltalix.Interactable>();

        if (!interactable)
        {
            var interactableCollider = transform.GetComponent<InteractableCollider>();

            if (interactableCollider && interactableCollider.Interactable)
            {
                interactable = interactableCollider.Interactable;
            }
        }

        return interactable;
    }

    /// <summary>
    /// RELEASE fires on press up against whatever is hovered at that moment. PRESS_UP_AS_BUTTON
    /// fires only if the same target was hovered at both press down and press up.
    /// </summary>
    enum PressInteractionMode
    {
        RELEASE,
        PRESS_UP_AS_BUTTON
    }

    public void SetHeadsetMode()
    {
        _pressMode = PressInteractionMode.PRESS_UP_AS_BUTTON;
    }

    public void SetControllerMode()
    {
        _pressMode = PressInteractionMode.RELEASE;
    }

    #endregion

    #region Private Functions

    private Eltalix.Interactable _currentInteractable;
    private Eltalix.Interactable _pressDownInteractable;

    /// <summary>
    /// The GameObject that holds the current Interactable component. The fast path in
    /// SetInteractionTarget and IsCurrentInteractable both use it.
    /// </summary>
    private GameObject _cacheInteractableGameObject;

    private Vector3 _snapPosition = Vector3.zero;
    private Vector3 _snapForward = Vector3.zero;

    private PressInteractionMode _pressMode = PressInteractionMode.RELEASE;

    private void Awake()
    {
        _instance = this;
    }

    public void SetInteractionTarget(RaycastHit hit)
    {
        Vector3 interactionPosition = hit.point;

        // This matches only when the hit collider sits on the Interactable's own object, which is
        // then the current one, so the hover goes on once and the lookup below is skipped.
        if (_cacheInteractableGameObject == hit.collider.gameObject)
        {
            ContinueHover(interactionPosition);
            return;
        }

        Eltalix.Interactable interactable = GetInteractable(hit.transform);

        if (!interactable)
        {
            ClearInteractionTarget();
        }
        else if (interactable == _currentInteractable)
        {
            ContinueHover(interactionPosition);
        }
        else
        {
            // Ending the old target first lets it restore its look before the new one highlights.
            // EndHover accepts null when nothing was hovered before.
            EndHover(_currentInteractable);
            BeginHover(interactable, interactionPosition);
        }
    }

    public void ClearInteractionTarget()
    {
        if (_currentInteractable != null)
        {
            EndHover(_currentInteractable);
        }
    }

    /// <summary>
    /// In RELEASE mode press down does nothing. The button mode records the hovered target so that
    /// PressUp can compare against it.
    /// </summary>
    public void PressDown()
    {
        switch (_pressMode)
        {
            case PressInteractionMode.RELEASE:
                {
                    break;
                }

            case PressInteractionMode.PRESS_UP_AS_BUTTON:
                {
                    _pressDownInteractable = _currentInteractable;

                    if (_pressDownInteractable)
                    {
                        _pressDownInteractable.PressDown();
                    }

                    break;
                }
        }
    }

    public void PressUp()
    {
        switch (_pressMode)
        {
            case PressInteractionMode.RELEASE:
                {
                    if (_currentInteractable)
                    {
                        _currentInteractable.PressUp();
                    }

                    break;
                }

            case PressInteractionMode.PRESS_UP_AS_BUTTON:
                {
                    if (_pressDownInteractable && _currentInteractable == _pressDownInteractable)
                    {
                        _pressDownInteractable.PressUp();
                    }

                    // Cleared on every press up, so each press counts only once.
                    _pressDownInteractable = null;

                    break;
                }
        }
    }

    /// <summary>
    /// Runs at most once per hover, because the flag set in BeginHover is cleared before the move.
    /// </summary>
    public void SnapToInteractable(Action postSnapCallback = null)
    {
        if (!_currentInteractable)
        {
            return;
        }

        if (!InteractableRequiresSnap)
        {
            return;
        }

        InteractableRequiresSnap = false;

        // Toggle off current snap volume since there might be ones nearby which would cause snapping issues when we want to show locked card popups
        SnapMovement.AttemptSnapMovement(_currentInteractable.transform);

        // Takes the yaw difference between the snap direction and the room-scale camera's local
        // yaw. For example, a snap yaw of 90 and a camera yaw of 30 give 60, which becomes a
        // forward vector rotated 60 degrees about up.
        float relativeAngle = Quaternion.LookRotation(SnapForward).eulerAngles.y - Eltalix.PlayerManager.instance.RoomScaleCamera.localEulerAngles.y;
        Vector3 cameraTargetForward = Quaternion.AngleAxis(relativeAngle, Vector3.up) * Vector3.forward;
        Eltalix.PlayerManager.instance.movementController.QuickTeleportTo(SnapPosition, cameraTargetForward, true, postSnapCallback);
    }

    private void BeginHover(Eltalix.Interactable interactable, Vector3 interactionPosition)
    {
        _cacheInteractableGameObject = interactable.gameObject;
        _currentInteractable = interactable;

        _currentInteractable.Hover(interactionPosition);
        // The snap check runs only here, after the new target is set, so SnapPosition and
        // SnapForward belong to the hovered target.
        InteractableRequiresSnap = GetSnapInteraction();
    }

    public bool IsCurrentInteractable(GameObject go)
    {
        return go != null && go == _cacheInteractableGameObject;
    }

    public bool IsCurrentInteractable(Eltalix.Interactable interactable)
    {
        return interactable != null && interactable == _currentInteractable;
    }

    private bool GetSnapInteraction()
    {
        if (!_currentInteractable)
        {
            return false;
        }

        SnapMovementInteractable snapInteractable = _currentInteractable as SnapMovementInteractable;

        if (!snapInteractable)
        {
            return false;
        }

        if (!SnapMovement.instance)
        {
            return false;
        }

        // TryGetSnapMovement writes the snap position and forward straight into the backing
        // fields.
        return SnapMovement.TryGetSnapMovement(_currentInteractable.transform, out _snapPosition, out _snapForward);
    }

    private void ContinueHover(Vector3 interactionPosition)
    {
        if (_currentInteractable != null)
        {
            _currentInteractable.Hover(interactionPosition);
        }
    }

    private void EndHover(Eltalix.Interactable interactable)
    {
        if (interactable != null)
        {
            interactable.EndHover();
        }

        // The tracked target is cleared only if it is the one passed in, but the snap flag is
        // reset in every case.
        if (interactable == _currentInteractable)
        {
            _currentInteractable = null;
            _cacheInteractableGameObject = null;
        }

        InteractableRequiresSnap = false;
    }

    #endregion
}
