using UnityEngine;

namespace Eltalix
{
    /// <summary>
    /// The prefabs PlayerManager builds the player rig from.
    /// </summary>
    [CreateAssetMenu(menuName = "EltaLix/Player Rig Config")]
    public class PlayerRigConfig : ScriptableObject
    {
        public PlayerModule PlayerModulePrefab;
        public MovementController MovementControllerPrefab;
        public RaycastController RaycastControllerPrefab;
        public MenuManager PlayerMenuPrefab;
    }
}
