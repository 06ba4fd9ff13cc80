// Stand-in for the DebugExtension gizmo helpers (not on this machine): arrows and boxes drawn
// as lines with Debug.DrawLine.
using UnityEngine;

public static class DebugExtension
{
    /// <summary>A line from `position` along `direction` with a two-stroke head at its tip.</summary>
    public static void DrawArrow(Vector3 position, Vector3 direction, Color color)
    {
        Vector3 tip = position + direction;
        Debug.DrawLine(position, tip, color);
        Vector3 side = Vector3.Cross(direction, Vector3.up);
        if (side.sqrMagnitude < 1e-6f) side = Vector3.Cross(direction, Vector3.right);
        side = side.normalized * direction.magnitude * 0.25f;
        Debug.DrawLine(tip, tip - direction * 0.25f + side, color);
        Debug.DrawLine(tip, tip - direction * 0.25f - side, color);
    }

    public static void DrawArrow(Vector3 position, Vector3 direction)
    {
        DrawArrow(position, direction, Color.white);
    }

    /// <summary>The box of `size` centred on `center` in `transform`'s space.</summary>
    public static void DebugLocalCube(Transform transform, Vector3 size, Vector3 center)
    {
        DrawBox(p => transform.TransformPoint(center + p), size, Color.white);
    }

    /// <summary>The box of `size` centred on the origin of `space`.</summary>
    public static void DebugLocalCube(Matrix4x4 space, Vector3 size, Color color)
    {
        DrawBox(p => space.MultiplyPoint3x4(p), size, color);
    }

    static void DrawBox(System.Func<Vector3, Vector3> toWorld, Vector3 size, Color color)
    {
        Vector3 h = size * 0.5f;
        var c = new Vector3[8];
        for (int i = 0; i < 8; i++)
            c[i] = toWorld(new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
        for (int i = 0; i < 8; i++)
            for (int bit = 1; bit < 8; bit <<= 1)
                if ((i & bit) == 0) Debug.DrawLine(c[i], c[i | bit], color);
    }
}
