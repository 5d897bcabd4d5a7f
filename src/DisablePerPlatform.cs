/*
 * Holds a serialized array of objects that is set in the inspector.
 */
using UnityEngine;

public class DisablePerPlatform : MonoBehaviour
{
    [SerializeField]
    GameObject[] objectsToDisable;

    private void Awake()
    {
    }
}
