using UnityEngine;
using UnityEngine.Audio;

namespace MelteRel
{
   /// <summary>
   /// A sound cue: its clips, taken in turn, and the master settings they play with.
   /// </summary>
   [CreateAssetMenu(menuName = "MelteRel/Sound Effect")]
   public class SoundEffect : ScriptableObject
   {
      [SerializeField] private AudioClipSettings[] _clips;
      [SerializeField] private AudioMixerGroup _mixerGroup;
      [SerializeField, Range(0f, 1f)] private float _masterVolume = 1f;
      [SerializeField] private float _masterPitch = 1f;
      public float FalloffDistance = 25f;

      private int _nextClip;

      /// <summary>
      /// The clips round-robin; with none this is null.
      /// </summary>
      public AudioClipSettings GetNextClipSettings()
      {
         if (_clips == null || _clips.Length == 0) return null;
         var settings = _clips[_nextClip % _clips.Length];
         _nextClip = (_nextClip + 1) % _clips.Length;
         return settings;
      }

      public AudioMixerGroup GetMixerGroup()
      {
         return _mixerGroup;
      }

      public float GetMasterVolume()
      {
         return _masterVolume;
      }

      public float GetMasterPitch()
      {
         return _masterPitch;
      }
   }
}
