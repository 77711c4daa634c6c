/*
 * Describes a reusable object type: its id, name, animation path, and the collision box that
 * referencing objects read through it.
 */
using System;
using Microsoft.Xna.Framework;

namespace Oozi.Model
{
    [Serializable]
    public class ObjectDefinition
    {
        public int id;
        public String name;
        public String animationPath;

        public CollisionBox collisionBox;

        public override string ToString()
        {
            return string.Format("Def [id={0},name={1},path={2}", id, name, animationPath);
        }
        
    }
}
