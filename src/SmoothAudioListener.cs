/*
 * Makes this object trail its original parent smoothly. Awake records the parent and detaches from
 * it. LateUpdate then eases position and rotation toward the parent each frame, snapping straight
 * there when more than _minSnapDistance away.
 */
using UnityEngine;

public class SmoothAudioListener : MonoBehaviour
{
	private Transform _followTransform;

	[SerializeField]
	private float _positionalLerpStrength = 20f;
	[SerializeField]
	private float _rotationalLerpStrength = 20f;

	[SerializeField]
	private float _minSnapDistance = 15f;

	private void Awake()
	{
		_followTransform = transform.parent;
		transform.SetParent(null);
	}

	private void LateUpdate()
	{
		if(_followTransform)
		{
			if(Vector3.SqrMagnitude(transform.position - _followTransform.position) > (_minSnapDistance * _minSnapDistance))
			{
				transform.position = _followTransform.position;
				transform.rotation = _followTransform.rotation;
			}
			else
			{
				// With strength 20 at 60 fps, each frame closes about a third of the gap.
				transform.position = Vector3.Lerp(transform.position, _followTransform.position, _positionalLerpStrength * Time.deltaTime);
				transform.rotation = Quaternion.Slerp(transform.rotation, _followTransform.rotation, _rotationalLerpStrength * Time.deltaTime);
			}
		}
	}
}
