/*
 * Every frame, after all Update calls, shows this object's renderer only while the main camera is
 * within a maximum distance.
 */
using UnityEngine;

public class MiniatureRenderer : MonoBehaviour {
    private Renderer _renderer;

    [SerializeField] private float _minRadius = 8f;
    [SerializeField] private float _maxRadius = 18f;


    #region UnityMethods

    private void Awake() => _renderer = GetComponent<Renderer>();

    private void LateUpdate() {

        // If we don't have a MainCamera, hide the renderer.
        if (Camera.main == null) {
            _renderer.enabled = false;
            return;
        }

        var maxRadiusSqr = _maxRadius * _maxRadius;
        // Squared distances skip the square root: radius 18 gives 324, so a camera 20 units away
        // (400) hides the renderer.
        var distance = Vector3.SqrMagnitude(Camera.main.transform.position - transform.position);

        // Disable beyond the max radius.
        var valid = distance <= maxRadiusSqr;        
        _renderer.enabled = valid;
    }

    #endregion

}
