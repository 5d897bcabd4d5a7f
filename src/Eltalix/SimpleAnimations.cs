/*
 * Drives one per-frame motion chosen by simpleAnimation: a slow spin, turning to face the player's
 * camera while optionally drifting toward the menu point, or tracking the movement controller's
 * height. All motion pauses while the VR platform lacks focus or no headset is present.
 * TransitionOut and TransitionIn step two material floats over frames. TransitionIn restores the
 * values saved by TransitionOut, so that call must come first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Eltalix
{
	public class SimpleAnimations : MonoBehaviour
	{
		public Animations simpleAnimation;

		[Header("Face Lerp")] public Vector3 lastRot;
		public bool andMove;

		[Header("Face Forward")] public PlayerManager playerManager;

		[Header("Transition")] public Material wsFromDepth;

		private float t;
		private float tempCD;
		private float tempFD;
		public Transform MenuPoint => MenuManager.instance.MenuPoint;


		private void Update()
		{
			if (!VRPlatformManager.CurrentPlatform.HasVrFocus ||
				!VRPlatformManager.CurrentPlatform.IsHmdPresent)
			{
				return;
			}

			if (simpleAnimation == Animations.Spin)
			{
				t = Time.deltaTime;
				// Turns 10 degrees per second, whatever the frame rate.
				transform.Rotate(Vector3.up, 10 * t);
			}
			else if (simpleAnimation == Animations.FaceLerp)
			{
				if (andMove)
				{
					// Covers a deltaTime fraction of the remaining gap each frame, so the approach
					// slows as it gets closer.
					transform.position = Vector3.Lerp(transform.position, MenuPoint.position, Time.deltaTime * 1);
				}

				transform.LookAt(PlayerManager.instance.RoomScaleCamera.transform);
			}
			else if (simpleAnimation == Animations.MatchHeight)
			{
				if (PlayerManager.instance.movementController.m_Crouching)
				{
					transform.localPosition = new Vector3(0f,
															PlayerManager.instance.movementController.GetHeight(),
															0f) +
											PlayerManager.instance.movementController.m_CrouchingChange;
				}
				else
				{
					transform.localPosition = new Vector3(0f, PlayerManager.instance.movementController.GetHeight(), 0f);
				}
			}
		}

		public void AndMove(bool state)
		{
			andMove = state;
		}

		public void ActivateMenu(Vector3 position)
		{
			ActivateMenu(this.transform, position);
		}
		
		public static void ActivateMenu(Transform t, Vector3 position)
		{
			t.position = position;
			t.LookAt(PlayerManager.instance.RoomScaleCamera.transform);
		}

		#region Transition Stuff

		public void TransitionOut()
		{
			tempCD = wsFromDepth.GetFloat("_CD");
			tempFD = wsFromDepth.GetFloat("_FD");

			StartCoroutine(TransitionOutCR());
		}

		private IEnumerator TransitionOutCR()
		{
			// Each frame lowers _CD by 0.05 while it is above 0.5. The inner loop finishes within
			// one frame, so _FD reaches its last stepped value on the first frame.
			for (float i = tempCD; i > .5f; i -= 0.05f)
			{
				for (float j = tempFD; j > .5f; j -= 0.05f)
				{
					wsFromDepth.SetFloat("_CD", i);
					wsFromDepth.SetFloat("_FD", j);
				}

				yield return null;
			}
		}

		public void TransitionIn()
		{
			StartCoroutine(TransitionInCR());
		}

		private IEnumerator TransitionInCR()
		{
			for (float i = wsFromDepth.GetFloat("_CD"); i < tempCD; i += 0.05f)
			{
				for (float j = wsFromDepth.GetFloat("_FD"); j < tempFD; j += 0.05f)
				{
					wsFromDepth.SetFloat("_CD", i);
					wsFromDepth.SetFloat("_FD", j);
				}

				yield return null;
			}
			// The 0.05 steps stop short of the saved values, so the saved values are set exactly
			// here.
			wsFromDepth.SetFloat("_CD", tempCD);
			wsFromDepth.SetFloat("_FD", tempFD);
		}

		#endregion
	}
}
