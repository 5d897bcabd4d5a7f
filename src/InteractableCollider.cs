/*
 * Lets a child collider resolve to the Interactable on itself or a parent, found once in Awake. If
 * there is none, it logs an error and disables itself.
 */
using UnityEngine;

public class InteractableCollider : MonoBehaviour
{
    public Eltalix.Interactable Interactable { get; private set; }

    private void Awake()
    {
        GetInteractable();
    }

    private Eltalix.Interactable GetInteractable()
    {
        if (!Interactable)
        {
            Interactable = GetComponentInParent<Eltalix.Interactable>();

            if (!Interactable)
            {
                Debug.LogError("InteractableCollider must be a child of an Interactable Component");
                enabled = false;
            }
        }

        return Interactable;
    }
}
