/*
 * Gives static access to a single overlay. Each subclass instance records itself in Awake,
 * replacing any earlier one, and the static calls do nothing while no instance exists. Subclasses
 * decide how showing and hiding work through SetActivePrivate.
 */
using UnityEngine;

public abstract class OverlayController : MonoBehaviour
{
    public static OverlayController Instance { get; private set; }

    protected void Awake()
    {
        Instance = this;
    }

    public static void SetActive(bool active)
    {
        if (!Instance) { return; }

        Instance.SetActivePrivate(active);
    }

    public static void SetRotation(Quaternion rotation)
    {
        if (!Instance) { return; }

        Instance.transform.rotation = rotation;
    }

    public static void SetRotation(Vector3 euler)
    {
        if (!Instance) { return; }

        // Sets world Euler angles; NexusManager passes a yaw-only vector.
        Instance.transform.eulerAngles = euler;
    }

    protected abstract void SetActivePrivate(bool active);
}
