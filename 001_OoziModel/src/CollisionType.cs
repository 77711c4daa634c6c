/*
 * Collision kinds a region can have; stomp regions always force Solid.
 */
namespace Oozi.Model
{
    public enum CollisionType { TopSolid, Solid, Unknown }
}
