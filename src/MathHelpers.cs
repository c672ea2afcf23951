/*
 * Rotates a point about a pivot, and wraps angles into the range -180 to 180 degrees.
 */
using UnityEngine;

public class MathHelpers
{
    static public Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Quaternion rotation)
    {
        return rotation * (point - pivot) + pivot;
    }

    /// <summary>
    /// For example, 370 becomes 10 and -190 becomes 170; exactly 180 or -180 is returned unchanged.
    /// </summary>
    static public float NormalizeAngle180(float angle)
    {
        while (angle < -180) angle += 360;
        while (angle > 180) angle -= 360;
        return angle;
    }
}
