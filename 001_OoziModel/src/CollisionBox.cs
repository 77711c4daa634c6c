/*
 * Carries a region's collision geometry (points, separating axes, center, bounding box) and the
 * slope point index and direction read by the ground checks.
 */
using Microsoft.Xna.Framework;

namespace Oozi.Model
{
    public class CollisionBox
    {
        public Vector3[] points { get; set; }
        public Vector3[] edges { get; set; }
        public Vector2[] axies { get; set; }

        public Vector3 center { get; set; }
        public BoundingBox boundingBox { get; set; }

        public int sloopPointIndex;
        public int sloopDirection;

    }
}
