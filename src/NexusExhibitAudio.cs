/*
 * Moves the lobby sound parent onto a given transform's position and rotation; NexusHallCollider
 * calls it with its own transform.
 */
using UnityEngine;

public class NexusExhibitAudio : MonoBehaviour
{
    [SerializeField] Transform lobbySfxParent;
    
    public void ChangeLobby(Transform newTransform)
    {
        lobbySfxParent.position = newTransform.position;
        lobbySfxParent.rotation = newTransform.rotation;
    }
}
