/*
 * Picks a snap point near a destination for the player to move to. Start makes the first instance
 * the singleton and gathers its child transforms as snap points, hiding their renderers and
 * colliders. getClosestSnapMovementPointForDestination filters points near the destination and
 * returns the one closest to the player, with the zero vector meaning no snap. TryGetSnapMovement
 * only reports that point and a facing, while AttemptSnapMovement teleports the player there. Both
 * refuse a snap that repeats the last one while the player stands on it.
 */
using UnityEngine;

public class SnapMovement : MonoBehaviour
{
	public static SnapMovement instance;
	
	public float allowedDistanceFromCollectible = 5.0f;
	float allowedDistanceFromCollectibleSquared;
	Transform[] allSnapMovementPoints;
	Vector3 root;
	float minimumDistanceToSnap = 4.0f;

	GameObject GhostGameObject;
	Vector3 lastSnapPosition;
	Vector3 lastOrigPosition;

    private void Awake()
    {
		root = new Vector3(0.0f, 0.0f, 0.0f);
    }
    void Start()
	{
		// Later instances return here with no point list; the static methods use the first
		// instance.
		if(instance == null)
		{
			instance = this;
			GhostGameObject = new GameObject();
		}
		else
		{
			return;
		}
	
		allSnapMovementPoints = gameObject.GetComponentsInChildren<Transform>();
		// GetComponentsInChildren includes this object's own transform first, so that entry is
		// blanked out to leave only the children.
		allSnapMovementPoints[0] = null;

		foreach(Transform snapMovementPoint in allSnapMovementPoints)
		{
			if (snapMovementPoint == null)
				continue;

			MeshRenderer snapMeshRenderer = snapMovementPoint.GetComponent<MeshRenderer>();
			if(snapMeshRenderer != null)
			{
				snapMeshRenderer.enabled = false;
			}

			BoxCollider snapCollider= snapMovementPoint.GetComponent<BoxCollider>();
			if (snapCollider != null)
			{
				snapCollider.enabled = false;
			}


		}

		allowedDistanceFromCollectibleSquared = allowedDistanceFromCollectible * allowedDistanceFromCollectible;
	}

    void Update()
    {
    }

	public Vector3 getClosestSnapMovementPointForDestination(Transform origTransform, Transform destTransform)
	{
		int moveIndex = -1;
		Vector3 closestPoint = new Vector3(0.0f, 0.0f, 0.0f);
		if (instance == null)
			return closestPoint;

		Transform[] validMovementPoints = new Transform[allSnapMovementPoints.Length];
		int numValidMovementPoints = 0;

		for (int i = 0; i < allSnapMovementPoints.Length; ++i)
		{
			Transform child = allSnapMovementPoints[i];
			if (child == null)
				continue;

			float childDistance = (child.position - destTransform.position).sqrMagnitude;

			// Squared distances are compared, so the default 5 units admits points within 25
			// squared units of the destination.
			if (childDistance <= allowedDistanceFromCollectibleSquared)
			{
				validMovementPoints[numValidMovementPoints++] = child;
			}
		}

		float shortestdistanceToPlayer = 10000.0f;
		float dHeight = 10000.0f;

		for (int i = 0; i < numValidMovementPoints; ++i)
		{
			Transform child = validMovementPoints[i];
			if(child != null)
			{
				dHeight = destTransform.position.y - child.position.y;
				// Skips points more than 1.6 units above the destination.
				if(dHeight < -1.6f)
				 continue;

				float distanceToPlayer = (child.position - origTransform.position).sqrMagnitude;

				if (distanceToPlayer < shortestdistanceToPlayer)
				{
			        shortestdistanceToPlayer = distanceToPlayer;
					closestPoint = child.position;
					moveIndex = i;
				}
			}
		}
		// This compares squared distance, so a nearest point within 2 units of the player yields
		// no snap. For example, 1.5 units gives 2.25 and returns root, while 3 units gives 9 and
		// returns the point. With no valid points the result stays zero, which equals root.
		if (shortestdistanceToPlayer < minimumDistanceToSnap)
			return root;

		return closestPoint;
	}

	public static bool TryGetSnapMovement(Transform destTransform, out Vector3 position, out Vector3 forward)
    {
		var playerTransform = Eltalix.PlayerManager.instance.transform;

		position = playerTransform.position;
		forward = playerTransform.forward;

		// Without an instance, the player's own position and forward are returned with false.
		if(instance)
		{
			return instance.TryGetSnapMovementPrivate(destTransform, out position, out forward);
		}

        return false;
    }

	private bool TryGetSnapMovementPrivate(Transform destTransform,
		out Vector3 snapPosition, out Vector3 snapForward)
    {
		var playerTransform = Eltalix.PlayerManager.instance.transform;

		snapForward = playerTransform.forward;
		snapPosition = getClosestSnapMovementPointForDestination(playerTransform, destTransform);

        if(!snapPosition.Equals(root))
        {
            // A snap is refused when the player already stands at the last snap position in x and
            // z and the same point is chosen again.
            if (playerTransform.position.x == lastSnapPosition.x)
            {
                if((playerTransform.position.z == lastSnapPosition.z &&
                    lastSnapPosition == snapPosition))
                {
                    return false;
                }
            }

            lastOrigPosition = playerTransform.position;
            lastSnapPosition = snapPosition;

			// The facing points from the snap point to the destination, flattened to the
			// horizontal plane.
			snapForward = destTransform.position - snapPosition;
			snapForward.y = 0;

			GhostGameObject.transform.SetPositionAndRotation(snapPosition, GhostGameObject.transform.rotation);

            return true;
        }

        return false;
	}

	public static bool AttemptSnapMovement(Transform destTransform)
	{
		if (instance != null)
		{
			return instance.AttemptSnapMovementPrivate(destTransform);
		}

		return false;
	}

	bool AttemptSnapMovementPrivate(Transform destTransform)
	{
		var playerTransform = Eltalix.PlayerManager.instance.transform;
		var posToMoveTo = getClosestSnapMovementPointForDestination(playerTransform, destTransform);

		if (!posToMoveTo.Equals(root))
		{
			if (playerTransform.position.x == lastSnapPosition.x)
			{
				if ((playerTransform.position.z == lastSnapPosition.z &&
					lastSnapPosition == posToMoveTo))
				{
					return false;
				}
			}

			lastOrigPosition = playerTransform.position;
			lastSnapPosition = posToMoveTo;
			GhostGameObject.transform.SetPositionAndRotation(posToMoveTo, GhostGameObject.transform.rotation);
			Eltalix.PlayerManager.instance.movementController.QuickTeleportTo(posToMoveTo, true);
			SiteManager.instance.CloseAllAudioUI();

			Eltalix.InputManager.Adapter.ButtonLock = false;
			return true;
		}

		return false;
	}
}
