/*
 * After the first scene loads, builds one persistent audio host. The host loads a mixer and its
 * SFX group from Resources and fills a pool of ten AudioPlayer children. PlayAt, PlayFollowing and
 * Play2D take the caller's player or the next free pooled one, set its position, following, curves
 * and spatial mode, then start the clip. Pooled players pause and resume together when the VR
 * platform reports focus or headset changes. Without a customPlayer, the static methods
 * dereference instance, which only Awake sets.
 */
using System;
using Eltalix;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

namespace MelteRel {
   // Singleton MonoBehaviour to control audio playback.
   public class AudioDirector : MonoBehaviour {
      private const string MixerPath = "Venus Mixer";
      private const string SFXGroupPath = "SFX";
      
      /// <summary>
      /// Set in Awake; the static play methods reach the pool through it.
      /// </summary>
      private static AudioDirector instance;

      public static AudioMixer Mixer { get; private set; }
      public static AudioMixerGroup DefaultGroup => masterGroup;
      private static AudioMixerGroup masterGroup { get; set; }

      /// <summary>
      /// Fixed pool, filled once in Awake and searched round-robin by GetNextAudioPlayer.
      /// </summary>
      private readonly AudioPlayer[] audioPlayers = new AudioPlayer[10];
      /// <summary>
      /// Slot where the next search starts; it wraps modulo the pool size.
      /// </summary>
      private int currentAudioPlayerIndex;

      private void Awake() {
         // Keeps the host and its child players across scene loads. The players still stop
         // themselves when the active scene changes.
         DontDestroyOnLoad(gameObject);
         instance = this;

         Mixer = Resources.Load<AudioMixer>(MixerPath);
         // Throwing here ends Awake, so no players are created.
         if (Mixer == null) {
            Debug.LogError("[Audio] Cannot find `Venus Mixer`!");
            throw new NullReferenceException("[Audio] Cannot find `Venus Mixer`!");
         }

         // The first group matching the SFX path becomes the default output for any Play call
         // given no mixer group.
         masterGroup = Mixer.FindMatchingGroups(SFXGroupPath)[0];
         if (masterGroup == null) {
            Debug.LogError("[Audio] Could not load Master Group!");
            throw new NullReferenceException("[Audio] Could not load Master Group!");
         }

         var audioPlayerPrefab = Resources.Load<AudioPlayer>("Audio Player");

         for (var i = 0; i < audioPlayers.Length; i++) {
            // Parenting to the director lets each player persist with it.
            audioPlayers[i] = Instantiate(audioPlayerPrefab, transform);
            audioPlayers[i].gameObject.name = $"Audio Player {i}";
            audioPlayers[i].Set3D(true);
         }
      }

      private void OnEnable() {
         // Both focus gain and headset mount resume playback. A second resume event does nothing,
         // because UnPause only restarts players marked paused. OnDisable must remove exactly
         // these handlers.
         VRPlatformManager.CurrentPlatform.VrFocusAcquired += UnPauseAudio;
         VRPlatformManager.CurrentPlatform.VrFocusLost += PauseAudio;
         VRPlatformManager.CurrentPlatform.HMDMounted += UnPauseAudio;
         VRPlatformManager.CurrentPlatform.HMDUnmounted += PauseAudio;
      }

      private void OnDisable() {
         VRPlatformManager.CurrentPlatform.VrFocusAcquired -= UnPauseAudio;
         VRPlatformManager.CurrentPlatform.VrFocusLost -= PauseAudio;
         VRPlatformManager.CurrentPlatform.HMDMounted -= UnPauseAudio;
         VRPlatformManager.CurrentPlatform.HMDUnmounted -= PauseAudio;
      }

      private void PauseAudio() {
         Debug.Log("HasVrFocus: " + VRPlatformManager.CurrentPlatform.HasVrFocus + " IsHmdPresent" + VRPlatformManager.CurrentPlatform.IsHmdPresent);
         // Only pooled players are paused, reserved ones included. A customPlayer created
         // elsewhere is not touched.
         foreach (var audioPlayer in audioPlayers) {
            audioPlayer.Pause();
         }
      }

