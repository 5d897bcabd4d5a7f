/*
 * Holds a destination and sends the player there. It either slow-teleports directly or, when
 * chunk-load listeners are configured, fires them and hands itself to the movement controller to
 * move after loading. The destination is _teleportPoint when set, otherwise a serialized offset
 * turned into a world position in Awake.
 */
using Eltalix;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class TeleportToPoint : MonoBehaviour
{
    [SerializeField]
    private Transform _teleportPoint;

    [SerializeField, FormerlySerializedAs("m_Point")]
    public Vector3 _relativePosition;

    public bool isChunkLoader;
    public UnityEvent OnChunkLoad;

    public Transform Point { get { return this._teleportPoint; } }
    public Vector3 Position { get { return GetPosition(); } }

    private void Awake()
    {
        // Runs once, fixing the position relative to where this object starts; moving the object
        // later does not change it.
        _relativePosition += transform.position;
    }
    public Vector3 GetPosition()
    {
        if (this._teleportPoint)
        {
            return this._teleportPoint.position;
        }
        return _relativePosition;
    }
    public void Activate()
    {
        // Only listeners set up in the Inspector are counted; listeners added by AddListener at
        // runtime don't lead to this path.
        if (OnChunkLoad.GetPersistentEventCount() > 0)
        {
            Debug.Log("TeleportToPoint requires a ChunkLoad", this);
            OnChunkLoad.Invoke();

            PlayerManager.instance.movementController.MoveAfterChunkLoad(this);
            return;
        }

        DoSlowTeleport();
    }

    public void DoSlowTeleport()
    {
        // Unlike GetPosition, the slow teleport needs the transform and never falls back to
        // _relativePosition.
        if (!this._teleportPoint)
        {
            Debug.LogError("Missing a reference to a teleport point. ");
            return;
        }

        MenuManager.SetActive(false);

        MovementController movementController = PlayerManager.instance.movementController;
        if (movementController)
        {
            movementController.SlowTeleportTo(this._teleportPoint);
        }
    }
}
