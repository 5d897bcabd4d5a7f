/*
 * Asset holding feedback colors and choosing one by priority: interaction success wins over
 * movement success, then a failed move, then Fallback. GetColor(false, false, true) returns
 * InvalidMovement.
 */
using UnityEngine;

[CreateAssetMenu]
public class UIColorPalette : ScriptableObject
{
    public Color ValidInteraction;
    public Color ValidMovement;
    public Color InvalidMovement;
    public Color Fallback;
    public Color GetColor(bool interactionSuccess, bool movementSuccess, bool isMoving)
    {
        if(interactionSuccess)
        {
            return ValidInteraction;
        }
        if(movementSuccess)
        {
            return ValidMovement;
        }
        if(isMoving)
        {
            return InvalidMovement;
        }
        return Fallback;
    }
}
