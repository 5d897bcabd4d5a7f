using Eltalix;
using UnityEngine;

/// <summary>
/// Desktop mouse-look and WASD movement for testing without a headset; Start takes over the
/// cameras.
/// </summary>
public class SimpleSmoothMouseLook : MonoBehaviour
{
	public Vector2 clampInDegrees = new Vector2(360f, 180f);

	public Vector2 sensitivity = new Vector2(2f, 2f);
	public Vector2 smoothing = new Vector2(3, 3);

	// Movement Controls
	public KeyCode forwardMovement = KeyCode.W;
	public KeyCode backwardMovement = KeyCode.S;
	public KeyCode rightMovement = KeyCode.D;
	public KeyCode leftMovement = KeyCode.A;

	// Debug Controls
	public float speed = 0.5f;
	public string inputStopper = "Fire2";
	public KeyCode quit = KeyCode.Escape;

	private Vector2 _mouseAbsolute;
	private Vector2 _smoothMouse;

	public bool lockCursor;

	public Vector2 targetDirection;
	public Vector2 targetCharacterDirection;

	// Assign this if there's a parent object controlling motion, such as a Character Controller.
	// Yaw rotation will affect this object instead of the camera if set.
	public GameObject characterBody;
	private bool inputStopped;
    private void Start()
    {
        Debug.LogWarning("SimpleSmoothMouseLook.Start: Overriding camera settings, enabling keyboard/mouse based movement");
        Camera cam = GetComponent<Camera>();
		// Renders this camera as a mono view, and all other cameras are switched off so only it
		// draws.
		cam.stereoTargetEye = StereoTargetEyeMask.None;
		//disable all camera other then this
		foreach(Camera c in Camera.allCameras)
        {
			if (c != cam)
            {
				c.enabled = false;
            }
        }

        // Set target direction to the camera's initial orientation.
        targetDirection = transform.localRotation.eulerAngles;

		// Set target direction for the character body to its inital state.
		if(characterBody)
			targetCharacterDirection = characterBody.transform.localRotation.eulerAngles;
	}

	private void Update()
	{
		if(!VRPlatformManager.CurrentPlatform.HasVrFocus ||
			!VRPlatformManager.CurrentPlatform.IsHmdPresent)
		{
			return;
		}

		Cursor.visible = !lockCursor;

		if (Input.GetKeyDown(quit))
		{
			Application.Quit();
		}

		// The inputStopper button toggles look input; while stopped, the quit key and the toggle
		// itself still work.
		if (Input.GetButtonDown(inputStopper))
		{
			inputStopped = !inputStopped;
		}

		if (inputStopped)
		{
			return;
		}
		
		// Allow the script to clamp based on a desired target value.
		var targetOrientation = Quaternion.Euler(targetDirection);
		var targetCharacterOrientation = Quaternion.Euler(targetCharacterDirection);

		// Get raw mouse input for a cleaner reading on more sensitive mice.
		var mouseDelta = new Vector2(Input.GetAxisRaw("Mouse X"), Input.GetAxisRaw("Mouse Y"));

		// Scale input against the sensitivity setting and multiply that against the smoothing value.
		mouseDelta = Vector2.Scale(mouseDelta, new Vector2(sensitivity.x * smoothing.x, sensitivity.y * smoothing.y));

		// Interpolate mouse movement over time to apply smoothing delta.
		_smoothMouse.x = Mathf.Lerp(_smoothMouse.x, mouseDelta.x, 1f / smoothing.x);
		_smoothMouse.y = Mathf.Lerp(_smoothMouse.y, mouseDelta.y, 1f / smoothing.y);

		// Find the absolute mouse movement value from point zero.
		_mouseAbsolute += _smoothMouse;

		// Clamp and apply the local x value first, so as not to be affected by world transforms.
		if (clampInDegrees.x < 360)
			_mouseAbsolute.x = Mathf.Clamp(_mouseAbsolute.x, -clampInDegrees.x * 0.5f, clampInDegrees.x * 0.5f);

		// Pitch is applied about the target orientation's right axis, so looking up and down stays
		// level relative to the start pose.
		var xRotation = Quaternion.AngleAxis(-_mouseAbsolute.y, targetOrientation * Vector3.right);
		transform.localRotation = xRotation;

		// Then clamp and apply the global y value.
		if (clampInDegrees.y < 360)
			_mouseAbsolute.y = Mathf.Clamp(_mouseAbsolute.y, -clampInDegrees.y * 0.5f, clampInDegrees.y * 0.5f);

		// Start orientation is applied after pitch, so mouse angles are offsets from the initial
		// pose.
		transform.localRotation *= targetOrientation;


		// If there's a character body that acts as a parent to the camera
		if(characterBody)
		{
			// With a character body, yaw turns the body and the camera only pitches.
			var yRotation = Quaternion.AngleAxis(_mouseAbsolute.x, characterBody.transform.up);
			characterBody.transform.localRotation = yRotation;
			characterBody.transform.localRotation *= targetCharacterOrientation;
		}
		else
		{
			var yRotation = Quaternion.AngleAxis(_mouseAbsolute.x, transform.InverseTransformDirection(Vector3.up));
			transform.localRotation *= yRotation;
		}
	}

    /// <summary>
    /// Movement translates the parent in world space along the camera's facing, so looking up or
    /// down also moves vertically. It is a fixed step per physics tick, not scaled by deltaTime.
    /// </summary>
    private void FixedUpdate()
    {
		if (Input.GetKey(forwardMovement))
		{
			transform.parent.Translate(transform.forward * speed, Space.World);
		}
		if (Input.GetKey(backwardMovement))
		{
			transform.parent.Translate(transform.forward * -speed, Space.World);
		}
		if (Input.GetKey(rightMovement))
		{
			transform.parent.Translate(transform.right * speed, Space.World);
		}
		if (Input.GetKey(leftMovement))
		{
			transform.parent.Translate(transform.right * -speed, Space.World);
		}
	}
}
