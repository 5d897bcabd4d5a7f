/*
 * Checks the game's scene flow end to end: the boot that builds the persistent rig and managers,
 * the intro video and both ways into the Nexus, faded level loads with their events and spawn
 * placement, and the Nexus door that swaps chunk scenes. Each test boots a fresh world through
 * Museum and advances time with wait commands. Assertions therefore read state only after enough
 * simulated seconds have passed for a fade or load to finish.
 */
using System.Linq;
using MelteRel;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Eltalix.Tests
{
    public class SceneTests
    {
        // Boot.
        [Fact]
        public void BootBuildsTheRigTheNexusManagerAndTheAudioPool()
        {
            Museum.Boot();
            Assert.Equal("PlayerRig(Clone)", Game.Instance.name);
            Assert.Equal("DontDestroyOnLoad", Game.Instance.gameObject.scene.name);
            Assert.Equal("DontDestroyOnLoad", Game.NexusInstance.gameObject.scene.name);
            var player = PlayerManager.instance;
            Assert.True(player.PlayerModule && player.movementController && player.raycastController && player.PlayerMenu);
            Assert.Equal(Camera.main.transform, player.RoomScaleCamera);
            // The terrain material sits in a non-public field, so reflection reads the first entry
            // of its platform-dependent list to check that the mobile shader was applied.
            var terrain = ((PlatformDependentMaterials)typeof(PlayerManager).GetField("platformDependentMaterials",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(player)).Materials[0].Material;
            Assert.Equal("Mobile/Diffuse", terrain.shader.name);
            var director = GameObject.Find("Audio Director");
            Assert.Equal(10, director.GetComponentsInChildren<AudioPlayer>().Length);
            Assert.Equal("SFX", AudioDirector.DefaultGroup.name);
            Assert.True(((ShaderVariantCollection)Resources.Load("ShaderCollection-Mobile")).isWarmedUp);
            // A second manager leaves the live one in place and goes itself.
            var second = new GameObject("Second Nexus").AddComponent<NexusManager>();
            // One step lets the duplicate manager run its startup and destroy itself; a destroyed
            // Unity object then converts to false.
            Host.Step();
            Assert.False(second);
            Assert.True(Game.NexusInstance);
            Assert.Same(Game.NexusInstance, NexusManager.instance);
            // Shutdown must put the terrain back on the Standard shader, so the mobile swap does
            // not remain after the run.
            Host.Shutdown();
            Assert.Equal("Standard", terrain.shader.name);
        }

        // A missing prefab logs its error and the rest goes on.
        [Fact]
        public void BootWithoutTheNexusPrefabLogsAndGoesOn()
        {
            Museum.Boot();
            // The host is reset and the world registered again, so the start below runs on a clean
            // host with only the NexusManager resource mapped to null.
            Host.Reset();
            Host.Echo = false;
            World.Register();
            Host.Resource("NexusManager", null);
            Host.Start(typeof(Game).Assembly);
            Assert.True(Museum.Logged("[Game] No Prefab found at \"Resources/NexusManager\""));
            Assert.True(Game.Instance);
        }

        // The title video is prepared and plays; the skip tap loads the Nexus.
        [Fact]
        public void IntroPlaysTheTitleVideoAndATapSkipsToTheNexus()
        {
            Museum.Boot();
            Museum.Do("wait 4");
            var video = Museum.Get<UnityEngine.Video.VideoPlayer>("Tutorial");
            Assert.Equal(SceneIndices.INTRO, PlayerManager.CurrentSceneIndex);
            Assert.True(video.isPrepared && video.isPlaying);
            Museum.Do("tap", "wait 6");
            Assert.Equal(SceneIndices.NEX, PlayerManager.CurrentSceneIndex);
        }

        // At the video's end the Nexus loads.
        [Fact]
        public void IntroLoadsTheNexusWhenTheVideoEnds()
        {
            Museum.Boot();
            // With no tap, 25 seconds lets the title video end on its own and trigger the load.
            Museum.Do("wait 25");
            Assert.Equal(SceneIndices.NEX, PlayerManager.CurrentSceneIndex);
        }

        // Scene loads with the fade overlay.
        [Fact]
        public void LoadLevelFadesShowsTheOverlayAndChangesScene()
        {
            Museum.ToNexus();
            int changed = -1;
            var loaded = new System.Collections.Generic.List<int>();
            // Handlers are attached only after reaching the Nexus, so they capture just the events
            // of the load below; loaded must hold the level's index exactly once.
            NexusManager.OnActiveSceneChanged += i => changed = i;
            NexusManager.OnSceneLoaded += loaded.Add;
            var overlay = Museum.Get("Loading Screen");
            NexusManager.instance.LoadLevel(SceneIndices.Scene.MEV);
            // Half a second in, the load is still running, so both loading flags and the overlay
            // must be on.
            Museum.Do("wait 0.5");
            Assert.True(NexusManager.IsLoading && NexusManager.IsTransitioningWithOverlay);
            Assert.True(overlay.activeSelf);
            Museum.Do("wait 6");
            Assert.Equal(SceneIndices.MEV, changed);
            Assert.Equal(new[] { SceneIndices.MEV }, loaded);
            Assert.Equal(SceneIndices.NEX, PlayerManager.PreviousSceneIndex);
            Assert.Equal(SceneIndices.MEV, PlayerManager.CurrentSceneIndex);
            Assert.Equal("MesaVerde", SceneManager.GetActiveScene().name);
            Assert.False(NexusManager.IsLoading || NexusManager.IsTransitioningWithOverlay);
            Assert.False(overlay.activeSelf);
        }

        // A LevelLoadRequestor with a saved spawn point; the override is used in the Nexus and consumed once.
        [Fact]
        public void SavedSpawnPointIsUsedOnceOnReturningToTheNexus()
        {
            Museum.ToNexus();
            Museum.Get<LevelLoadRequestor>("Mesa Verde Portal").LoadLevel();
            Museum.Do("wait 6");
            Assert.True(LevelManager.HasSpawnPointOverride);
            Assert.Equal(SceneIndices.MEV, PlayerManager.CurrentSceneIndex);
            NexusManager.instance.LoadNexus();
            Museum.Do("wait 6");
            // The override spawn must place the rig at z 24, compared to one decimal place.
            Assert.Equal(24f, Museum.Rig.position.z, 1);
            Assert.False(LevelManager.HasSpawnPointOverride);
        }

        // Level start places the player on the floor below the spawn and unlocks input after the fade.
        [Fact]
        public void LevelStartPlacesThePlayerAndUnlocksInput()
        {
            Museum.ToNexus();
            // Input is locked first so the test can see that the level start unlocks it after its
            // fade.
            InputManager.Adapter.ButtonLock = true;
            NexusManager.instance.LoadLevel(SceneIndices.Scene.MEV);
            Museum.Do("wait 6");
            Assert.True(Museum.Logged("all instances present: begin initializing scene (MesaVerde.unity)"));
            Assert.Equal(new Vector3(0, 0, 0), Museum.Rig.position);
            Assert.False(InputManager.Adapter.ButtonLock);
            Assert.True(LevelManager.LocomotionEnabled && LevelManager.RaycastEnabled);
        }

        // A spawn with no floor below places the player at the raw point.
        [Fact]
        public void SpawnWithoutAFloorUsesTheRawPoint()
        {
            Museum.ToSite();
            var level = Museum.Get<LevelManager>("Level Manager");
            level.spawnPos = new Vector3(100, 5, 100);
            // Calling the scene-changed delegate directly replays the level start with the moved
            // spawn, without loading the scene again. No floor is found under (100, 5, 100), so
            // the rig must stay at that exact point.
            NexusManager.OnActiveSceneChanged(SceneIndices.MEV);
            Museum.Do("wait 1");
            Assert.Equal(new Vector3(100, 5, 100), Museum.Rig.position);
        }

        // Nexus chunks.
        [Fact]
        public void TheDoorLoadsItsChunkAndMovesThePlayer()
        {
            Museum.ToNexus();
            // On arrival in the Nexus, the chunk at build index 5 is loaded and its skybox is set.
            Assert.True(SceneManager.GetSceneByBuildIndex(5).isLoaded);
            Assert.Equal("Noravank Sky", RenderSettings.skybox.name);
            Museum.Do("look Areni Door", "tap", "wait 0.1");
            // A tenth of a second after the tap, the door's load is still running, and the warning
            // about a second chunk load must already be logged.
            Assert.True(Museum.Logged("Trying to load more than one chunk at a time."));
            Museum.Do("wait 3");
            Assert.True(SceneManager.GetSceneByBuildIndex(6).isLoaded);
            Assert.False(SceneManager.GetSceneByBuildIndex(5).isLoaded);
            Assert.Equal(6, ChunkLoader.GetActiveChunkSceneIndex());
            Assert.Equal("Areni Sky", RenderSettings.skybox.name);
            Assert.False(Museum.Get("Noravank Sign").activeSelf);
            Assert.Equal(20f, Museum.Rig.position.z, 1);

            // Loading the chunk that is loaded keeps one copy of it.
            Museum.Get<ChunkLoader>("Chunk Loader").LoadChunk(1);
            Museum.Do("wait 3");
            // Counts every loaded scene with build index 6, so a duplicate additive load would
            // show up as 2.
            Assert.Equal(1, Enumerable.Range(0, SceneManager.sceneCount).Count(i => SceneManager.GetSceneAt(i).buildIndex == 6));
        }

        // LoadLevel on a scene it doesn't know does nothing.
        [Fact]
        public void LoadLevelOnAnUnknownSceneDoesNothing()
        {
            Museum.ToNexus();
            // 42 is cast to the enum and matches no known scene; after two seconds no load may be
            // running and the Nexus stays current.
            NexusManager.instance.LoadLevel((SceneIndices.Scene)42);
            Museum.Do("wait 2");
            Assert.False(NexusManager.IsLoading);
            Assert.Equal(SceneIndices.NEX, PlayerManager.CurrentSceneIndex);
        }
    }
}
