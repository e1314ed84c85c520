// Stand-in for the community script Math3d (Unify wiki): the line-line intersection that EvadeBullets calls.
using UnityEngine;

public static class Math3d
{
	/// <summary>
	/// Crossing point of the lines linePoint1 + s * lineVec1 and linePoint2 + t * lineVec2.
	/// False (and intersection zero) when the lines are parallel or do not lie in one plane.
	/// </summary>
	public static bool LineLineIntersection(out Vector3 intersection, Vector3 linePoint1, Vector3 lineVec1, Vector3 linePoint2, Vector3 lineVec2)
	{
		Vector3 between = linePoint2 - linePoint1;
		Vector3 normal = Vector3.Cross(lineVec1, lineVec2);
		float normalSqr = normal.sqrMagnitude;
		bool parallel = normalSqr <= 1e-12f * lineVec1.sqrMagnitude * lineVec2.sqrMagnitude;
		// Coplanar when the vector between the lines has (almost) no part along their common normal.
		bool coplanar = Mathf.Abs(Vector3.Dot(between, normal)) <= 0.0001f * Mathf.Sqrt(normalSqr) * Mathf.Max(1f, between.magnitude);
		if (parallel || !coplanar)
		{
			intersection = Vector3.zero;
			return false;
		}
		// linePoint1 + s * lineVec1 = linePoint2 + t * lineVec2; crossing both sides with lineVec2 gives
		// s * (lineVec1 x lineVec2) = between x lineVec2.
		float s = Vector3.Dot(Vector3.Cross(between, lineVec2), normal) / normalSqr;
		intersection = linePoint1 + lineVec1 * s;
		return true;
	}
}
