/*
 * Grows and shrinks this object's uniform scale over time and publishes its world-to-local matrix
 * as a global shader matrix each frame. ScaleEnable and ScaleDisable cancel any running animation
 * and start FillTo, which moves _fill toward 1 or 0 at a constant rate. UpdateScale maps _fill
 * through _fillToScaleCurve to a scale between _initialScale and _finalScale. Floors are switched
 * on as growing starts and off only after shrinking finishes; ScaleZero does this instantly and
 * resets the matrix to identity.
 */
using System.Collections;
using Eltalix;
using UnityEngine;

public class TelemeshCuller : MonoBehaviour
{
    [SerializeField]
    private float _initialScale;

    [SerializeField]
    private float _finalScale = 20f;

    [SerializeField]
    private float _scaleUpDuration = 0.66f;

    [SerializeField]
    private float _scaleDownDuration = 0.44f;

    [SerializeField]
    private AnimationCurve _fillToScaleCurve;

    private const string _teleMatrixName = "_CullerSpace";
    private float _fill;
    public float MaxRadius { get { return _finalScale * 0.5f; } }
    private void Awake()
    {
        _fill = 0;
        this.transform.localScale = new Vector3(_initialScale, _initialScale, _initialScale);
    }

    public void ScaleEnable()
    {
        StopAllCoroutines();
        StartCoroutine(FillTo(targetFill: 1, duration: _scaleUpDuration, floorsEnabled: true));
    }

    public void ScaleDisable()
    {
        StopAllCoroutines();
        StartCoroutine(FillTo(targetFill: 0, duration: _scaleDownDuration, floorsEnabled: false));
    }

    public void ScaleZero()
    {
        StopAllCoroutines();
        _fill = 0;
        UpdateScale();
        Shader.SetGlobalMatrix(name: _teleMatrixName, value: Matrix4x4.identity);

        if (LevelManager.instance)
        {
            LevelManager.instance.SetFloorsActive(false);
        }
    }

    private void LateUpdate()
    {
        if (!VRPlatformManager.CurrentPlatform.HasVrFocus || !VRPlatformManager.CurrentPlatform.IsHmdPresent)
        {
            // Skipping leaves the last published matrix in place rather than resetting it.
            return; //DON'T run this code in magic window
        }

        Shader.SetGlobalMatrix(name: _teleMatrixName, value: this.transform.worldToLocalMatrix);
    }

    private IEnumerator FillTo(float targetFill, float duration, bool floorsEnabled)
    {
        if (floorsEnabled)
        {
            LevelManager.instance.SetFloorsActive(true);
        }

        // The rate is per full 0-to-1 span, so a partial run is shorter: shrinking from _fill 0.5
        // with the 0.44s default takes 0.22s.
        float speed = 1.0f / duration;

        // Exact comparison is enough because MoveTowards returns the target itself once it is
        // within maxDelta.
        while (this._fill != targetFill)
        {
            this._fill = Mathf.MoveTowards(current: this._fill, target: targetFill, maxDelta: Time.deltaTime * speed);
            UpdateScale();

            yield return null;
        }
        // If ScaleEnable stops this coroutine before it finishes, this step never runs and the
        // floors stay active.
        if (!floorsEnabled)
        {
            LevelManager.instance.SetFloorsActive(false);
        }

        yield break;
    }

    private void UpdateScale()
    {
        float progress = _fillToScaleCurve.Evaluate(time: this._fill);
        float scale = Mathf.Lerp(a: this._initialScale, b: this._finalScale, t: progress);
        this.transform.localScale = new Vector3(scale, scale, scale);
    }
}
