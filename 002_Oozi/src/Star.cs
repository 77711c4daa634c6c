/*
 * A collectible star that keeps its position and box in its ModelGameObject and plays its Idle
 * animation from a random start time, copying each frame's vertices into a reusable array. Once
 * isSpawned is set, it moves by velocity and emits a trail effect every 0.04 s. The effect name is
 * chosen by definition ID from a falling set, or from a BigStar set in the two named bonus levels.
 * The physics properties are plain storage, and collisionWithRegion and reset do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Oozi.Model;
using IndieEngine;


namespace Oozi
{
    public class Star : Region, IAnimation, IUpdate, IPhysics
    {
        private const string defaultState = "Idle";

        #region IAnimation Members
        private ModelGameObject gameObject;

        public Texture2D texture { get; set; }
        public VertexPositionColorTexture[] vertexs { get; set; }
        public AnimationDefinition animation { get; set; }
        public float animationTime = 0;
        private Level level;

        #endregion
        public int GameObjectDefinitionID { get { return gameObject.definitionId; } }

        public Star(ModelGameObject gameObject)
        {
            this.gameObject = gameObject;
            // Gives the array a value before LoadContent replaces it with the vertices of frame 0.
            vertexs = new VertexPositionColorTexture[1];
        }

        public void LoadContent(ILevel level)
        {            
            this.level = level as Level;
            this.level.loadDefinition(gameObject);
            animation = this.level.loadAnimation(gameObject, defaultState);
            // A random start time keeps stars loaded together from animating in step.
            animationTime = Utils.getRandomStartFrame(animation.totalAnimationTime);
            vertexs = animation.GetVerticesForFrame(0);
        }

        public void Update(GameTime gameTime, float timeUnit)
        {
            animationTime += timeUnit;
            // updateAnimation fills verticesList; the array grows when too small and is never
            // shrunk.
            level.updateAnimation(this, animationTime, verticesList);
            if (vertexs.Length < verticesList.Count)
            {
                vertexs = new VertexPositionColorTexture[verticesList.Count];
            }
            verticesList.CopyTo(vertexs);
            // Clears the slots past the current count; e.g. after a 12-vertex frame and then an
            // 8-vertex frame, slots 8–11 are reset to default so old vertices do not remain.
            for (int i = verticesList.Count; i < vertexs.Length; i++)
            {
                vertexs[i] = new VertexPositionColorTexture();
            }
            if (isSpawned)
            {
                world += timeUnit * velocity.toVector3();
                String effekt = null;

                // The two levels named here use the BigStar effects; every other level uses the
                // falling-star effects.
                if (!level.levelName.Equals("Ep04_BONUS_01") && !level.levelName.Equals("Ep01_BONUS_03"))
                {
                    switch (GameObjectDefinitionID)
                    {
                    case 1057:
                        effekt = ("fallingStarFallBlue");
                        break;
                    case 1058:
                        effekt = ("fallingStarFallYellow");
                        break;
                    case 1059:
                        effekt = ("fallingStarFallGreen");
                        break;
                    case 1060:
                        effekt = ("fallingStarFallRed");
                        break;
                    }
                } 
                else 
                {
                    switch (GameObjectDefinitionID)
                    {
                    case 1057:
                        effekt = ("BigStar_Idle_Blue");
                        break;
                    case 1058:
                        effekt = ("BigStar_Idle_Yellow");
                        break;
                    case 1059:
                        effekt = ("BigStar_Idle_Green");
                        break;
                    case 1060:
                        effekt = ("BigStar_Idle_Red");
                        break;
                    }
                }
                // particleTime starts at 0, so the first spawned update emits right away and later
                // ones follow every 0.04 s.
                particleTime -= timeUnit;
                if (particleTime < 0)
                {
                    particleTime = 0.04f;
                    TheGame.Get.ParticleManager.TriggerParticle(effekt, world + collisionBox.center + new Vector3(0, 0, 0));
                }
            }
        }

        #region IGameObject Members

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

        public void reset()
        {
        }
        #endregion

        #region IPhysics

        public Vector2 velocity { get; set; }

        public Vector2 forceCollision { get; set; }

        public Vector2 translation { get; set; }

        #endregion


        public float forceJump { get; set; }
        public float forceDoubleJump { get; set; }
        public float forceGravity { get; set; }

        public bool enabled { get; set; }        

        public void collisionWithRegion(IRegion region, Vector2 response)
        {
        }


        public float FORCE_GRAVITY
        {
            get;
            set;
        }

        /// <summary>
        /// Gates both the movement and the trail in Update.
        /// </summary>
        public bool isSpawned = false;
        List<VertexPositionColorTexture> verticesList = new List<VertexPositionColorTexture>(50);
        public bool drawOneMoreFrame = false;
        public bool wasDeadAtLastCheckpoint = false;
        private float particleTime;
    }
}
