// Stand-in for the Unity engine (not the engine): audio sources, mixers and video players.
// Nothing is heard or seen; time passes with the frames as the engine's would.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; internal set; }
        public int frequency { get; internal set; } = 44100;
        public int samples => (int)(length * frequency);
        public int channels { get; internal set; } = 1;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, length = (float)lengthSamples / frequency, frequency = frequency, channels = channels };
    }

    public enum AudioSourceCurveType { CustomRolloff, SpatialBlend, ReverbZoneMix, Spread }
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioSource : Behaviour, ITick
    {
        internal readonly Dictionary<AudioSourceCurveType, AnimationCurve> curves = new Dictionary<AudioSourceCurveType, AnimationCurve>();
        float _time;
        public AudioClip clip { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public bool spatialize { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        public bool isPlaying { get; private set; }
        public float time { get { return _time; } set { _time = clip ? Mathf.Clamp(value, 0, clip.length) : value; } }
        public void Play() { if (clip) isPlaying = true; }
        /// <summary>
        /// The delay argument is ignored and playback starts at once, whereas in Unity it postpones
        /// the start.
        /// </summary>
        public void Play(ulong delay) => Play();
        /// <summary>
        /// Both one-shot overloads do nothing in this stub, while Unity plays the given clip once
        /// over whatever the source is playing.
        /// </summary>
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
        public void Stop() { isPlaying = false; _time = 0; }
        public void Pause() { isPlaying = false; }
        public void UnPause() { if (clip) isPlaying = true; }
        public void SetCustomCurve(AudioSourceCurveType type, AnimationCurve curve) => curves[type] = curve;
        public AnimationCurve GetCustomCurve(AudioSourceCurveType type) => curves.TryGetValue(type, out var c) ? c : null;

        void ITick.Tick(float dt)
        {
            if (!isPlaying || !enabled || !gameObject.activeInHierarchy) return;
            if (!clip) { isPlaying = false; return; }
            _time += dt * pitch;
            if (_time >= clip.length)
            {
                if (loop && clip.length > 0) _time %= clip.length;
                else { isPlaying = false; _time = 0; }
            }
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; internal set; }
        /// <summary>
        /// The mixer switches to this snapshot at once and timeToReach is ignored, whereas Unity
        /// blends toward it over that many seconds.
        /// </summary>
        public void TransitionTo(float timeToReach) => audioMixer.currentSnapshot = this;
    }

    public class AudioMixer : Object
    {
        internal readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();
        internal readonly List<AudioMixerSnapshot> snapshots = new List<AudioMixerSnapshot>();
        readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        public AudioMixerSnapshot currentSnapshot { get; internal set; }
        public AudioMixerGroup[] FindMatchingGroups(string subPath) => groups.Where(g => g.name.Contains(subPath)).ToArray();
        public AudioMixerSnapshot FindSnapshot(string name) => snapshots.FirstOrDefault(s => s.name == name);
        /// <summary>
        /// Any name is stored and true is always returned, while Unity returns false for a name
        /// that is not an exposed mixer parameter.
        /// </summary>
        public bool SetFloat(string name, float v) { _floats[name] = v; return true; }
        public bool GetFloat(string name, out float v) => _floats.TryGetValue(name, out v);
        public AudioMixerGroup AddGroup(string name) { var g = new AudioMixerGroup { name = name, audioMixer = this }; groups.Add(g); return g; }
        public AudioMixerSnapshot AddSnapshot(string name)
        {
            var s = new AudioMixerSnapshot { name = name, audioMixer = this };
            snapshots.Add(s);
            if (currentSnapshot == null) currentSnapshot = s;
            return s;
        }
    }
}

namespace UnityEngine.Video
{
    public enum VideoRenderMode { CameraFarPlane, CameraNearPlane, RenderTexture, MaterialOverride, APIOnly }
    public enum VideoSource { VideoClip, Url }
    public enum VideoAudioOutputMode { None, AudioSource, Direct }

    public class VideoClip : Object
    {
        public double length { get; internal set; }
        public string originalPath { get; internal set; }
    }

    public class VideoPlayer : Behaviour, ITick
    {
        readonly Dictionary<ushort, AudioSource> _audio = new Dictionary<ushort, AudioSource>();
        int _prepareFrame = -1;
        public VideoClip clip { get; set; }
        public string url { get; set; } = "";
        public VideoSource source { get; set; }
        public RenderTexture targetTexture { get; set; }
        public Renderer targetMaterialRenderer { get; set; }
        public string targetMaterialProperty { get; set; } = "_MainTex";
        public VideoRenderMode renderMode { get; set; }
        public VideoAudioOutputMode audioOutputMode { get; set; }
        public bool isLooping { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool waitForFirstFrame { get; set; } = true;
        public float playbackSpeed { get; set; } = 1f;
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public double time { get; set; }
        public double length => clip ? clip.length : 0;
        public Texture texture => targetTexture;
        public event EventHandler loopPointReached;
        public event EventHandler prepareCompleted;
        public delegate void EventHandler(VideoPlayer source);

        public void Prepare() { if (!isPrepared) _prepareFrame = Engine.frame; }
        public void Play()
        {
            if (!isPrepared) Prepare();
            isPlaying = true;
        }
        public void Pause() { isPlaying = false; }
        public void Stop() { isPlaying = false; isPrepared = false; _prepareFrame = -1; time = 0; }
        public void SetTargetAudioSource(ushort track, AudioSource source) => _audio[track] = source;
        public AudioSource GetTargetAudioSource(ushort track) => _audio.TryGetValue(track, out var s) ? s : null;
        /// <summary>
        /// Enabling or disabling a track has no effect in this stub, unlike Unity.
        /// </summary>
        public void EnableAudioTrack(ushort track, bool enabled) { }

        void ITick.Tick(float dt)
        {
            if (!gameObject.activeInHierarchy) return;
            if (!isPrepared && _prepareFrame >= 0 && Engine.frame > _prepareFrame)
            {
                isPrepared = true;
                prepareCompleted?.Invoke(this);
            }
            if (!isPlaying || !isPrepared) return;
            time += dt * playbackSpeed;
            if (length > 0 && time >= length)
            {
                loopPointReached?.Invoke(this);
                if (isLooping) time %= length;
                else { isPlaying = false; time = length; }
            }
        }
    }
}
