/*
 * Loads one chunk scene at a time beside the base scene. LoadChunk refuses to start while the
 * static loading flag is set, then starts a coroutine. The coroutine calls the overlay, unloads
 * every other listed chunk scene, loads the chosen one if needed, and then sets the toggles,
 * skybox and current index. The flag and index are static, so they are shared by all instances.
 */
using System.Collections;
using Eltalix;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// This class handles loading the game chunks.
/// </summary>

public class ChunkLoader : MonoBehaviour
{
    /// <summary>
    /// Maps chunk numbers to build indices, e.g. LoadChunk(2) uses ChunkSceneIndices[2].
    /// </summary>
    [SerializeField] private int[] ChunkSceneIndices;
    [SerializeField] private Material[] RiftSkyboxes, GearSkyboxes;
    [SerializeField] private ToggleCollection toggleCollection;
    
    private static int currentChunkSceneIndex;
    private static bool isChunkLoading = false;
    public static bool IsLoadingChunk => isChunkLoading;
    
    void Start()
    {
        LoadChunk(0);
    }

    public void LoadChunk(int chunk)
    {
        // A call made during a load is dropped, not queued.
        if (isChunkLoading)
        {
            Debug.LogWarning("Trying to load more than one chunk at a time.");
            return;
        }

        isChunkLoading = true;
        StopAllCoroutines();
        StartCoroutine(LoadChunkCR(chunk));
    }
    
    private IEnumerator LoadChunkCR(int chunk)
    {
        // The chunk must be a valid index into both ChunkSceneIndices and GearSkyboxes.
        int chunkSceneIndex = ChunkSceneIndices[chunk];
        
        NexusManager.instance.ActivateOverlay(chunkSceneIndex, 0.3f);
        yield return new WaitForSeconds(0.3f);
        
        AsyncOperation async = new AsyncOperation();
        for (int i = 0; i < ChunkSceneIndices.Length; i++)
        {
            int unloadIndex = ChunkSceneIndices[i];
            if (unloadIndex == chunkSceneIndex) continue;
            
            // A null handle means there is nothing to wait on.
            async = null;
            try
            {
                async = SceneManager.UnloadSceneAsync(unloadIndex);
            }
            catch
            {
                // If the unload throws, the null handle makes the wait loop skip this scene.
                async = null;
            }
            while (async != null && !async?.isDone == true) yield return null;
        }
        
        // Additive mode keeps the base scene loaded beside the chunk. A chunk that is still loaded
        // is kept as it is, not loaded a second time.
        if (!SceneManager.GetSceneByBuildIndex(chunkSceneIndex).isLoaded)
            async = SceneManager.LoadSceneAsync(chunkSceneIndex, LoadSceneMode.Additive);
        while (async != null && !async?.isDone == true) yield return null;

        
        // This is set only after loading ends, so GetActiveChunkSceneIndex reports the previous
        // chunk during a load.
        currentChunkSceneIndex = chunkSceneIndex;
        
        // Only build indices 5 and 6 change the toggles; other chunks leave them unchanged.
        if (toggleCollection)
        {
            if (currentChunkSceneIndex == 5)
                toggleCollection.EnableAll();
            else if (currentChunkSceneIndex == 6)
                toggleCollection.DisableAll();
        }

        RenderSettings.skybox = GearSkyboxes[chunk];

        NexusManager.instance.ResetOverlay(0.3f);
        // The flag is cleared last, so new loads are refused until the skybox and overlay are
        // reset.
        isChunkLoading = false;
    }

    public static int GetActiveChunkSceneIndex()
    {
        return currentChunkSceneIndex;
    }
}
