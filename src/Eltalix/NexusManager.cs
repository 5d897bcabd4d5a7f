/*
 * Moves the player between scenes behind a fade overlay and publishes the transition state in
 * static flags and callbacks. A load routine sets IsLoading and starts the overlay coroutine,
 * which fades the camera to black and shows the overlay turned to the player's yaw. The routine
 * then loads the target scene as a single load, makes it active and unloads any leftover scene.
 * When Unity reports the active scene change, the index is stored in PlayerManager and, unless a
 * ChunkLoader exists, ResetOverlay fades the level back in. Only one overlay coroutine runs at a
 * time: starting either one stops the current one.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Eltalix
{
    public class NexusManager : MonoBehaviour
    {
        /// <summary>
        /// True from the start of a load until ResetOverlay begins fading back in.
        /// </summary>
        public static bool IsLoading = false;
        /// <summary>
        /// Stays true through both fades and is cleared only at the end of ResetOverlayCR.
        /// </summary>
        public static bool IsTransitioningWithOverlay = false;

        /// <summary>
        /// Each callback starts as an empty delegate so that it can be invoked without a null
        /// check; listeners add handlers with +=.
        /// </summary>
        public static System.Action<int> OnActiveSceneChanged = new System.Action<int>((a) => { return; });
        public static System.Action<int> OnSceneLoaded = new System.Action<int>((a) => { return; });

        public static System.Action<float> OnBeginFadeToOverlay = new System.Action<float>((a) => { return; });
        public static System.Action OnEndFadeToOverlay = new System.Action(() => { return; });

        public static System.Action<float> OnBeginFadeToLevel = new System.Action<float>((a) => { return; });
        public static System.Action OnEndFadeToLevel = new System.Action(() => { return; });

        public static NexusManager instance;
        
        /// <summary>
        /// Handle to whichever overlay coroutine is running, so that a new fade can stop it first.
        /// </summary>
        private Coroutine _overlayRoutine;

        private void Awake()
        {
            // If an instance already exists, it stays the instance and this later object is
            // destroyed.
            if (instance)
            {
                Destroy(gameObject);
                return;
            }

            instance = this;
        }

        void Start()
        {
            // The screen goes black at once (duration 0); a later ResetOverlay fades it in.
            CameraFader.FadeTo(Color.black, 0.0f);
        }

        void OnEnable()
        {
            // Each subscription is undone in OnDisable, so a disabled or destroyed manager stops
            // getting scene events.
            SceneManager.sceneLoaded += SceneLoaded;
            SceneManager.sceneUnloaded += SceneUnloaded;
            SceneManager.activeSceneChanged += ActiveSceneChanged;
        }
        void OnDisable()
        {
            SceneManager.sceneLoaded -= SceneLoaded;
            SceneManager.sceneUnloaded -= SceneUnloaded;
            SceneManager.activeSceneChanged -= ActiveSceneChanged;
        }

        void ActiveSceneChanged(Scene previous, Scene active)
        {
            // Stored before OnActiveSceneChanged fires, so the index is already current when
            // listeners run.
            PlayerManager.SetCurrentSceneIndex(active.buildIndex);

            OnActiveSceneChanged(active.buildIndex);

            // While any ChunkLoader object exists, the overlay is left up and is not reset from
            // here.
            bool chunksAreLoading = FindObjectOfType<ChunkLoader>() != null;
            if (chunksAreLoading == false)
            {
                ResetOverlay();
            }
        }

        void SceneLoaded(Scene scene, LoadSceneMode mode)
        {
            OnSceneLoaded(scene.buildIndex);
        }
        void SceneUnloaded(Scene scene)
        {
        }

        void Update()
        {
            if (VRPlatformManager.CurrentPlatform.HasVrFocus == false || VRPlatformManager.CurrentPlatform.IsHmdPresent == false)
            {
                return;
            }
        }
        
        //----------------
        // Fade Overlay
        //----------------
        public void ActivateOverlay(int scene, float fadeDuration = 0.6f)
        {
            if (_overlayRoutine != null)
            {
                StopCoroutine(_overlayRoutine);
            }

            IsLoading = true;
            IsTransitioningWithOverlay = true;

            // fadeDuration only reaches OnBeginFadeToOverlay; the camera fade inside uses a fixed
            // 0.3 seconds.
            _overlayRoutine = StartCoroutine(ActivateOverlayCR(fadeDuration));
        }

        public void ResetOverlay(float fadeDuration = 0.6f)
        {
            if (_overlayRoutine != null)
            {
                StopCoroutine(_overlayRoutine);
            }

            IsLoading = false;
            // Stays true during the fade back in, even though loading is over.
            IsTransitioningWithOverlay = true;

            _overlayRoutine = StartCoroutine(ResetOverlayCR(fadeDuration));
        }

        IEnumerator ActivateOverlayCR(float fadeDuration)
        {
            OnBeginFadeToOverlay(fadeDuration);

            // Both waits in this routine use scaled time, so a time scale of zero holds the
            // overlay back.
            CameraFader.FadeTo(Color.black, 0.3f);

            // Allow camera fader to go mostly all the way
            yield return new WaitForSeconds(0.3f);

            // Turn on the fader overlay
            OverlayController.SetActive(true);

            // Rotation the Overlay content to face the forward direction of the player
            // Uses only the camera's yaw, so the overlay faces where the player looks but stays
            // level.
            Vector3 playerEuler = new Vector3(0, PlayerManager.instance.RoomScaleCamera.eulerAngles.y, 0);
            OverlayController.SetRotation(playerEuler);

            OnEndFadeToOverlay();

            // Finish fading out any remaining screens
            yield return new WaitForSeconds(0.3f);
        }

        IEnumerator ResetOverlayCR(float fadeDuration)
        {
            // Waits one unscaled second before fading in, whatever the time scale.
            yield return new WaitForSecondsRealtime(1f);

            OnBeginFadeToLevel(fadeDuration);

            // Gradually remove the overlay while the camera fader fuzzes out
            OverlayController.SetActive(false);
            CameraFader.FadeTo(Color.clear, fadeDuration);

            // The transition flag clears only after the full fade has elapsed.
            yield return new WaitForSeconds(fadeDuration);

            IsTransitioningWithOverlay = false;

            OnEndFadeToLevel();

            yield return null;
        }

        public void RotateOverlayToFront()
        {
            // Uses the player root's full local rotation, not the camera yaw alone as in
            // ActivateOverlayCR.
            OverlayController.SetRotation(PlayerManager.instance.transform.localRotation);
        }

        //--------------
        // Load Scene
        //--------------
        public void LoadNexus()
        {
            // The scene being left is passed along so that the routine knows what to unload.
            StartCoroutine(LoadNexusRoutine(PlayerManager.CurrentSceneIndex));
        }

        public void LoadIntro()
        {
            StartCoroutine(LoadIntroRoutine(PlayerManager.CurrentSceneIndex));
        }

        public void LoadLevel(SceneIndices.Scene index)
        {
            // Each case starts its own coroutine; an unknown index returns before the menu is
            // hidden.
            switch (index)
            {
                case SceneIndices.Scene.NEX: LoadNexus(); break;
                case SceneIndices.Scene.MEV: LoadMesaVerde(); break;
                case SceneIndices.Scene.CHV: LoadChavin(); break;
                case SceneIndices.Scene.AYT: LoadAyutthaya(); break;
                case SceneIndices.Scene.RUS: LoadRushmore(); break;
                case SceneIndices.Scene.INTRO: LoadIntro(); break;
                default: return;
            };

            MenuManager.SetActive(false);
        }

        public void LoadMesaVerde()
        {
            StartCoroutine(LoadLevelRoutine(SceneIndices.MEV));
        }

        public void LoadChavin()
        {
            StartCoroutine(LoadLevelRoutine(SceneIndices.CHV));
        }

        public void LoadAyutthaya()
        {
            StartCoroutine(LoadLevelRoutine(SceneIndices.AYT));
        }

        public void LoadRushmore()
        {
            StartCoroutine(LoadLevelRoutine(SceneIndices.RUS));
        }

        /// <summary>
        /// A single load unloads every other scene, so a scene is unloaded here only if it is still
        /// loaded; otherwise there is nothing to wait for.
        /// </summary>
        static AsyncOperation UnloadIfLoaded(int sceneIndex)
        {
            // Callers loop while the operation is non-null and not done, so a null result ends
            // their wait at once.
            return SceneManager.GetSceneByBuildIndex(sceneIndex).isLoaded ? SceneManager.UnloadSceneAsync(sceneIndex) : null;
        }

        IEnumerator LoadNexusRoutine(int sceneToUnload)
        {            
            IsLoading = true;
            yield return null; //Wait to allow ScreenFader title card to spawn if it's active

            ActivateOverlay(SceneIndices.NEX);

            CameraFader.FadeTo(Color.black, 0.3f);
            // Allow camera fader to go mostly all the way
            yield return new WaitForSeconds(0.3f);

            // Now, let's transition to the next scene
            yield return new WaitForSecondsRealtime(1f);

            // A default single-mode load replaces all loaded scenes when it completes, so
            // UnloadIfLoaded below acts only on a scene that is still loaded.
            AsyncOperation async = SceneManager.LoadSceneAsync(SceneIndices.NEX);
            while (async != null && !async.isDone)
            {
                yield return null;
            }
            SceneManager.SetActiveScene(SceneManager.GetSceneByBuildIndex(SceneIndices.NEX));

            // The Nexus is not unloaded directly. The chunk scene reported by ChunkLoader is
            // unloaded instead.
            if (sceneToUnload != SceneIndices.NEX)
            {
                // This unload is started but not awaited before asset cleanup.
                UnloadIfLoaded(sceneToUnload);
            }
            else
            {
                UnloadIfLoaded(ChunkLoader.GetActiveChunkSceneIndex());
            }
            Resources.UnloadUnusedAssets();
        }

        IEnumerator LoadIntroRoutine(int sceneToUnload)
        {
            IsLoading = true;
            yield return null; //Wait to allow ScreenFader title card to spawn if it's active

            ActivateOverlay(SceneIndices.INTRO);

            CameraFader.FadeTo(Color.black, 0.3f);
            // Allow camera fader to go mostly all the way
            yield return new WaitForSeconds(0.3f);

            // Now, let's transition to the next scene
            yield return new WaitForSecondsRealtime(1f);

            AsyncOperation async = SceneManager.LoadSceneAsync(SceneIndices.INTRO);
            while (async != null && !async.isDone)
            {
                yield return null;
            }
            SceneManager.SetActiveScene(SceneManager.GetSceneByBuildIndex(SceneIndices.INTRO));

            // The same choice of scene as in LoadNexusRoutine, but here each unload is awaited
            // before unused assets are released.
            if (sceneToUnload != SceneIndices.NEX)
            {
                async = UnloadIfLoaded(sceneToUnload);
                while (async != null && !async.isDone)
                {
                    yield return null;
                }
            }
            else
            {
                async = UnloadIfLoaded(ChunkLoader.GetActiveChunkSceneIndex());
                while (async != null && !async.isDone)
                {
                    yield return null;
                }
            }

            Resources.UnloadUnusedAssets();
        }

        IEnumerator LoadLevelRoutine(int levelIndex)
        {
            IsLoading = true;
            yield return null;

            // This overlay run fades the camera too, alongside the FadeTo below.
            ActivateOverlay(levelIndex);

            // Z-transition
            CameraFader.FadeTo(Color.black, 0.3f);
            yield return new WaitForSeconds(0.3f);
            yield return new WaitForSecondsRealtime(1f);

            AsyncOperation async = SceneManager.LoadSceneAsync(levelIndex);
            while (async != null && !async.isDone)
            {
                yield return null;
            }

            // The single load has unloaded the Nexus already; the overlay is the load screen.
            async = UnloadIfLoaded(SceneIndices.NEX);
            while (async != null && !async.isDone)
            {
                yield return null;                
            }

            
            Resources.UnloadUnusedAssets();
            // Here the level is made active only after the Nexus unload and asset cleanup, whereas
            // the other two routines set it right after the load.
            SceneManager.SetActiveScene(SceneManager.GetSceneByBuildIndex(levelIndex));

            yield break;
        }
    }
}
