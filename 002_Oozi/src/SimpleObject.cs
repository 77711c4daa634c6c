/*
 * Base for simple level objects. It wraps a ModelGameObject, reads id, collision data, script and
 * type from it, and keeps its own position and direction so reset can restore them. LoadContent
 * runs once: it binds the level, loads the object's definition and default animation and builds
 * the first frame's vertices. Each Update advances animation time, runs the subclass hook, swaps
 * in a queued animation, then has the level rebuild vertices into verticesList and copies them
 * into vertexs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Oozi.Model;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using IndieEngine;

namespace Oozi
{
    public class SimpleObject : IBox, IAnimation, IUpdate
    {
        public Microsoft.Xna.Framework.Vector3 startPosition { get; set; }
        public Microsoft.Xna.Framework.Vector3 world { get; set; }
        public Microsoft.Xna.Framework.Graphics.Texture2D texture { get; set; }
        public Microsoft.Xna.Framework.Graphics.VertexPositionColorTexture[] vertexs { get; set; }
        public Microsoft.Xna.Framework.Graphics.VertexPositionColor[] debugFrame { get; set; }
        public Direction direction { get; set; }
        public bool dead { get; set; }
        /// <summary>
        /// Writes to id, script and type are discarded; reads always come from gameObject.
        /// </summary>
        public int id { get { return gameObject.id; } set { } }
        public CollisionBox collisionBox { get { return gameObject.collisionBox; } set { gameObject.collisionBox = value; } }
        public virtual CollisionType collisionType { get { return gameObject.collisionType; } set { gameObject.collisionType = value; } }
        public string script { get { return gameObject.script; } set { } }
        public virtual RegionType type { get { return gameObject.type; } set { } }
        public RegionShape shape { get; set; }

        public ModelGameObject gameObject;
        public Level level;
        public float animationTime;
        public float timeUnit;

        public float FORCE_GRAVITY { get; set; }

        public bool visible = true;

        AnimationDefinition _animation;
        AnimationDefinition _nextAnimation;

        protected List<VertexPositionColorTexture> verticesList = new List<VertexPositionColorTexture>(100);

        /// <summary>
        /// Makes LoadContent run only once.
        /// </summary>
        bool init = false;

        public SimpleObject(ModelGameObject gameObject)
        {
            this.gameObject = gameObject;

            startPosition = gameObject.world;
            direction = gameObject.direction;
            world = startPosition;

            // Starts with one default vertex; updateAnimation grows the array as needed.
            vertexs = new VertexPositionColorTexture[1];
        }

        public virtual void reset()
        {
            world = startPosition;
            direction = gameObject.direction;
            dead = false;
        }

        public AnimationDefinition animation
        {
            get { return _animation; }
            set
            {
                // Any change resets animationTime, even a null value, which resets time but keeps
                // the current animation.
                if (_animation != value)
                {
                    animationTime = 0;
                }
                if (value != null)
                {
                    _animation = value;
                }
            }
        }

        public AnimationDefinition nextAnimation
        {
            get { return _nextAnimation; }
            set
            {
                // A change also restarts animationTime, even while the current animation is still
                // playing.
                if (_nextAnimation != value)
                {
                    animationTime = 0;
                }
                _nextAnimation = value;
            }
        }

        public AnimationDefinition loadAnimation(String state)
        {
            // The clip name is the definition's animation path plus "_" plus the state, as in
            // "<animationPath>_Idle".
            return level.loadAnimation(gameObject.definition.animationPath + "_" + state);
        }
        public AnimationDefinition loadAnimation(String path, String state)
        {
            return level.loadAnimation(path + "_" + state);
        }

        public void LoadContent(ILevel level)
        {
            if (init)
            {
                return;
            }
            // The rest of the code assumes the ILevel passed in is a Level.
            this.level = level as Level;
            this.level.loadDefinition(gameObject);
            LoadContentForGameObject();
            // LoadContentForGameObject must have set animation before this line, because frame 0
            // is read from it.
            vertexs = animation.GetVerticesForFrame(0);
            init = true;
        }

        public virtual void LoadContentForGameObject()
        {
            animation = loadAnimation("Idle");
        }

        public virtual void Update(GameTime gameTime, float timeUnit)
        {
            this.timeUnit = timeUnit;
            // Time is added before checkNextAnimation, so an animation that ends on this tick is
            // swapped on this same tick.
            animationTime += timeUnit;
            UpdateForGameObject();
            checkNextAnimation();
            updateAnimation();
        }

        public virtual void UpdateForGameObject()
        {
        }

        public void updateAnimation()
        {
            if (!dead && visible)
            {
                level.updateAnimation(this, animationTime, verticesList);
                // The buffer only grows. Entries past the new vertex count are cleared: if the
                // last frame had 8 vertices and this one has 6, entries 6 and 7 are reset.
                if (vertexs.Length < verticesList.Count)
                {
                    vertexs = new VertexPositionColorTexture[verticesList.Count];
                }
                verticesList.CopyTo(vertexs);
                for (int c = verticesList.Count; c < vertexs.Length; c++) { vertexs[c] = new VertexPositionColorTexture(); }
            }
        }

        public void checkNextAnimation()
        {
            // Assigning a different animation also resets animationTime through the setter.
            if (nextAnimation != null && animationTime >= animation.totalAnimationTime)
            {
                animation = nextAnimation;
                nextAnimation = null;
            }
        }

        public Vector3 WorldCenter
        {
            get { return world + collisionBox.center; }
        }

        public bool isAnimationFinished()
        {
            return animationTime >= animation.totalAnimationTime;
        }

        public String name
        {
            get { return gameObject.definition.name; }
        }

        public override string ToString()
        {
            // Output order: runtime type, shape, region type, then the box's min and max corners
            // in world coordinates.
            return String.Format("{6} {4} {5}[({0},{1}),({2},{3})]",
                world.X + collisionBox.boundingBox.Min.X,
                world.Y + collisionBox.boundingBox.Min.Y,
                world.X + collisionBox.boundingBox.Max.X,
                world.Y + collisionBox.boundingBox.Max.Y, type, shape, GetType());
        }

        public bool isCollisionWithObject(SimpleObject otherObject)
        {
            Vector3 diff = otherObject.world - this.world;
            BoundingBox src = gameObject.collisionBox.boundingBox;
            // Shifts the other box by the difference in positions and tests it against this
            // object's unshifted box, so both boxes are compared in this object's local
            // coordinates.
            return Utils.moveBoundingBox(otherObject.collisionBox.boundingBox, diff).Intersects(src);
        }

        public virtual void StoreCheckpointState()
        {
        }
    }
}
