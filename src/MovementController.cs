using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Eltalix;

/// <summary>
/// This class controls how the player transitions between positions and
/// orientations within a Game Scene.
/// </summary>
public class MovementController : MonoBehaviour {

    /// Returns whether or not the player is currently in the process of rotating.
    public bool IsTurning { get; private set; }

    /// Returns whether or not the player is currently in the process of teleporting between points.
    public bool IsTeleporting { get; private set; }


    /// Extreme height of a character as it is seated in a chair wearing a gear.
    [Header("Movement Settings")]
    [SerializeField] Vector3 m_GearHeight = new Vector3(0f, 1.755f, 0f);

    /// Change in height of a character as it is crouching.
    [SerializeField] public Vector3 m_CrouchingChange = new Vector3(0f, -0.75f, 0f);

    /// <summary>
    /// Returns whether or not the player is crouching.
    /// </summary>
    public bool m_Crouching;

    /// <summary>
    /// Returns whether or not the player is standing wearing a gear.
    /// Used to determine when a player can crouch.
    /// </summary>
    public bool isStanding;

    [SerializeField] private TelemeshCuller _telemeshCuller;
    public TelemeshCuller TelemeshCuller {
        get { return _telemeshCuller; }
    }

    Transform m_Floor;
    bool initComplete;

    // Private Members

    Transform _rigTransform {
        // Without a PlayerManager, the rig falls back to this object's own transform.
        get { return PlayerManager.instance ? PlayerManager.instance.transform : transform; }
    }
    Transform m_RoomScaleCamera {
        get { return PlayerManager.instance.RoomScaleCamera; }
    }

    Coroutine _rotateRoutine;
    Coroutine _moveRoutine;

    void OnEnable () {
        SceneManager.sceneLoaded += OrientationInit;
    }

    void OnDisable () {
        SceneManager.sceneLoaded -= OrientationInit;
    }

    void Update () {

        UpdateRotation();
    }

    public void FaceDirection (Vector3 forward) {
        // The vertical part is removed so the rig only yaws. A forward vector that points straight
        // up or down becomes zero.
        forward.y = 0;
        _rigTransform.forward = forward;
    }

    /// <summary>
    /// Returns Camera's absolute position.
    /// </summary>
    public Vector3 GetHeadPosition () {
        return m_RoomScaleCamera.position;
    }

    /// <summary>
    /// Returns perceived height depending on whether player is standing up or seated
    /// </summary>
    public float GetHeight () {
        if (isStanding)
            return m_RoomScaleCamera.localPosition.y;
        else
            return m_GearHeight.y;
    }

    /// <summary>
    /// Move the character to Point's Position and facing.
    /// Offset horizontal position by HMD's position to align the Point and HMD.
    /// </summary>
    public void MoveTo (Transform point, bool skipCrouchCheck = false) {
        MoveTo(point.position, point.forward, skipCrouchCheck);
    }

   


    /// <summary>
    /// Move the character to Position
    /// </summary>
    public void MoveTo (Vector3 position, bool skipCrouchCheck = false) {
        MoveTo(position, _rigTransform.forward, skipCrouchCheck);
    }


    /// <summary>
    /// Move the character to Position and correct the horizontal position to match HMD
    /// </summary>
    public void MoveTo (Vector3 point, Vector3 forward, bool skipCrouchCheck = false) {
        // Added the Sitting fix to this point in code, in case when the player is crouched and teleports to a point
        point += _rigTransform.rotation * new Vector3(
               -m_RoomScaleCamera.transform.localPosition.x,
               0f,
               -m_RoomScaleCamera.transform.localPosition.z);
        // The crouch offset is added again at the destination so a crouched player stays at the
        // lowered height. skipCrouchCheck is not read here.
        if (m_Crouching)
            point += m_CrouchingChange;
        forward.y = 0f;
        _rigTransform.forward = forward;
        _rigTransform.position = point;
        BeamController.GetNextCollectibles();
    }


    /// <summary>
    /// Determines character height and fixes the current orientation on first load of the intro scene.
    /// </summary>
    public void OrientationInit (Scene scene, LoadSceneMode mode) {
        // This runs only once per component lifetime, on the first load of the intro scene. The
        // floor is lowered by the seated gear height.
        if (PlayerManager.CurrentSceneIndex == SceneIndices.INTRO && !initComplete) {
            m_Floor = PlayerManager.instance.floor;
            if (m_Floor)
                m_Floor.position -= m_GearHeight;
            isStanding = false;
            VRPlatformManager.CurrentPlatform.TryRecenterPose(); //fixed orientation
            PlayerManager.instance.raycastController.SnapToFloor();
            initComplete = true;
        }
    }

    public void QuickTeleportTo (Vector3 position, bool skipCrouchCheck = false) {
        QuickTeleportTo(position, _rigTransform.forward, skipCrouchCheck);
    }

    public void QuickTeleportTo(Vector3 position, Vector3 forward, bool skipCrouchCheck = false, System.Action postMoveCallback = null) {
        if (_moveRoutine != null)
            StopCoroutine(_moveRoutine);
        
        // Quick teleport: a 0.12 s fade to black, the move, then a 0.06 s fade back.
        _moveRoutine = StartCoroutine(TeleportToRoutine(position, forward, 0.12f, 0.06f, skipCrouchCheck, postMoveCallback));

        // Beams are updated right away for the target position, before the move happens after the
        // fade.
        BeamController.GetNextCollectibles(position);
    }

