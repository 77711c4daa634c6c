/*
 * Basic region with an id, shape, region and collision types, world position and collision box;
 * trigger regions extend it and can override EnterWater and reset.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Oozi.Model;

namespace Oozi.Model
{
    [Serializable]
    public class Region : IRegion, IBox
    {
        public int id { get; set; }
        public RegionShape shape { get; set; }
        public RegionType type { get; set; }
        public CollisionType collisionType { get; set; }

        public Vector3 world { get; set; }
        public CollisionBox collisionBox { get; set; }

        public String script { get; set; }
        public Boolean dead { get; set; }

        public VertexPositionColor[] debugFrame { get; set; }

        public override string  ToString()
        {
            // Prints the type, id, region type, collision type and shape, then the bounding box
            // corners shifted by world. Example: world X 100 and box Min.X 5 print a left edge of
            // 105. collisionBox must be set.
            return string.Format("{0} {8} {5} {6} {7}[({1},{2}),({3},{4})]", GetType(),
                this.world.X + collisionBox.boundingBox.Min.X, this.world.Y + collisionBox.boundingBox.Min.Y,
                world.X + collisionBox.boundingBox.Max.X, this.world.Y + collisionBox.boundingBox.Max.Y, type, collisionType, shape, id);
        }

        public virtual void EnterWater()
        {
        }


        public virtual void reset()
        {

        }
    }
}
