using UnityEngine;

public class NexusHallCollider : MonoBehaviour
{
    [SerializeField] NexusExhibitAudio exhibitAudio;

    /// <summary>
    /// Reacts only to colliders tagged MainCamera, and the branch body is empty.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "MainCamera")
        {

        }
    }
}
