/*
 * Plays narrations and interface cues. Each time the fade into a level ends, it plays that level's
 * entry narration and raises OnLevelEnterEnded once the narration is over. Every narration goes
 * through one AudioPlayer taken from AudioDirector. PlayNarration records the clip and clears the
 * pause flag. PauseCollectible sets that flag, which lets a later call resume the same clip, and
 * LevelEnterRoutine checks the clip and flag every frame. Cues take their next clip settings from
 * a SoundEffect and play either at a world position or in 2D.
 */
using System;
using System.Collections;
using MelteRel;
using UnityEngine;

namespace Eltalix
{
    /// <summary>
    /// Plays the narrations on one reserved AudioPlayer and the interface cues through the
    /// AudioDirector's pool. Lives on the player rig.
    /// </summary>
    public class AudioManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake without checking for an existing one, so the last AudioManager to wake
        /// replaces any earlier one.
        /// </summary>
        public static AudioManager instance;

        [Header("Cues")]
        [SerializeField] private SoundEffect discoveredObject;
        [SerializeField] private SoundEffect audioPlaybackPlay;
        [SerializeField] private SoundEffect audioPlaybackStop;
        [SerializeField] private SoundEffect moveCancelled;
        [SerializeField] private SoundEffect infoClosed;
        [SerializeField] private SoundEffect panoExited;

        /// <summary>
        /// Raised when the level-enter narration has finished, or at once for a level without one.
        /// </summary>
        public Action OnLevelEnterEnded = () => { };

        /// <summary>
        /// Set by PauseCollectible and cleared only by a PlayNarration call that reaches a player;
        /// while true, LevelEnterRoutine keeps waiting.
        /// </summary>
        public bool isPaused { get; private set; }

        private AudioPlayer _narrationAudioPlayer;
        /// <summary>
        /// The last clip passed to PlayNarration, kept after it ends; it is matched for resuming
        /// and tells LevelEnterRoutine whether another narration has replaced the level clip.
        /// </summary>
        private AudioClip _narrationClip;

        /// <summary>
        /// The AudioDirector is made after the first scene loads, later than the rig, so the
        /// narration player is reserved when it is first needed.
        /// </summary>
        public AudioPlayer NarrationAudioPlayer
        {
            get
            {
                CheckNarrator();
                return _narrationAudioPlayer;
            }
        }

        /// <summary>
        /// Reads the field rather than the property, so checking it never reserves a player; it is
        /// false until one is reserved.
        /// </summary>
        public bool NarrationPlaying => _narrationAudioPlayer && _narrationAudioPlayer.AudioSource.isPlaying;

        private void Awake()
        {
            instance = this;
        }

        private void OnEnable()
        {
            NexusManager.OnEndFadeToLevel += LevelFadedIn;
        }

        private void OnDisable()
        {
            NexusManager.OnEndFadeToLevel -= LevelFadedIn;
        }

        public static void TransitionToSnapshot(string snapshotName, float time)
        {
            var snapshot = AudioDirector.Mixer ? AudioDirector.Mixer.FindSnapshot(snapshotName) : null;
            if (snapshot) snapshot.TransitionTo(time);
        }

        public void CheckNarrator()
        {
            // Reserves only while none is held; if the director gives none, the next call tries
            // again.
            if (!_narrationAudioPlayer) _narrationAudioPlayer = AudioDirector.ReserveAudioPlayer();
        }

        /// <param name="resume">Continues the paused clip where it stopped.</param>
        /// <param name="inPanorama">Heard inside a panorama, so it plays 2D.</param>
        /// <param name="isContent">A content narration rather than the level narrator.</param>
        public void PlayNarration(AudioClip clip, Transform source = null, bool resume = false, bool inPanorama = false, bool isContent = false)
        {
            CheckNarrator();
            // With no player, the narration is dropped and the recorded clip and pause flag stay
            // unchanged.
            if (!_narrationAudioPlayer) return;

            // Resuming needs all three conditions. For example, after pausing clip A,
            // PlayNarration(B, resume: true) starts B from its beginning.
            if (resume && isPaused && clip == _narrationClip)
            {
                _narrationAudioPlayer.UnPause();
            }
            else if (inPanorama || source == null)
            {
                // A panorama plays 2D even when a source is given; a null source also plays 2D.
                AudioDirector.Play2D(clip, customPlayer: _narrationAudioPlayer);
            }
            else
            {
                AudioDirector.PlayFollowing(clip, source, Vector3.zero, customPlayer: _narrationAudioPlayer);
            }
            // Recorded on every path, so any call that reaches a player clears the pause.
            _narrationClip = clip;
            isPaused = false;
        }

        public void PauseCollectible()
        {
            // The flag is set even when no player is held yet.
            if (_narrationAudioPlayer) _narrationAudioPlayer.Pause();
            isPaused = true;
        }

        public AudioClip GetNarrationClip()
        {
            return _narrationClip;
        }

        public float GetNarrationLength()
        {
            // Gives 0 before any narration; otherwise it is the whole clip's length in seconds,
            // not the part left to play.
            return _narrationClip ? _narrationClip.length : 0f;
        }

        private void LevelFadedIn()
        {
            // Every fade-in starts its own routine, and each routine raises OnLevelEnterEnded
            // once.
            StartCoroutine(LevelEnterRoutine());
        }

        private IEnumerator LevelEnterRoutine()
        {
            // With no LevelManager or no clip, the event is raised in this same frame.
            AudioClip levelEnter = LevelManager.instance ? LevelManager.instance.levelEnter : null;
            if (levelEnter)
            {
                // The wait below checks once per frame. It ends when the clip stops playing
                // without being paused, or when another PlayNarration call replaces the recorded
                // clip, so a content narration started over it also counts as the end.
                PlayNarration(levelEnter);
                while (_narrationClip == levelEnter && (NarrationPlaying || isPaused)) yield return null;
            }
            OnLevelEnterEnded();
        }

        public void DiscoveredObject()
        {
            PlayCue(discoveredObject, null);
        }

        public void AudioPlaybackPlay(Vector3 position)
        {
            PlayCue(audioPlaybackPlay, position);
        }

        public void AudioPlaybackStop(Vector3 position)
        {
            PlayCue(audioPlaybackStop, position);
        }

        public void MoveCancelled()
        {
            PlayCue(moveCancelled, null);
        }

        public void InfoClosed()
        {
            PlayCue(infoClosed, null);
        }

        public void PanoExited()
        {
            PlayCue(panoExited, null);
        }

        private static void PlayCue(SoundEffect cue, Vector3? position)
        {
            var settings = cue ? cue.GetNextClipSettings() : null;
            // A null cue, or one with no next settings, plays nothing.
            if (settings == null) return;
            // Volume and pitch come from the chosen settings, given the cue's master values.
            float volume = settings.GetVolume(cue.GetMasterVolume());
            float pitch = settings.GetPitch(cue.GetMasterPitch());
            // A position gives a world-placed sound with the cue's falloff distance; without one
            // the cue plays 2D.
            if (position.HasValue)
                AudioDirector.PlayAt(settings.AudioClip, position.Value, cue.GetMixerGroup(), volume, pitch, cue.FalloffDistance);
            else
                AudioDirector.Play2D(settings.AudioClip, cue.GetMixerGroup(), volume, pitch);
        }
    }
}
