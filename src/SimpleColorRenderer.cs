/*
 * Tints and toggles the sibling Renderer, which Awake caches before any other call.
 */
using UnityEngine;

public class SimpleColorRenderer : MonoBehaviour
{
	Renderer _renderer;
	public bool IsActive => _renderer.enabled;

	void Awake()
    {
		_renderer = GetComponent<Renderer>();
    }

	public void ShowColor(Color color)
	{
		// Changing sharedMaterial recolors every renderer that uses this material.
		_renderer.sharedMaterial.color = color;
	}

	public void SetActive(bool active)
	{
		_renderer.enabled = active;
	}
}
