/*
 * On each enable and every frame, turns this object to face the room-scale camera, adds offsetRot
 * to its yaw, clamps that yaw to minMaxY when clamp is set, and zeroes its roll.
 */
using UnityEngine;

public class LerpLookAt : MonoBehaviour
{
    [SerializeField]
    private float m_Speed;

    Transform m_LookAt;

    [SerializeField]
    private bool clamp;

    [SerializeField]
    private Vector2 minMaxY;

    [SerializeField]
    private float offsetRot = 30;

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// Wraps the angle into 0 to 360 before clamping. For example, a yaw of 350 plus an offset of
    /// 30 gives 380, which wraps to 20 and is then clamped to 45 for a range of 45 to 360.
    /// </summary>
    private float ClampAngle(float angle, float from, float to)
    {
        angle = angle % 360;
        if (angle < 0)
            angle += 360;
        angle = Mathf.Clamp(angle, from, to);

        return angle;
    }

    /// <summary>
    /// Makes the current yaw the lowest allowed value and 360 the highest.
    /// </summary>
    public void ApplyClamp()
    {
        minMaxY.x = transform.localEulerAngles.y;
        minMaxY.y = 360;
    }

    private void OnEnable()
    {
        // The camera is looked up again on every enable, so PlayerManager must exist by then.
        m_LookAt = Eltalix.PlayerManager.instance.RoomScaleCamera;

        if (clamp)
        {
            transform.LookAt(m_LookAt.position);
            transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, ClampAngle(transform.localEulerAngles.y + offsetRot, minMaxY.x, minMaxY.y), 0f);

        }
        else
        {
            transform.LookAt(m_LookAt.position);
            transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y + offsetRot, 0f);
        }
    }


    void Update()
    {
        if (clamp)
        {
            transform.LookAt(m_LookAt.position);
            transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, ClampAngle(transform.localEulerAngles.y + offsetRot, minMaxY.x, minMaxY.y), 0f);

        }
        else
        {
            transform.LookAt(m_LookAt.position);
            transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y + offsetRot, 0f);
        }
    }
}
