using UnityEngine;

/// <summary>
/// Vector3 helpers that return a changed copy or compare distances.
/// </summary>
public static class Vector3Extensions
{
    /// <summary>
    /// True when the distance to the target is less than the given distance.
    /// </summary>
    public static bool IfCloserToTargetThan(this Vector3 vector, Vector3 target, float distance)
    {
        return (target - vector).sqrMagnitude < distance * distance;
    }

    /// <summary>
    /// True when the distance to the target is more than the given distance.
    /// </summary>
    public static bool IfFartherToTargetThan(this Vector3 vector, Vector3 target, float distance)
    {
        return (target - vector).sqrMagnitude > distance * distance;
    }

    /// <summary>
    /// Adds the given components; a null one is left as it is.
    /// </summary>
    public static Vector3 ModifyAddValues(this Vector3 vector, float? x = null, float? y = null, float? z = null)
    {
        return new Vector3(vector.x + (x ?? 0f), vector.y + (y ?? 0f), vector.z + (z ?? 0f));
    }

    public static Vector3 ModifyAddValues(this Vector3 vector, Vector3 add)
    {
        return vector + add;
    }

    /// <summary>
    /// Replaces the given components; a null one is left as it is.
    /// </summary>
    public static Vector3 ModifyReplaceValues(this Vector3 vector, float? x = null, float? y = null, float? z = null)
    {
        return new Vector3(x ?? vector.x, y ?? vector.y, z ?? vector.z);
    }

    /// <summary>
    /// Rotates the vector by the angle in degrees around the axis.
    /// </summary>
    public static Vector3 ModifyAngle(this Vector3 vector, float angle, Vector3 axis)
    {
        return Quaternion.AngleAxis(angle, axis) * vector;
    }
}
