using System.Collections.Generic;
using UnityEngine;
using System.Collections;

/// <summary>
/// A ScriptableObject asset, so every user of the same asset shares the two cached point lists
/// below.
/// </summary>
[CreateAssetMenu]
public class CurveGenerator : ScriptableObject {
    // List for the line points
    List<Vector3> m_LinePoints;

    // List for the parabola points
    List<Vector3> m_ParabolaPoints;

    [Header("Line")]
    public float m_Length = 500f;

    [Header("Parabola")]
    [Tooltip("Initial velocity")]
    public float m_Velocity = 25f;

    [Tooltip("Initial acceleration")]
    public Vector3 m_Acceleration = Vector3.up * -25f;

    [Tooltip("Distance between sample points")]
    public float m_Distance = 0.25f;

    [Tooltip("Number of sample points")]
    public int m_Points = 75;

    // Getter for the line points
    public List<Vector3> GetLinePoints() {
        // Store the 2 line points
        if (m_LinePoints == null) {
            // The 2 is only the starting capacity. The list stays empty here, and callers fill and
            // clear it.
            m_LinePoints = new List<Vector3>(2);
        }

        // Return the line points
        return m_LinePoints;
    }

    // Getter for the parabola points
    public List<Vector3> GetParabolaPoints() {
        // Store parabolic curve points
        if (m_ParabolaPoints == null) {
            // The capacity is read once, on the first call. Changing m_Points later does not
            // resize this list.
            m_ParabolaPoints = new List<Vector3>(m_Points);
        }

        // Return the parabola points
        return m_ParabolaPoints;
    }
    
    /// <summary>
    /// Create a delegate for the CalculateCurve method so that we can send it as a param 
    /// to a given function. This makes the CalculateLine and CalculateParabolicCurve more interchangable 
    /// when passed as a param into another function.
    /// </summary>
    /// <returns>An array of calculated points on a given curve.</returns>
    /// <param name="ray">Holds information of a particular ray like a vector and position in space.</param>
    public delegate IEnumerable<Vector3> CalculateCurve(Ray ray);

    /*--- Start of Line Generation ---*/
    // Calculate the line parameters
    public IEnumerable<Vector3> CalculateLine(Ray ray) {
        // Cache the line length
        float length = GetLineLength();

        // Draw the ray
        Debug.DrawRay(ray.origin, ray.direction * length);

        // Cache the current point
        Vector3 point = ray.origin + ray.direction * length;

        // Store the current point for the next iteration
        yield return point;
    }

    // Get the length of the line
    public float GetLineLength() {
        // Get the length of the canvas from Level Manager
        LevelManager levelManagerInstance = LevelManager.instance;

        // A LevelManager gaze distance always wins over m_Length. m_Length is used only when no
        // LevelManager instance exists.
        if (levelManagerInstance) {
            return levelManagerInstance.HeadsetGazedistance;
        }

        return m_Length;
    }
    /*--- End of Line Generation ---*/

    /*--- Start of Parabolic Curve Generation ---*/
    // Calculate the parabolic curve parameters
    public IEnumerable<Vector3> CalculateParabolicCurve(Ray ray) {
        // Calculate the initial velocity of the curve
        Vector3 velocity = ray.direction * m_Velocity;

        // Initialize the initial position and time
        Vector3 initialPosition = ray.origin;
        // Each step adds m_Distance divided by the current speed, so samples fall about m_Distance
        // apart along the arc. Example: speed 25 and distance 0.25 give 0.01 s per step. m_Points
        // of zero yields no points.
        float time = 0f;

        // Iterate the total number of points to draw
        for (int i = 0; i < m_Points; i++) {
            // Advance through time
            time += m_Distance / ParabolicCurveDeriv(velocity, m_Acceleration, time).magnitude;

            // Draw the new trajectory for the projectile
            initialPosition = ParabolicCurve(ray.origin, velocity, m_Acceleration, time);

            // Set the new initial position
            Vector3 currentPosition = initialPosition;

            // Store the current position for the next iteration
            yield return currentPosition;
        }
    }

    /*--- Parabolic Helper Functions ---*/
    // Helper function for calculating the parabolic curve in scalar form
    static float ParabolicCurve(float p0, float v0, float a, float t) {
        // Position under constant acceleration. Example: p0 0, v0 25, a -25, t 1 gives 0 + 25 -
        // 12.5 = 12.5.
        return p0 + v0 * t + 0.5f * a * t * t;
    }

    // Helper function for calculating the derivative of the parabolic curve in scalar form
    static float ParabolicCurveDeriv(float v0, float a, float t) {
        // Velocity at time t. This gives the speed used to space samples evenly along the arc.
        return v0 + a * t;
    }

    // Helper function for calculating the parabolic curve in vector form
    static Vector3 ParabolicCurve(Vector3 p0, Vector3 v0, Vector3 a, float t) {
        // Define the resulting vector
        Vector3 result = new Vector3();

        // Iterate all 3 dimensions in the problem space
        for (int i = 0; i < 3; i++) {
            // Each axis is independent, so the vector curve is three scalar curves.
            result[i] = ParabolicCurve(p0[i], v0[i], a[i], t);
        }

        // Return the result
        return result;
    }

    // Helper function for calculating the derivative of the parabolic curve in vector form
    static Vector3 ParabolicCurveDeriv(Vector3 v0, Vector3 a, float t) {
        // Define the resulting vector
        Vector3 result = new Vector3();

        // Iterate all 3 dimensions in the problem space
        for (int i = 0; i < 3; i++) {
            result[i] = ParabolicCurveDeriv(v0[i], a[i], t);
        }

        // Return the result
        return result;
    }
    /*--- End of Parabolic Curve Generation ---*/
}
