/*
 * Holds an effect material; CameraFader toggles these components by fade alpha.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CustomImageEffects : MonoBehaviour
{
    public Material EffectMat;
}
