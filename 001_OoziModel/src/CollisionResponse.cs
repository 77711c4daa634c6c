/*
 * Result of a collision test: a found flag, a position, a response vector, the region hit and both
 * boxes.
 */
using Microsoft.Xna.Framework;

namespace Oozi.Model
{
    public struct CollisionResponse
    {
        public bool collisionFound;
        public float x;
        public float y;
        public Vector2 response;
        public IRegion region;
        public BoundingBox boxA, boxB;
    }
}
