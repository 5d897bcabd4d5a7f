/*
 * Parents this object to the player manager's PlayerModule and zeroes its local position and
 * rotation, so it follows that module exactly.
 */
using UnityEngine;

namespace Eltalix
{
    public class AttachToPlayerModule : AttachTo
    {
        public override void Attach()
        {
            // If the manager or its module is missing, nothing changes and the object keeps its
            // current parent.
            if (!PlayerManager.instance || !PlayerManager.instance.PlayerModule)
            {
                return;
            }

            transform.SetParent(PlayerManager.instance.PlayerModule.transform);
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
        }
    }
}
