/*
 * Activates or deactivates every GameObject in a serialized list at once, skipping entries that
 * are unassigned or destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class ToggleCollection : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> GameObjectsToToggle;

    public void DisableAll()
    {
        EnableAll(enabled: false);
    }

    public void EnableAll()
    {
        EnableAll(enabled: true);
    }

    private void EnableAll(bool enabled)
    {
        foreach (GameObject gameObject in GameObjectsToToggle)
        {
            if (gameObject)
            {
                gameObject.SetActive(enabled);
            }
        }
    }
}
