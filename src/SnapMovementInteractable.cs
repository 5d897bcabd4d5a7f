/*
 * Base for interactables that may first snap the player into place and then run the subclass's
 * Interact. On Awake it can drop onto the movement surface below, sitting _height above the hit
 * point and shifting its highlight, sphere collider and child InteractableCollider back down so
 * they stay at floor level.
 */
using Eltalix;
using UnityEngine;

public abstract class SnapMovementInteractable : Interactable
{
    [Header("Snap-Movement Interactable")]
    [SerializeField] protected bool _snapToFloor = true;
    [SerializeField] protected float _height = 1.33f;

    public abstract void Interact();

    protected void Awake()
    {
        if (_snapToFloor)
        {
            SnapToFloor();
        }
    }

    public override void Activate()
    {
        // During an overlay transition activation is skipped entirely, including base.Activate.
        if (NexusManager.IsTransitioningWithOverlay)
        {
            Debug.LogWarning(message: "Early out of Interactable.Activate() since IsTransitioningWithOverlay is true.");
            return;
        }

        base.Activate();

        if (InteractionController.instance && InteractionController.instance.InteractableRequiresSnap)
        {
            // Interact runs only when SnapToInteractable invokes this callback.
            System.Action action = delegate
            {
                Interact();
            };

            InteractionController.instance.SnapToInteractable(action);
        }
        else
        {
            Interact();
        }
    }

    protected void SnapToFloor()
    {
        RaycastHit hit;
        // Raycast uses only the direction of this vector; the search depth is the fixed
        // maxDistance of 3, so a floor further down leaves everything unmoved.
        // PlayerManager.instance must already be set when Awake runs.
        if (Physics.Raycast(origin: this.transform.position, direction: Vector3.down * _height * 2, out hit, maxDistance: 3, layerMask: PlayerManager.instance.raycastController.MovementRaycastLayers))
        {
            this.transform.position = hit.point + new Vector3(0, _height + 0.05f, 0);
            if (this.highlight)
            {
                this.highlight.transform.localPosition = new Vector3(0, -_height, 0);
            }

            SphereCollider sphereCollider = this.GetComponent<SphereCollider>();
            if (sphereCollider)
            {
                // With unit scale, _height 1.33 and radius 0.5, the center is at y -1.78, which
                // puts the top of the sphere 0.1 above the hit point.
                sphereCollider.center = new Vector3(0, -sphereCollider.radius - _height + 0.05f, 0);
            }

            InteractableCollider interactableCollider = this.GetComponentInChildren<InteractableCollider>();
            if (interactableCollider)
            {
                interactableCollider.transform.position = hit.point;
            }
        }
    }
}
