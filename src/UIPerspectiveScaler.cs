/*
 * Scales this object by its distance to the main camera, measured once on each enable, then grows
 * it smoothly toward that target size.
 */
using UnityEngine;

public class UIPerspectiveScaler : MonoBehaviour
{
    [SerializeField]
    private float _minDistance = 0.5f;
    [SerializeField]
    private float _maxDistance = 6f;
    [SerializeField]
    private float _minScale = 0.36f;
    [SerializeField]
    private float _maxScale = 1.5f;

    [SerializeField]
    private float LerpFactor = 10f;

    private float _targetScale = 1f;

    private void Start()
    {

    }

    private void OnDisable()
    {
        float scale = 0.5f;
        this.transform.localScale = new Vector3(scale,scale, scale);
    }
    private void OnEnable()
    {
        UpdateScale();
    }

    private void LateUpdate()
    {
        if (_targetScale != transform.localScale.x)
        {
            // Growth is proportional to the current size, so a scale of 0 never grows; a step that
            // overshoots the target is clamped, and a scale already above the target snaps
            // straight down to it.
            float newScale = transform.localScale.x + (transform.localScale.x * Time.deltaTime * LerpFactor);
            if (newScale > _targetScale)
            {
                newScale = _targetScale;
            }
            this.transform.localScale = new Vector3(newScale, newScale, newScale);
        }
        
    }

    private void UpdateScale()
    {
        float distance = Vector3.Distance(this.transform.position, Camera.main.transform.position);
        // The ratio is clamped to [0,1]: with the defaults, 3.25 units gives 0.5 and a target of
        // 0.93, and anything past 6 gives 1.5.
        float range = Mathf.InverseLerp(this._minDistance, this._maxDistance, distance);
        float scale = Mathf.Lerp(this._minScale, this._maxScale, range);
        _targetScale = scale;
        // Starts at half the target so LateUpdate can grow it into place.
        scale = _targetScale * 0.5f;
        this.transform.localScale = new Vector3(scale, scale, scale);
    }
}
