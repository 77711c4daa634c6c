/*
 * Game object placed as a region, whose collision geometry comes from its ObjectDefinition.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Oozi.Model
{
    [Serializable]
    public class ModelGameObject : IRegion, IBox
    {
        public int definitionId;
        public ObjectDefinition definition;

        public int id { get; set; }
        public RegionType type { get; set; }
        public RegionShape shape { get; set; }
        public CollisionType collisionType { get; set; }
        public Vector3 world { get; set; }
        public String script { get; set; }
        public Boolean dead { get; set; }
        public Vector3[] size { get; set; }
        public VertexPositionColor[] debugFrame { get; set; }

        /// <summary>
        /// Reads and writes definition.collisionBox, so all objects sharing one definition instance
        /// share one box, and setting it changes them all. definition must be non-null, and the box
        /// is excluded from content serialization.
        /// </summary>
        [ContentSerializerIgnore]
        public CollisionBox collisionBox
        {
            get
            {
                return definition.collisionBox;
            }
            set
            {
                definition.collisionBox = value;
            }
        }


        public virtual void EnterWater()
        {

        }

        public Direction direction = Direction.None;
    }
}
