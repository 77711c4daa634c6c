/*
 * Shared contract for level regions: id, shape, kind, collision type, script text that LoadContent
 * parses, a dead flag and debug outline vertices, plus the IBox position.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Oozi.Model
{
    public interface IRegion : IBox
    {
        int id { get; set; }
        RegionShape shape { get; set; }
        RegionType type { get; set; }
        CollisionType collisionType { get; set; }
        string script { get; set; }
        bool dead { get; set; }

        VertexPositionColor[] debugFrame { get; set; }

        void EnterWater();
    }
}
