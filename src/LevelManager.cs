/*
 * Holds per-scene player settings and spawning. OnEnable copies the inspector flags into static
 * fields and subscribes to NexusManager's scene-change event, which refreshes collectibles and
 * starts InitializeScene. That coroutine waits for the needed managers and turns and places the
 * rig at a one-shot override point or this scene's spawn. It then hides the floors, optionally
 * starts the tutorial, and unlocks input after the overlay transition.
 */
using Eltalix;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelManager : MonoBehaviour
{
    public static LevelManager instance;

    // Static states
    public static bool LocomotionEnabled = true;
    public static bool RaycastEnabled = true;
    public static bool RotationEnabled = true;
    public static bool RaycastAlwaysOn = true;
    public static bool SnapToFloor = true;

    // Spawn
    public static bool HasSpawnPointOverride;
    public delegate void OverrideSpawnPositionHandler(ref Vector3 position, ref Vector3 euler);
    /// <summary>
    /// Starts as an empty handler so it can be invoked with no subscribers; subscribers may rewrite
    /// the spawn position and euler angles by reference before they are applied.
    /// </summary>
    public OverrideSpawnPositionHandler OnOverrideSpawnPosition = (ref Vector3 a, ref Vector3 c) => { };
    private static Vector3 overrideSpawnPosition;
    private static Vector3 overrideSpawnEuler;

    [SerializeField] private Transform _spawnPoint;
    [SerializeField] private float _headsetGazeDistance = 10f; // (metres) if headset doesn't hit ground, we teleport it to this distance away on the horizon
    public float HeadsetGazedistance { get { return _headsetGazeDistance; } }
    public Vector3 spawnPos;
    public Vector3 spawnRot;
    public Vector3 SpawnPosition
    {
        get
        {
            // An assigned spawn point transform wins over the plain spawnPos vector; SpawnEuler
            // follows the same rule.
            return _spawnPoint ? _spawnPoint.position : spawnPos;
        }
    }
    public Vector3 SpawnEuler
    {
        get
        {
            return _spawnPoint ? _spawnPoint.eulerAngles : spawnRot;
        }
    }

    // Misc.
    [SerializeField] private Transform floors;
    public AudioClip levelEnter;
    public AudioClip levelExit;
    public Transform[] levelEnvTransforms; //holds level props; e.g., signs, pigeons, etc., for quick deactivation during training

    [SerializeField] private bool _locomotionEnabled = true;
    [SerializeField] private bool _raycastEnabled = true;
    [SerializeField] private bool _rotationEnabled = true;
    [SerializeField] private bool _raycastAlwaysOn = true;
    [SerializeField] private bool _snapToFloor = true;

    [SerializeField] private bool _showTutorial;

    private void Start() { }

    private void OnEnable()
    {
        instance = this;
        NexusManager.OnActiveSceneChanged += ActiveSceneChanged;

        // Copy fields into static properties
        LocomotionEnabled = _locomotionEnabled;
        RaycastEnabled = _raycastEnabled;
        RotationEnabled = _rotationEnabled;
        RaycastAlwaysOn = _raycastAlwaysOn;
        SnapToFloor = _snapToFloor;
    }

    private void OnDisable()
    {
        NexusManager.OnActiveSceneChanged -= ActiveSceneChanged;
    }

    public static void SetOverrideSpawnPoint(Transform point)
    {
        Debug.Log("Set Override Point");
        HasSpawnPointOverride = true;
        // Raises the stored point by the player height, so a point at (2, 0, 5) is stored as (2,
        // 1.75, 5); the landing raycast later starts from there.
        overrideSpawnPosition = point.position + new Vector3(0, PlayerManager.Height, 0);
        overrideSpawnEuler = point.eulerAngles;
    }

    public static void ResetOverrideSpawnPoint()
    {
        HasSpawnPointOverride = false;
    }

    private void ActiveSceneChanged(int sceneIndex)
    {
        // A failure while refreshing collectibles is logged and answered with a collectible reset;
        // scene initialization starts either way.
        try
        {
            GalleryManager.instance.RefreshCollectibles();
        }
        catch
        {
            Debug.LogWarning("Exception caught on Level Manager when Updating Collectibles");
            MenuManager.instance.__ResetCollectibles();
        }
        StartCoroutine(InitializeScene());
    }

    private IEnumerator InitializeScene()
    {
        // Wait until we've the manager instances we need

        while (NexusManager.instance == null)
        {
            yield return null;
        }

        // Polls once per frame until PlayerManager and both of its controllers exist.
        while ((PlayerManager.instance == null || PlayerManager.instance.raycastController == null || PlayerManager.instance.movementController == null))
        {
            yield return null;
        }

        // The tutorial managers are waited for only when this scene shows the tutorial.
        while (_showTutorial && (TextTutorialManager.instance == null || MenuManager.instance == null))
        {
            yield return null;
        }

        Debug.LogFormat("[LevelManager] all instances present: begin initializing scene ({0}.unity)", SceneManager.GetActiveScene().name);

        // Reset and initialize the player's position

        bool useOverride = HasSpawnPointOverride && PlayerManager.CurrentSceneIndex == SceneIndices.NEX;
        if (useOverride)
        {
            HasSpawnPointOverride = false;
        }

        Vector3 pos = useOverride ? overrideSpawnPosition : SpawnPosition;
        Vector3 eul = useOverride ? overrideSpawnEuler : SpawnEuler;

        OnOverrideSpawnPosition(ref pos, ref eul);

        // Removes the headset's local yaw so that after the rig turns, rig yaw plus headset yaw
        // equals the spawn yaw. For example, a spawn yaw of 90 with a headset yaw of 30 turns the
        // rig to 60.
        eul -= new Vector3(0, PlayerManager.instance.RoomScaleCamera.localEulerAngles.y, 0);

        PlayerManager.instance.raycastController.ResetAvatar();
        PlayerManager.instance.transform.eulerAngles = eul;
        NexusManager.instance.RotateOverlayToFront();

        PlayerManager.instance.movementController.ResetOrientation(false);

        RaycastHit hit;
        // Casts up to 20 units down on the movement layers; without a hit, the rig is placed at
        // the raw position, override height included.
        if (Physics.Raycast(pos, Vector3.down, out hit, 20, PlayerManager.instance.raycastController.MovementRaycastLayers))
        {
            PlayerManager.instance.movementController.MoveTo(hit.point, false);
        }
        else
        {
            PlayerManager.instance.transform.position = pos;
        }

        // Runs after the raycast, so floor colliders on the movement layers still count for the
        // landing hit.
        SetFloorsActive(false);

        if (_showTutorial)
        {
            TextTutorialManager.instance.BeginTutorial();
        }

        while (NexusManager.IsTransitioningWithOverlay)
        {
            yield return null;
        }

        if (InputManager.Adapter)
        {
            // Unlock input adapter after Nexus fade out completes.
            InputManager.Adapter.ButtonLock = false;
        }

        // Loading is complete.
    }

    public void SetFloorsActive(bool active)
    {
        if (floors)
        {
            floors.gameObject.SetActive(active);
        }
    }
}
