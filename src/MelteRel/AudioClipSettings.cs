/*
 * Holds one clip and optional volume and pitch for it that replace the master values the caller
 * passes in. Without the override flag, both getters return the master value unchanged.
 */
using Sirenix.OdinInspector;
using System;
using UnityEngine;

namespace MelteRel
{
   [Serializable]
   public class AudioClipSettings
   {
      private const string BoxTitle = "$__clipName";

      [BoxGroup(BoxTitle)]
      public AudioClip AudioClip;

      [BoxGroup(BoxTitle)]
      [SerializeField] private bool overrideMasterSettings;
      [BoxGroup(BoxTitle)]
      [SerializeField, Range(0f, 1f), ShowIf(nameof(overrideMasterSettings))] private float clipVolume= 1f;
      [BoxGroup(BoxTitle)]
      [SerializeField, MinMaxSlider(-1f, 3f, true), ShowIf(nameof(overrideMasterSettings))] private Vector2 clipPitchRange= Vector2.one; 

      public float GetVolume(float masterVolume)
      {
         if (!overrideMasterSettings) return masterVolume;
         return clipVolume;
      }

      public float GetPitch(float masterPitch)
      {
         if (!overrideMasterSettings) return masterPitch;

         // A new pitch is drawn on each call, between the two slider ends. With the default range
         // (1, 1) this gives 1.
         return UnityEngine.Random.Range(clipPitchRange.x, clipPitchRange.y);
      }
   }
}
