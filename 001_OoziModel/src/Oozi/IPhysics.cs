/*
 * Contract for moving bodies: velocity, collision force, translation, jump, double-jump and
 * gravity values, an enabled flag, and a callback for a collision with a region together with its
 * response vector.
 */
using Microsoft.Xna.Framework;
using Oozi.Model;

namespace Oozi
{
    public interface IPhysics : IRegion, IBox
    {
        Vector2 velocity { get; set; }
        Vector2 forceCollision { get; set; }
        Vector2 translation { get; set; }
        float forceJump { get; set; }
        float forceDoubleJump { get; set; }
        float forceGravity { get; set; }
        float FORCE_GRAVITY { get; set; }
        bool enabled { get; }

        void collisionWithRegion(IRegion region, Vector2 response);
    }
}
