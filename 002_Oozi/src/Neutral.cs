/*
 * Gives a plain level object an idle animation whose vertices are rebuilt on every update.
 * LoadContent has to run first: it loads the object's definition and its Idle animation, falls
 * back to a debug default if that content fails to load, and picks a starting time from the
 * animation length. Update advances that time, has the level fill a reused list, and copies the
 * list into the vertex array. Position and collision box read and write straight through to the
 * game object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Oozi.Model;

namespace Oozi
{
    public class Neutral : IAnimation, IBox, IUpdate
    {
        private const string defaultState = "Idle";

        public Texture2D texture { get; set; }
        public VertexPositionColorTexture[] vertexs { get; set; }
        private ModelGameObject gameObject;
        public AnimationDefinition animation { get; set; }
        private float animationTime;
        private Level level;

        public Neutral(ModelGameObject gameObject)
        {
            this.gameObject = gameObject;
            vertexs = new VertexPositionColorTexture[1];
        }

        /// <summary>
        /// This list is reused on every update instead of being allocated again.
        /// </summary>
        List<VertexPositionColorTexture> verticesList = new List<VertexPositionColorTexture>(500);
        
        public void LoadContent(ILevel level)
        {
            this.level = level as Level;
            this.level.loadDefinition(gameObject);
            try
            {
                animation = this.level.loadAnimation(gameObject, defaultState);
            }
            catch (ContentLoadException)
            {
                animation = this.level.loadAnimation("skel/Debug/DefaultObject_01/DefaultObject_01_Idle");
            }
            animationTime = Utils.getRandomStartFrame(animation.totalAnimationTime);
            vertexs = animation.GetVerticesForFrame(0);
        }
        public void Update(GameTime gameTime, float timeUnit)
        {
            animationTime += timeUnit;

            level.updateAnimation(this, animationTime, verticesList);
            // The array grows when a frame needs more vertices but never shrinks.
            if (vertexs.Length < verticesList.Count)
            {
                vertexs = new VertexPositionColorTexture[verticesList.Count];
            }
            verticesList.CopyTo(vertexs);
            // Slots beyond the current frame's count are reset to default vertices, so vertices
            // left from an earlier, larger frame are not kept.
            for (int i = verticesList.Count; i < vertexs.Length; i++)
            {
                vertexs[i] = new VertexPositionColorTexture();
            }
        }
        public Vector3 world
        {
            get
            {
                return gameObject.world;
            }
            set
            {
                gameObject.world = value;
            }
        }
        public CollisionBox collisionBox
        {
            get
            {
                return gameObject.collisionBox;
            }
            set
            {
                gameObject.collisionBox = value;
            }
        }
    }
}
