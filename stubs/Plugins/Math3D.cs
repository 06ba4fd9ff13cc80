// Stand-in for the Math3D geometry helpers (not on this machine).
using UnityEngine;

public static class Math3D
{
    /// <summary>The point on a polyline nearest a given point, the segment it lies on and that
    /// segment's direction.</summary>
    public struct LineInfo
    {
        public Vector3 collision;
        public int lineNumber;
        public Vector3 lineNormal;
    }

    /// <summary>The point of segment a..b nearest `point`.</summary>
    public static Vector3 ProjectPointOnLineClamp(Vector3 a, Vector3 b, Vector3 point)
    {
        Vector3 ab = b - a;
        float len2 = ab.sqrMagnitude;
        if (len2 <= 0f) return a;
        float t = Mathf.Clamp01(Vector3.Dot(point - a, ab) / len2);
        return a + ab * t;
    }
}
