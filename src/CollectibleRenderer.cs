using System;
using UnityEngine;

/// <summary>
/// This component should be placed directly on the renderer that needs updating.
/// </summary>
public class CollectibleRenderer : MonoBehaviour
{
    [SerializeField]
    private CollectibleMaterials _materialsDefault;

    [SerializeField]
    private CollectibleMaterials _materialsMobile;

    private Renderer _renderer;

    private void Awake()
    {
        GetRenderer();
        SetCollected(false);
    }

    /// <summary>
    /// Default materials serve as the fallback for any state without a mobile material.
    /// </summary>
    public void SetCollected(bool collected)
    {
        GetRenderer();

        // The mobile set is always tried first.
        var materials = _materialsMobile;

        var mat = materials.GetMaterial(collected);
        
        // If we didn't get a Material for the Mobile version, get the Default as a fallback.
        if (!mat)
        {
            mat = _materialsDefault.GetMaterial(collected);
        }

        if ( !mat )
        {
            Debug.LogError("Could not find a Material for the Collectible", this);
            return;
        }

        _renderer.material = mat;
    }

    /// <summary>
    /// Disables the component when no Renderer is present, but SetCollected still goes on to use
    /// the null field.
    /// </summary>
    private Renderer GetRenderer()
    {
        if (!_renderer)
        {
            _renderer = GetComponent<Renderer>();
            if (!_renderer)
            {
                Debug.LogError("CollectibleRenderer requires a Renderer Component.");
                enabled = false;
            }
        }

        return _renderer;
    }
}


[Serializable]
public class CollectibleMaterials
{
    public Material UncollectedMaterial;
    public Material CollectedMaterial;

    public Material GetMaterial( bool collected )
    {
        if (collected)
        {
            return CollectedMaterial;
        }
        else
        {
            return UncollectedMaterial;
        }
    }
}