    /// <summary>
    /// Recenters orientation and resets the character height to seated.
    /// </summary>
    public void ResetOrientation (bool standing) {
        isStanding = false;
        if (m_Floor) {
            // The floor's local position is reset first and then lowered, so repeated resets do
            // not stack offsets.
            m_Floor.localPosition = Vector3.zero;
            m_Floor.position -= m_GearHeight;
        }

        VRPlatformManager.CurrentPlatform.TryRecenterPose();

        // The rig is raised back out of crouch and stands, so the next MoveTo applies no crouch
        // offset.
        if (m_Crouching) {
            _rigTransform.position -= m_CrouchingChange;
            m_Crouching = false;
        }

        MenuManager.instance.ShowMainBoard();

        PlayerManager.instance.raycastController.SnapToFloor ();
    }

    public void Rotate(float angle) {

        if (!LevelManager.RotationEnabled)
            return;

        if (MenuManager.IsActive)
            MenuManager.SetActive(false);

        // A new turn cancels one in progress. If it was stopped before the rotation was applied,
        // IsTurning can stay true.
        if (_rotateRoutine != null)
            StopCoroutine(_rotateRoutine);

        _rotateRoutine = StartCoroutine(RotateRoutine(angle));
    }

    public void SlowTeleportTo(Transform point) {
        if (_moveRoutine != null)
            StopCoroutine(_moveRoutine);
        Debug.Log("Trace");

        _moveRoutine = StartCoroutine(TeleportToRoutine(point.position, point.forward, 0.53f, 0.53f));
    }


    /// <summary>
    /// If the player is not currently crouching and has enough space, allow the player
    /// to crouch. Otherwise, attempt to allow the player to uncrouch.
    /// </summary>
    public void ToggleCrouch () {
        Debug.Log("Crouching: " + m_Crouching);
        if (m_Crouching) {
            // CheckAbove returns true when there is a ceiling within 1 m, so the player stays
            // crouched.
            if (!CheckAbove()) {
                m_Crouching = false;
                // The rig and the floor always move in opposite directions by the same change, and
                // the floor is only moved when one is assigned.
                _rigTransform.position -= m_CrouchingChange;


                if (m_Floor)
                    m_Floor.position += m_CrouchingChange;
            }
        } else {
            m_Crouching = true;
            _rigTransform.position += m_CrouchingChange;

            if (m_Floor)
                m_Floor.position -= m_CrouchingChange;
        }
    }

    /// <summary>
    /// Method called by TeleportPoint's OnTriggerEnter when COntrolNode has to MoveAfterChunk to given point.
    /// </summary>
    public void MoveAfterChunkLoad(TeleportToPoint tptPoint) {
        tptPoint.OnChunkLoad.Invoke();
        StartCoroutine(WaitForChunkToMove(tptPoint));
    }

    /// <summary>
    /// Sends a raycast upwards from HMD's position to determine if there is space to uncrouch.
    /// </summary>
    bool CheckAbove () {
        RaycastHit hit;
        if (Physics.Raycast(PlayerManager.instance.RoomScaleCamera.position, Vector3.up, out hit, 1f)) {
            SubtitleManager.instance.ShowSubtitle("<b>Low Ceiling</b>\nCannot uncrouch from this position.", true, false);
            return true;
        }
        return false;
    }


    /// <summary>
    /// Routine for rotation, allows rotating the player's view by a given number of degrees
    /// around a fixed point (Vector3.up).
    /// </summary>
    IEnumerator RotateRoutine (float degrees) {
        IsTurning = true;

        //fade out
        CameraFader.FadeTo(Color.black, 0.12f);

        float startTime = Time.time;
        // The rotation is only applied once the screen is fully black, which hides the snap. For
        // example, +45 means a step to the right.
        while ((Time.time) < startTime + 0.12f) {
            yield return null;
        }

        _rigTransform.rotation *= Quaternion.Euler(0f, degrees, 0f);

        IsTurning = false;

        //fade in
        CameraFader.FadeTo(Color.clear, 0.06f);

        yield break;
    }

    /// <summary>
    /// Routine for teleporting between points, allows (as the name suggests) teleporting
    /// the player between existing points.
    /// </summary>
    IEnumerator TeleportToRoutine (Vector3 point, Vector3 forward, float fadeInDuration, float fadeOutDuration, bool skipCrouchCheck = false, System.Action postMoveCallback = null) {
        IsTeleporting = true;

        //prevent ghosting
        _telemeshCuller.ScaleZero ();

        // Fade out.
        CameraFader.FadeTo (Color.black, fadeInDuration);
        float startTime = Time.time;
        while ((Time.time) < startTime + fadeInDuration) {
            yield return null;
        }
        MoveTo (point, forward, skipCrouchCheck);
        CameraFader.FadeTo (Color.clear, fadeOutDuration);
        if (postMoveCallback != null) {
            postMoveCallback ();
        }
        IsTeleporting = false;
    }

    /// <summary>
    /// Updates rotation in degrees based on correct conditions.
    /// </summary>
    void UpdateRotation () {

        if (InputManager.TurnLeftButton.Status == ButtonStatus.Down) {
            Rotate(-45f);
        } else if (InputManager.TurnRightButton.Status == ButtonStatus.Down) {
            Rotate(45f);
        }
    }

    IEnumerator WaitForChunkToMove (TeleportToPoint telePoint) {
        // The move waits until the Nexus finishes loading, so the destination chunk exists when
        // the player arrives.
        while (NexusManager.IsLoading) {
            yield return null;
        }
        MoveTo(telePoint.Position, telePoint.Point.forward);
        NexusManager.instance.RotateOverlayToFront();
        yield return null;
    }


}
