// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework.BoundingSphere): not the real framework, written for this game's calls.
using System;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct BoundingSphere
    {
        public Vector3 Center;
        public float Radius;

        public BoundingSphere(Vector3 center, float radius)
        {
            Center = center;
            Radius = radius;
        }

        /// <summary>True when the sphere overlaps or touches the box: the box point nearest the centre is within the radius.</summary>
        public bool Intersects(BoundingBox box)
        {
            Vector3 nearest = new Vector3(
                Math.Min(Math.Max(Center.X, box.Min.X), box.Max.X),
                Math.Min(Math.Max(Center.Y, box.Min.Y), box.Max.Y),
                Math.Min(Math.Max(Center.Z, box.Min.Z), box.Max.Z));
            float distanceSquared;
            Vector3.DistanceSquared(ref Center, ref nearest, out distanceSquared);
            return distanceSquared <= Radius * Radius;
        }

        /// <summary>The smallest sphere holding both spheres.</summary>
        public static BoundingSphere CreateMerged(BoundingSphere original, BoundingSphere additional)
        {
            Vector3 offset = additional.Center - original.Center;
            float distance = offset.Length();

            if (distance + additional.Radius <= original.Radius)
                return original;   // additional lies inside original
            if (distance + original.Radius <= additional.Radius)
                return additional; // original lies inside additional

            // the merged sphere spans from the far side of one to the far side of the other, along the line of centres
            float radius = (original.Radius + distance + additional.Radius) * 0.5f;
            BoundingSphere result;
            result.Center = original.Center + offset * ((radius - original.Radius) / distance);
            result.Radius = radius;
            return result;
        }

        public static void CreateMerged(ref BoundingSphere original, ref BoundingSphere additional, out BoundingSphere result)
        {
            // computed before writing: result may be the same variable as original or additional
            result = CreateMerged(original, additional);
        }
    }
}
