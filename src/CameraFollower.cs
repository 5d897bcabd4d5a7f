/*
 * Keeps this object at the main camera's position, either snapping every frame or easing toward it
 * at a per-second rate, with an optional snap on enable.
 */
using UnityEngine;

public class CameraFollower : MonoBehaviour
{
    [SerializeField]
    private bool _snapOnEnable;

    [SerializeField]
    private bool _snapOnUpdate;

    [SerializeField]
    private float _interpolatedFollowPerSecond;

    /// <summary>
    /// Without a main camera the target is this transform itself, so Snap and Lerp leave it in
    /// place.
    /// </summary>
    private Transform _targetTransform => Camera.main ? Camera.main.transform : transform;
    private Vector3 _targetPosition => _targetTransform.position;

    private void Snap()
    {
        transform.position = _targetTransform.position;
    }

    private void Lerp(float t)
    {
        transform.position = Vector3.Lerp(transform.position, _targetPosition, t);
    }

    private void OnEnable()
    {
        if (_snapOnEnable)
        {
            Snap();
        }
    }

    private void Update()
    {
        if (_snapOnUpdate)
        {
            Snap();
        }
        else if (_interpolatedFollowPerSecond > 0f)
        {
            Lerp(_interpolatedFollowPerSecond * Time.deltaTime);
        }
    }
}
