using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

namespace MelteRel
{
	[RequireComponent(typeof(AudioSource))]
	public class AudioPlayer : MonoBehaviour {
		private AudioSource _audioSource;
		private Transform followTarget;
		private Vector3 followOffset;
		private bool isFollowing;

		private float pauseTime;
		private bool isPaused;

		[SerializeField, ReadOnly] private AnimationCurve _defaultVolumeCurve = new AnimationCurve(
			                                                                     new Keyframe(0, 1, 0, -1.6F),
			                                                                     new Keyframe(1, 0, 0, 0));

		[SerializeField, ReadOnly] private AnimationCurve _defaultSpreadCurve = AnimationCurve.Linear(0,0,1,0);

		/// <summary>
		/// Pause stops the source, so a paused player is not playing and counts as ready here,
		/// unless it keeps a follow target.
		/// </summary>
		public bool IsReady => !AudioSource.isPlaying && !followTarget && !IsReserved;
		public bool IsReserved { get; private set; }
		
		public AudioSource AudioSource => _audioSource ? _audioSource : _audioSource = GetComponent<AudioSource>(); 

		private void OnEnable() {
			SceneManager.activeSceneChanged += ActiveSceneChanged;
		}

		private void OnDisable() {
			SceneManager.activeSceneChanged -= ActiveSceneChanged;
		}

		public void Set3D(bool is3D) {
			AudioSource.spatialBlend = is3D ? 1 : 0;
			AudioSource.spatialize = is3D;
		}

		/// <summary>
		/// Runs after Update so the position tracks the target's position for this frame. The
		/// isFollowing flag tells a destroyed target apart from never having followed one, and a
		/// destroyed target stops the sound.
		/// </summary>
		private void LateUpdate() {
			if (isFollowing && followTarget == null) {
				AudioSource.Stop();
				isFollowing = false;
				return;
			} 
			if (followTarget == null) return;

			var followPosition = followTarget.position;
			// The offset is in the target's local axes. It is rotated but not scaled.
			if (followOffset != Vector3.zero) followPosition += followTarget.TransformDirection(followOffset);
			transform.position = followPosition;
			
			// Dropping the target once the clip ends makes the player ready for the pool again. A
			// paused player keeps its target for UnPause.
			if (!AudioSource.isPlaying && !isPaused) followTarget = null;
		}

		public void Follow(Transform newFollowTarget) {
			Follow(newFollowTarget, Vector3.zero);
		}

		public void Follow(Transform newFollowTarget, Vector3 offset) {
			followTarget = newFollowTarget;
			followOffset = offset;
			isFollowing = followTarget != null;
		}

		public void Play(AudioClip clip, AudioMixerGroup mixerGroup, float volume, float pitch, bool looping, float falloffDistance) {
			// The resume time is reset even when clip is null. A null clip leaves the previous
			// clip assigned.
			pauseTime = 0f;
			isPaused = false;
			AudioSource.time = 0f;
			if (!clip) return;
			
			AudioSource.clip = clip;
			AudioSource.outputAudioMixerGroup = mixerGroup ?? AudioDirector.DefaultGroup;
			AudioSource.volume = volume;
			AudioSource.pitch = pitch;
			AudioSource.loop = looping;
			AudioSource.maxDistance = falloffDistance;
			AudioSource.Play();
		}
		public void Stop() {
			AudioSource.Stop();
			AudioSource.clip = null;
			Follow(null);
			pauseTime = 0f;
		}

		/// <summary>
		/// The time is saved and the source stopped rather than paused. UnPause restarts a clip
		/// that was playing when paused from the saved time; a clip that had ended stays silent.
		/// </summary>
		public void Pause() {
			if (AudioSource.isPlaying) {
				pauseTime = AudioSource.time;
				isPaused = true;
			}
			AudioSource.Stop();
		}

		public void UnPause() {
			if (isPaused && AudioSource.clip) {
				isPaused = false;
				AudioSource.Play();
				AudioSource.time = pauseTime;
			}
		}

		public void Reserve() {
			IsReserved = true;
		}

		public void Release() {
			IsReserved = false;
		}
		public void SetCustomSpreadCurve(AnimationCurve customCurve = null) {
			AudioSource.SetCustomCurve(AudioSourceCurveType.Spread, customCurve ?? _defaultSpreadCurve);
		}
		
		public void SetCustomVolumeCurve(AnimationCurve customCurve = null) {
			AudioSource.SetCustomCurve(AudioSourceCurveType.CustomRolloff, customCurve ?? _defaultVolumeCurve);
		}
		
		private void SceneChanged(Scene scene, LoadSceneMode mode) {
			if (mode == LoadSceneMode.Additive) return;
			if (AudioSource.isPlaying) AudioSource.Stop();

			isFollowing = false;
			followTarget = null;
		}
		
		/// <summary>
		/// Players outlive scenes, so a change of active scene cuts their sound and detaches any
		/// follow target from the old scene.
		/// </summary>
		private void ActiveSceneChanged(Scene previous, Scene active) {
			if (AudioSource.isPlaying) AudioSource.Stop();
			
			isFollowing = false;
			followTarget = null;
		}
	}
}
