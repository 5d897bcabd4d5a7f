/*
 * Builds the player rig. Awake registers the static instance, applies platform shaders, and
 * instantiates each assigned prefab as a child of this object; OnDestroy reverts the shaders.
 * LevelManager waits until raycastController and movementController are non-null before placing
 * the player. Both LevelManager and GetForwardAdjustedForCamera read RoomScaleCamera, which is
 * assigned from outside.
 */
using UnityEngine;
using Sirenix.OdinInspector;

namespace Eltalix
{
    // Spawns and initializes all instances necessary to run the player.
    [SelectionBase]
    public class PlayerManager : MonoBehaviour
    {
        [BoxGroup("Prefabs")]
        [SerializeField] private PlayerModule _playerModulePrefab;
        [BoxGroup("Prefabs")]
        [SerializeField] private MovementController _movementControllerPrefab;
        [BoxGroup("Prefabs")]
        [SerializeField] private RaycastController _raycastControllerPrefab;
        [BoxGroup("Prefabs")]
        [SerializeField] private MenuManager _playerMenuPrefab;

        [SerializeField] private PlatformDependentMaterials platformDependentMaterials;

        public RaycastController raycastController;
        public MovementController movementController;
        public Collider playerCollider;
        public Transform floor;

        [Header("Audio")]
        public Transform narrationPlayer;

        // Singleton
        public static PlayerManager instance;

        public static int PreviousSceneIndex { get; private set; }
        public static int CurrentSceneIndex { get; private set; }

        // Player

        public PlayerModule PlayerModule { get; private set; }
        public Transform RoomScaleCamera { get; set; }   // The camera of the player's headset
        public MenuManager PlayerMenu { get; set; }
        public SkyboxViewer SkyboxViewer { get; set; }

        public const float Height = 1.75f;

        private Vector3 oldPos;

        private void Awake()
        {
            // A second PlayerManager only logs an error; the assignment below still replaces
            // instance with the newest one.
            if (instance != null)
            {
                Debug.LogError("PlayerManager.Start: Another instance of PlayerManager found here", instance);
            }

            instance = this;
            platformDependentMaterials.ApplyPlatformShaders();

            // Each prefab is optional; when one is unassigned, the matching field keeps whatever
            // the inspector holds, which may be null.
            if (_playerModulePrefab)
            {
                PlayerModule = Instantiate(_playerModulePrefab, transform);
            }

            if (_movementControllerPrefab)
            {
                movementController = Instantiate(_movementControllerPrefab, transform);
            }

            if (_raycastControllerPrefab)
            {
                raycastController = Instantiate(_raycastControllerPrefab, transform);
            }

            if (_playerMenuPrefab)
            {
                PlayerMenu = Instantiate(_playerMenuPrefab, transform);
            }
        }

        private void OnDestroy()
        {
            platformDependentMaterials.RevertToDefault();
        }

        public static void SetCurrentSceneIndex(int index)
        {
            // Both indices start at 0; calling with 3 then 5 leaves Previous at 3 and Current at
            // 5.
            PreviousSceneIndex = CurrentSceneIndex;
            CurrentSceneIndex = index;
        }

        public Vector3 GetForwardAdjustedForCamera(Vector3 cameraForward)
        {
            // Subtracts the headset's local yaw from the yaw of cameraForward and returns a
            // horizontal unit vector at that angle. For example, a cameraForward yaw of 90 and a
            // headset local yaw of 30 give 60, so roughly (0.87, 0, 0.5).
            float angle = Quaternion.LookRotation(cameraForward).eulerAngles.y - RoomScaleCamera.localEulerAngles.y;
            var result = Quaternion.AngleAxis(angle, Vector3.up) * Vector3.forward;
            return result;
        }

        public void SetupPlayerRig(PlayerRigConfig newConfig)
        {
            // Only replaces the prefab references and instantiates nothing here, since Awake is
            // where these prefabs are read.
            _playerModulePrefab = newConfig.PlayerModulePrefab;
            _movementControllerPrefab = newConfig.MovementControllerPrefab;
            _raycastControllerPrefab = newConfig.RaycastControllerPrefab;
            _playerMenuPrefab = newConfig.PlayerMenuPrefab;
        }
    }
}
