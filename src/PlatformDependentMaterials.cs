/*
 * Swaps shaders on a list of materials between a per-entry mobile shader and a recorded default,
 * from code or from inspector buttons.
 */
using System;
using UnityEngine;
using Sirenix.OdinInspector;


[CreateAssetMenu(menuName = "EltaLix/PlatformDependentMaterials")]
public class PlatformDependentMaterials : ScriptableObject
{
    public PlatformDependentMaterial[] Materials;
    
    /// <summary>
    /// Calls Apply on each entry, which applies the mobile shader whatever the platform.
    /// </summary>
    public void ApplyPlatformShaders() {
        foreach (var mat in Materials) {
            mat.Apply();
        }
    }

    [Button("Apply Mobile")]
    public void ApplyMobileShaders() {
        foreach (var mat in Materials) {
            mat.ApplyMobile();
        }
    }

    [Button("Apply Default")]
    public void RevertToDefault() {
        foreach (var mat in Materials) {
            mat.Revert();
        }
    }

    /// <summary>
    /// Each validation either records an entry's current shader as its default, on the first pass,
    /// or restores that default.
    /// </summary>
    private void OnValidate() {
        RevertToDefault(); // to record the default shader
    }
}


[Serializable]
public class PlatformDependentMaterial
{
    public Material Material;
    public Shader MobileShader;
    
    [SerializeField, ReadOnly] private Shader _defaultShader; // this should always be the editor shader

    public void Apply() {
        ApplyMobile();
    }
    
    public void ApplyMobile() {
        // A missing mobile shader leaves the material's shader unchanged.
        if (MobileShader) {
            Material.shader = MobileShader;
        }
    }

    public void Revert() {
        if (_defaultShader) {
            Material.shader = _defaultShader;
        }
        else {
            _defaultShader = Material.shader;
            Debug.LogFormat("Assigned Default shader ({0}) for Material {1}", _defaultShader, Material);
        }
    }
}
