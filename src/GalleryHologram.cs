/*
 * Fades the material alpha toward a target that SetActive chooses, either zero or _maxAlpha. The
 * object starts fully transparent.
 */
using UnityEngine;

public class GalleryHologram : MonoBehaviour {

    [SerializeField]
    float _maxAlpha = 0.63f;
    float _targetAlpha;
    Renderer _renderer;

    // Use this for initialization
    void Start () {
        _targetAlpha = 0;
        _renderer = GetComponent<Renderer>();
        Color color = _renderer.material.color;
        color.a = 0;
        _renderer.material.color = color;
    }

    // Update is called once per frame
    void Update () {
        Color color = _renderer.material.color;
        if(color.a != _targetAlpha)
        {
            // Fades in at 2 alpha units per second and out at 1, so going from 0 to 0.63 takes
            // about 0.32 s and going back takes about 0.63 s.
            color.a = Mathf.MoveTowards(color.a, _targetAlpha, Time.deltaTime * (color.a < _targetAlpha ? 2.0f : 1.0f));
            _renderer.material.color = color;
        }
	}

    public void SetActive(bool active)
    {
        _targetAlpha = active ? _maxAlpha : 0;
    }
}
