/*
 * Editor tool that plays a SoundEffect on the AudioPlayer of its own object, bypassing the
 * director's pool. It moves the object to set spots around the main camera, so the effect can be
 * heard from different distances and sides. Odin buttons audition in 3D or 2D, move the object, or
 * stop playback. It also runs in edit mode, where Update draws guide lines to the camera.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelteRel
{
   [ExecuteInEditMode]
   [RequireComponent(typeof(AudioPlayer))]
   public class Auditioner : MonoBehaviour
   {
      [SerializeField] private SoundEffect _soundEffect;

      private void Update()
      {
         if (!Camera.main) return;
         // Grey is the direct line. Red starts at the object's x with the camera's y and z, so its
         // length is the x offset. Green shows the y offset the same way.
         Debug.DrawLine(transform.position, Camera.main.transform.position, Color.grey);
         Debug.DrawLine(new Vector3(transform.position.x, Camera.main.transform.position.y, Camera.main.transform.position.z), Camera.main.transform.position, Color.red);
         Debug.DrawLine(new Vector3(Camera.main.transform.position.x, transform.position.y, Camera.main.transform.position.z), Camera.main.transform.position, Color.green);

      }

      /// <summary>
      /// Stores the effect so the buttons can replay it. The clip settings decide whether the
      /// effect's master volume and pitch are used, and the clip plays once without looping.
      /// </summary>
      public void Audition(SoundEffect sfx, bool spatial = true)
      {
         _soundEffect = sfx;
         var ap = GetComponent<AudioPlayer>();
         ap.Set3D(spatial);

         var clipSettings = sfx.GetNextClipSettings();
         // With no clip settings, the error is logged and nothing plays.
         if (clipSettings == null)
         {
            Debug.LogError("Clip was null! What de heck!! " + this);
            return;
         }
         ap.Play(clipSettings.AudioClip,
                 sfx.GetMixerGroup(),
                 clipSettings.GetVolume(sfx.GetMasterVolume()),
                 clipSettings.GetPitch(sfx.GetMasterPitch()),
                 false,
                 sfx.FalloffDistance);
      }
    

         [HorizontalGroup("1"), Button("Audition 3D")]
      private void PlayClip()
      {
         if (!_soundEffect) return;
         Audition(_soundEffect);
      }
      
      [HorizontalGroup("1"), Button("Audition 2D")]
      private void PlayClip2D()
      {
         if (!_soundEffect) return;
         Audition(_soundEffect, false);
      }
      
      [Button("0m")]
      private void MoveToHead()
      {
         // Distance 0 places the object exactly at the camera.
         PositionNearCamera(Vector3.forward, 0);
      }
      
      [Button("1m Front")]
      private void Move1mFront()
      {
         // The y component is zeroed and the direction normalized, so "1m" lands 1 m away at any
         // pitch.
         PositionNearCamera(new Vector3(Camera.main.transform.forward.x, 0, Camera.main.transform.forward.z).normalized, 1);
      }
      
      [Button("10m Front")]
      private void Move10mFront()
      {
         PositionNearCamera(new Vector3(Camera.main.transform.forward.x, 0, Camera.main.transform.forward.z).normalized, 10);
      }
      
      [Button("20m Front")]
      private void Move20mFront()
      {
         PositionNearCamera(new Vector3(Camera.main.transform.forward.x, 0, Camera.main.transform.forward.z).normalized, 20);
      }
      
      [HorizontalGroup("1m sides"), Button("1m Left")]
      private void Move1mLeft()
      {
         // Unlike the front buttons, the flattened right vector is not normalized. It stays 1 m
         // long only while the camera has no roll.
         PositionNearCamera(-new Vector3(Camera.main.transform.right.x, 0, Camera.main.transform.right.z), 1);
      }
      
      [HorizontalGroup("1m sides"), Button("1m Right")]
      private void Move1mRight()
      {
         PositionNearCamera(new Vector3(Camera.main.transform.right.x, 0, Camera.main.transform.right.z), 1);
      }
      
      [HorizontalGroup("hands"), Button("Left Hand")]
      private void LeftHand()
      {
         var camTransform = Camera.main.transform;
         // forward, up and right are orthogonal unit vectors, so this sum has length √3 ≈ 1.73.
         // Times 0.3, the object lands about 0.52 m ahead, below and to the left.
         PositionNearCamera(camTransform.forward - camTransform.up - camTransform.right, .3f);
      }
      
      [HorizontalGroup("hands"), Button("Right Hand")]
      private void RightHand()
      {
         var camTransform = Camera.main.transform;
         PositionNearCamera(camTransform.forward - camTransform.up + camTransform.right, .3f);
      }

      private void PositionNearCamera(Vector3 dir, float dist)
      {
         // Every move is relative to where the camera is at the moment the button is pressed.
         transform.position = Camera.main.transform.position + dir * dist;
      }

      [HorizontalGroup("1"), Button("Stop")]
      public void Stop()
      {
         var ap = GetComponent<AudioPlayer>();
         // Stopping also clears the clip and follow target, so a later UnPause plays nothing.
         ap.Stop();
      }
   }
}
