/*
 * Reparents this object under the main camera at zero local offset and rotation, if a main camera
 * exists.
 */
using UnityEngine;

public class AttachToCamera : AttachTo
{
    public override void Attach()
    {
        if (!Camera.main)
        {
            return;
        }

        transform.SetParent(Camera.main.transform);
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
    }
}