      private void UnPauseAudio() {
         Debug.Log("HasVrFocus: " + VRPlatformManager.CurrentPlatform.HasVrFocus + " IsHmdPresent" + VRPlatformManager.CurrentPlatform.IsHmdPresent);
         foreach (var audioPlayer in audioPlayers) {
            audioPlayer.UnPause();
         }
      }
      
      
      public static AudioPlayer PlayAt(AudioClip clip,
                                       Vector3 position,
                                       AudioMixerGroup mixerGroup = null, float volume = 1,
                                       float pitch = 1, float? falloffDistance = null,
                                       AnimationCurve customVolumeCurve = default,
                                       AnimationCurve customSpreadCurve = default,
                                       bool loop = false,
                                       AudioPlayer customPlayer = null) {
         // A customPlayer skips the pool search and its readiness check. If no pooled player is
         // free, null is returned and nothing plays.
         var audioPlayer = customPlayer ?? instance.GetNextAudioPlayer();
         if (audioPlayer == null) return null;

         audioPlayer.transform.position = position;
         // Clears any earlier follow target, so the player stays at the given position.
         audioPlayer.Follow(null);
         audioPlayer.SetCustomSpreadCurve(customSpreadCurve);
         audioPlayer.SetCustomVolumeCurve(customVolumeCurve);
         audioPlayer.Set3D(true);

         // A null falloff becomes a max distance of 25: PlayAt(clip, p) uses 25, while
         // falloffDistance: 5 uses 5. Null curves make the player fall back to its own default
         // curves.
         audioPlayer.Play(clip, mixerGroup, volume, pitch, loop, falloffDistance ?? 25);
         return audioPlayer;
      }
      
      public static AudioPlayer PlayFollowing(AudioClip clip,
                                              Transform follow,
                                              Vector3 offset,
                                              AudioMixerGroup mixerGroup = null, float volume = 1,
                                              float pitch = 1, float? falloffDistance = null,
                                              AnimationCurve customVolumeCurve = default,
                                              AnimationCurve customSpreadCurve = default,
                                              bool looping = false,
                                              AudioPlayer customPlayer = null) {
         // Returns before any player is picked.
         if (follow == null) {
            Debug.LogWarning("PlayAudioFollowing received null Transform to follow!");
            return null;
         }

         var audioPlayer = customPlayer ?? instance.GetNextAudioPlayer();
         if (audioPlayer == null) return null;

         // From now on, the player moves each LateUpdate to the target plus the offset turned by
         // the target's rotation. It stops if the target is destroyed.
         audioPlayer.Follow(follow, offset);
         audioPlayer.SetCustomSpreadCurve(customSpreadCurve);
         audioPlayer.SetCustomVolumeCurve(customVolumeCurve);
         audioPlayer.Set3D(true);

         audioPlayer.Play(clip, mixerGroup, volume, pitch, looping, falloffDistance ?? 25);
         return audioPlayer;
      }

      // 2D only
      public static AudioPlayer Play2D(AudioClip clip,
                                       AudioMixerGroup mixerGroup = null, float volume = 1,
                                       float pitch = 1, bool looping = false, AudioPlayer customPlayer = null) {
         var audioPlayer = customPlayer ?? instance.GetNextAudioPlayer();
         if (audioPlayer == null) return null;

         // Spatial blend 0 makes position irrelevant. The 25 passed below only sets maxDistance.
         audioPlayer.Set3D(false);
         audioPlayer.Follow(null);
         audioPlayer.Play(clip, mixerGroup, volume, pitch, looping, 25);
         return audioPlayer;
      }

      /// <summary>
      /// A reserved player is never handed out by GetNextAudioPlayer until Release is called. The
      /// caller then passes it as customPlayer.
      /// </summary>
      public static AudioPlayer ReserveAudioPlayer() {
         var audioPlayer = instance.GetNextAudioPlayer();
         if (audioPlayer == null) {
            Debug.LogError("Tried to reserve an AudioPlayer but there was not one available!");
            return null;
         }

         audioPlayer.Reserve();
         return audioPlayer;
      }
      
      /// <summary>
      /// Tries at most one full lap of slots, starting at currentAudioPlayerIndex. Ready means not
      /// playing, not following and not reserved. Example: index 8, slots 8 and 9 busy, slot 0
      /// ready; slot 0 is returned and the index ends at 1, so the next search starts after it.
      /// </summary>
      private AudioPlayer GetNextAudioPlayer() {
         var playerPoolSize = audioPlayers.Length;

         AudioPlayer player = null;
         var index = 0;
         do {
            player = audioPlayers[currentAudioPlayerIndex];
            currentAudioPlayerIndex = (currentAudioPlayerIndex + 1) % audioPlayers.Length;
            ++index;

            if (!player.IsReady)
               player = null;
         }
         while (null == player && index < playerPoolSize);
         
         if (null == player) {
            Debug.LogError("No unused AudioPlayer available.");
         }

         return player;
      }

      /// <summary>
      /// Runs once after the first scene loads. Creating the GameObject with the component runs its
      /// Awake at once.
      /// </summary>
      [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
      private static void CreateInstance() {
         var go = new GameObject("Audio Director",
                                 typeof(AudioDirector));

         Debug.Log("Created Audio Director.", go);
      }
   }
}
