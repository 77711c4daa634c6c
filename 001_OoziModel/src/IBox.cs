/*
 * World position and collision box shared by regions; spawners place enemies by setting world.
 */
using Microsoft.Xna.Framework;

namespace Oozi.Model
{
    public interface IBox
    {
        Vector3 world { get; set; }
        CollisionBox collisionBox { get; set; }
    }
}
