/*
 * Snaps a value lying strictly inside a range to one of its bounds; values outside or exactly on a
 * bound are returned unchanged.
 */
using UnityEngine;

public static class MathfExtensions
{
    //pushes value out of a middle range of [lowerBound, upperBound]
    //If favorLower is true, value will be pushed to lowerBound, otherwise upper bound
    //if value is outside the spread, it will be left unchanged
    //eg: Spread(10, 0, 20, true) returns 0
    //Spread(171, 50, 10, false) returns 10
    public static float Spread(float value, float lowerBound, float upperBound, bool favorLower)
    {
        // Reversed bounds describe a wrapping range, so values between them stay put: Spread(30,
        // 50, 10, true) returns 30 because 30 is neither above 50 nor below 10.
        if (lowerBound > upperBound)
        {
            if (lowerBound < value || value < upperBound)
            {
                return (favorLower ? lowerBound : upperBound);
            }
        }
        else if (lowerBound < value && value < upperBound)
        {
            return (favorLower ? lowerBound : upperBound);
        }
        return value;
    }
}
