using UnityEngine;

public class NexusHallCollider : MonoBehaviour
{
    [SerializeField] NexusExhibitAudio exhibitAudio;

    /// <summary>
    /// Reacts only to colliders tagged MainCamera: the exhibit audio moves to this hall.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "MainCamera")
        {
            exhibitAudio.ChangeLobby(transform);
        }
    }
}
