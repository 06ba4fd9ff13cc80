namespace TelveVan.BoundsBox
{
    using UnityEngine;

    /// <summary>
    /// Oriented box in this object's space. Center is local, and Extents are full sizes, so Extents
    /// (2,4,6) spans ±1, ±2 and ±3 before scaling.
    /// </summary>
    public class BoundsBox : MonoBehaviour
    {
        public Vector3 Center;

        // This one works differently to Unity's default - its the full width / height / depth, rather than half.
        public Vector3 Extents;

        /// <summary>
        /// The size uses localScale only, so a scaled parent does not enlarge the box, although
        /// Center still goes through the full TransformPoint.
        /// </summary>
        public Vector3 ClosestPoint(Vector3 point)
        {
            // First, make a Matrix4x4 which wraps the cube - even if the source object has been translated/scaled/rotated, the closest point calculated will wrap that object.
            Matrix4x4 wrapperMatrix = Matrix4x4.TRS(transform.TransformPoint(Center), transform.rotation, transform.localScale);

            // We need the halfed extents (Unity's definitions) for this to work.
            Vector3 halfedExtents = Extents / 2;

            // Multiply the point we've been given by the inverse matrix of the wrapper - this means the point is now relative to the axis-aligned cube we want to calculate.
            Vector3 localisedPoint = wrapperMatrix.inverse.MultiplyPoint3x4(point);

            // Now we do a typical closest-bounds-point-to-localised-point, because now they are both CONTAINED ON THE SAME INFINITE CARTESIAN PLANE.
            localisedPoint.x = Mathf.Clamp(localisedPoint.x, -halfedExtents.x, halfedExtents.x);
            localisedPoint.y = Mathf.Clamp(localisedPoint.y, -halfedExtents.y, halfedExtents.y);
            localisedPoint.z = Mathf.Clamp(localisedPoint.z, -halfedExtents.z, halfedExtents.z);

            // We've now got the closest point, but it's relative to our wrapper (the axis aligned cube).
            // Therefore, we need to convert it back into world-space.
            // Convert it back into world space using the matrix we created, the reverse of the first.
            return wrapperMatrix.MultiplyPoint3x4(localisedPoint);
        }

        /// <summary>
        /// Same local mapping as ClosestPoint. A point lying exactly on a face counts as outside,
        /// because InRange is strict.
        /// </summary>
        public bool PointInBox(Vector3 point)
        {
            Matrix4x4 wrapperMatrix = Matrix4x4.TRS(transform.TransformPoint(Center), transform.rotation, transform.localScale);
            Vector3 halfedExtents = Extents / 2;
            Vector3 localisedPoint = wrapperMatrix.inverse.MultiplyPoint3x4(point);

            return this.InRange(localisedPoint.x, -halfedExtents.x, halfedExtents.x) &&
                   this.InRange(localisedPoint.y, -halfedExtents.y, halfedExtents.y) &&
                   this.InRange(localisedPoint.z, -halfedExtents.z, halfedExtents.z);
        }

        /// <summary>
        /// Exclusive at both ends, so InRange(1, -1, 1) is false.
        /// </summary>
        protected bool InRange(float point, float min, float max)
        {
           return point > min && point < max;
        }
    }
}
