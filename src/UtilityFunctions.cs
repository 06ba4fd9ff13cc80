using UnityEngine;

public class Utilityfunctions
{
    //Check to see if point is within the bounds of an a box. takes matrix size loc
    public static bool PointInBox(Matrix4x4 mat, Vector3 size, Vector3 point)
    {
        // size is the full extent, centred on the matrix origin. The bounds are exclusive: with
        // size (2,2,2), a local x of exactly 1 counts as outside.
        Vector3 halfSize = size / 2;

        Vector3 localTargetPos = mat.inverse.MultiplyPoint3x4(point);

        return (InRange(localTargetPos.x, -halfSize.x, halfSize.x) &&
                InRange(localTargetPos.y, -halfSize.y, halfSize.y) &&
                InRange(localTargetPos.z, -halfSize.z, halfSize.z));
    }


    //Check to see if point is within the bounds of an a plane. takes matrix, size, loc
    public static bool PointInPlane(Matrix4x4 mat, Vector2 size, Vector3 point)
    {
        Vector3 halfSize = size / 2;

        Vector3 localTargetPos = mat.inverse.MultiplyPoint3x4(point);

        // The Vector2 size maps x to local x and y to local z. Local height is ignored.
        return (InRange(localTargetPos.x, -halfSize.x, halfSize.x) &&
                InRange(localTargetPos.z, -halfSize.y, halfSize.y));
    }

    //see if a number is between two numbers
    public static bool InRange(float point, float min, float max)
    {
        return point > min && point < max;
    }

    //Clamp point in box returns a clamped position within the bounds of a box
    public static Vector3 ClampPointInBox(Transform trans, Vector3 size, Vector3 loc)
    {
        //half it
        Vector3 halfSize = size / 2;

        //Transform the point's position to local space
        Vector3 localTargetPos = trans.InverseTransformPoint(loc);

        //Clamp to between two numbers
        localTargetPos.x = Mathf.Clamp(localTargetPos.x, -halfSize.x, halfSize.x);
        // Size is in local units, so transform scale applies: with scale 2, a size of 1 spans 2
        // world units.
        localTargetPos.y = Mathf.Clamp(localTargetPos.y, -halfSize.y, halfSize.y);
        localTargetPos.z = Mathf.Clamp(localTargetPos.z, -halfSize.z, halfSize.z);

        //Return clamped position in world space.
        return trans.TransformPoint(localTargetPos);
    }

    //Clamp in plane in box returns a clamped position within the bounds of a plane
    public static Vector3 ClampPointInPlane(Transform trans, Vector2 size, Vector3 loc)
    {
        // Local y passes through unchanged, so the point is pulled into the plane's footprint, not
        // onto its surface.
        Vector3 halfSize = size / 2;

        Vector3 localTargetPos = trans.InverseTransformPoint(loc);

        localTargetPos.x = Mathf.Clamp(localTargetPos.x, -halfSize.x, halfSize.x);
        localTargetPos.z = Mathf.Clamp(localTargetPos.z, -halfSize.y, halfSize.y);

        return trans.TransformPoint(localTargetPos);
    }
}
