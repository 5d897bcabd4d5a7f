/*
 * Each late frame moves this object to the main camera's position and turns it toward the camera's
 * facing, either snapping there or easing there. The facing is flattened to yaw only or has its
 * pitch halved, and with yaw-only on, the yaw can be passed through MathfExtensions.Spread between
 * two limits.
 */
using UnityEngine;

public class CameraFacer : MonoBehaviour
{
    [Header("Y Rotation Only")]

    [SerializeField]
    private bool _yRotationOnly;

    [SerializeField]
    private Vector2 _yRotLimits;

    [SerializeField]
    private bool _favorLower;

    [SerializeField]
    private bool _lerp = true;

    [SerializeField]
    private float _rotationLerpSpeed = 8f;

    void LateUpdate()
    {
        var idealRotation = GetIdealRotation();
        var idealPosition = GetIdealPosition();

        if (_lerp)
        {
            // The factor is speed times frame time, e.g. 8 × 0.016 ≈ 0.13 of the remaining gap per
            // frame.
            transform.rotation = Quaternion.Lerp(transform.rotation, idealRotation, _rotationLerpSpeed * Time.deltaTime);
            transform.position = Vector3.Lerp(transform.position, idealPosition, _rotationLerpSpeed * Time.deltaTime);
        }
        else
        {
            transform.rotation = idealRotation;
            transform.position = idealPosition;
        }
    }

    private Quaternion GetIdealRotation()
    {
        var forward = Camera.main.transform.forward;

        if (_yRotationOnly)
        {
            forward.y = 0f;
        }
        else
        {
            forward.y *= 0.5f;

        }

        var q = Quaternion.LookRotation(forward);

        // Equal limits leave the yaw untouched.
        if (_yRotationOnly && _yRotLimits[0] != _yRotLimits[1])
        {
            Vector3 euler = q.eulerAngles;

            euler.y = MathfExtensions.Spread(euler.y, _yRotLimits[0], _yRotLimits[1], _favorLower);

            q = Quaternion.Euler(euler);
        }

        return q;
    }

    private Vector3 GetIdealPosition()
    {
        return Camera.main.transform.position;
    }


}
