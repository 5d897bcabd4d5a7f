/*
 * Before the first scene loads, spawns one persistent copy of the player rig prefab and one of the
 * nexus manager prefab from Resources, and exposes them through static properties. Each method
 * returns early if its instance already exists.
 */
using UnityEngine;

namespace Eltalix
{
    public class Game : MonoBehaviour
    {
        public static Game Instance  { get; private set; }
        public static NexusManager NexusInstance { get; private set; }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void CreateInstance()
        {
            if (Instance)
            {
                return;
            }

            var prefab = Resources.Load<Game>("PlayerRig");

            if (!prefab)
            {
                Debug.LogErrorFormat("[Game] No Prefab found at \"Resources/{0}\"", "PlayerRig");
                return;
            }

            // Deactivating the prefab first makes the clone start inactive. Its Awake and OnEnable
            // then run only after Instance is assigned and the object is marked to survive scene
            // loads.
            prefab.gameObject.SetActive(false);

            Instance = Instantiate(prefab);
            DontDestroyOnLoad(Instance.gameObject);

            Instance.gameObject.SetActive(true);
            // Sets the prefab back to active after cloning.
            prefab.gameObject.SetActive(true);
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void CreateNexusInstance()
        {
            if (NexusInstance)
            {
                return;
            }

            var prefab = Resources.Load<NexusManager>("NexusManager");

            if (!prefab)
            {
                Debug.LogErrorFormat("[Game] No Prefab found at \"Resources/{0}\"", "NexusManager");
                return;
            }

            // Uses the same inactive-clone order as above, so the manager's startup code already
            // sees NexusInstance assigned.
            prefab.gameObject.SetActive(false);

            NexusInstance = Instantiate(prefab);
            DontDestroyOnLoad(NexusInstance.gameObject);

            NexusInstance.gameObject.SetActive(true);
            prefab.gameObject.SetActive(true);
        }
    }
}
