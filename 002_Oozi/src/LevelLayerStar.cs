/*
 * Owns the level's stars: one Star per item of the layer, kept both in a list and in a BoxMap.
 * Each update gathers the stars to handle: either those in the camera view or, in some named
 * levels, every spawned star. It then applies pickups (score, sound, particles) and, for spawned
 * stars, ground landing. A collected star is marked dead with drawOneMoreFrame set, so DrawLayer
 * still renders it once. The layer reports its handled and total counts through IStatistic.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using IndieEngine;
using Oozi.Model;

namespace Oozi{
	/* 
	 * Layer rysujący gwiazdy
	 */
	public class LevelLayerStar : LevelLayerAbstract, Oozi.IStatistic
	{	
		protected Layer<ModelGameObject> layer;
		protected Dictionary<Star, object> objectToRemove = new Dictionary<Star, object>();
        /// <summary>
        /// Used as a set of the stars handled this frame. findObjectsOnView fills it in UpdateLayer
        /// and DrawLayer reads it again, so drawing shows what the last update gathered.
        /// </summary>
        public Dictionary<Star, object> objectsToDisplay = new Dictionary<Star, object>();
        public List<Star> stars = new List<Star>(2000);
		/// <summary>
		/// Spatial index searched with the camera view bounds; a star stays in it after being
		/// collected and leaves only through removeItemFromLayer.
		/// </summary>
		public BoxMap<Star> boxMap;
        private static string[] sound = new string[] { "Star_Collect_01", "Star_Collect_02", "Star_Collect_03" };
        private float _timeUnit;
        private const int fallingStarsChallenge = 1;
        private const int fallingStarsChallenge2 = 4;


        public LevelLayerStar(Level level, Layer<ModelGameObject> layer)
            : base(level, layer.name)
        {
			this.layer = layer;
            boxMap = new BoxMap<Star>(level.getLevelSize()[1], new Vector2(300f, 300f));

		}

        /*
         * Resetuje wszystkie gwiazdki
         */
        public void reset()
        {
            // In these four levels only isSpawned is cleared; elsewhere dead is cleared, so every
            // star is drawn and can be collected again.
            if (Level.Get.levelName.Equals("Ch_Level_02")
                    || Level.Get.levelName.Equals("Ch_Level_05")
                    || Level.Get.levelName.Equals("Ep03_BonusCh_01")
                    || Level.Get.levelName.Equals("Ep03_BonusCh_02"))
                foreach (Star star in stars)
                    star.isSpawned = false;
            else
                foreach (Star star in stars)
                    star.dead = false;
        }

		protected override void LoadContentLayer()
		{
            Configuration.logTime("Layer - " + layer.name);
            foreach (ModelGameObject gameObject in layer.items)
            {
				Star star = new Star(gameObject);
				star.LoadContent(level);
				stars.Add(star);
				// Each star goes into both the list and the box map; which of them is searched
				// depends on the level name in findObjectsOnView.
				boxMap.add(star);
            }
            Configuration.logTimeMessage("Layer - " + layer.name, "Loaded Content - " + layer.name);
		}

        protected override void UpdateLayer(GameTime gameTime)
        {
            _timeUnit = AnimationUtil.timeUnit(gameTime);
            objectsToDisplay.Clear();
            objectToRemove.Clear();

			global=0;
			local=0;
			findObjectsOnView();
            foreach (Star star in objectsToDisplay.Keys)
			{
                // Dead stars that have drawOneMoreFrame set are still updated, so their removal
                // frame can be drawn.
                if (!star.dead || star.drawOneMoreFrame)
				{
                    if (isIntersectsWithPlayer(star))
                    {
                        // Definition 1171 gives 100 points, calls SecretStarCollected and plays
                        // its own sound, and in story levels it also sends a report with its
                        // position when reporting is on. Any other star gives 10 points and one of
                        // three random sounds.
                        if (star.GameObjectDefinitionID == 1171)
                        {
                            level.player.score += 100;
                            level.SecretStarCollected();
                            level.playSound("SecretStar_Collect", star.world);
                            if (TheGame.Get.ReportingEnabled && Level.Get.isStoryLevel())
                            {
                                Reporting.Report(Level.Get.originalLevelName + " secret " + star.world.toVector2().ToString());
                            }
                        }
                        else
                        {
                            level.player.score += 10;
                            level.playSound(sound[Utils.getRandomInt(3)], star.world);
                        }
                        // Stars picked up after the level is completed still score but are not
                        // counted.
                        if (!level.isCompleted())
                        {
                            level.starsCollected++;
                        }
                        star.drawOneMoreFrame = true;
                        RemoveStar(star, true);
                    }

                    // Spawned stars are tested against the ground; any nonzero collision force, or
                    // the level being completed, removes the star as not collected, which selects
                    // the landing particle.
                    if (star.isSpawned)
                    {

                        level.collisionManager.obslugaKolizjiZZiemia(star);
                        if (star.forceCollision != Vector2.Zero || level.isCompleted())
                        {
                            RemoveStar(star, false);
                        }
                    }
                    star.Update(gameTime, _timeUnit);
				}
			}
			// local is the number of stars gathered this frame and global is the layer's item
			// count; getStatistic shows both.
			local = objectsToDisplay.Count;
			global = layer.items.Count;
		}

        /// <summary>
        /// Triggers a particle chosen by definition ID at the star's collision box center, then
        /// marks the star dead and unspawned. The collected flag matters only for IDs 1057 to 1060:
        /// for example, 1058 collected gives fallingStarCollectYellow and landed gives
        /// fallingStarLandYellow, or BigStar_Hide_Yellow in the two levels named below, where other
        /// IDs get no particle.
        /// </summary>
        public void RemoveStar(Star star, bool collected)
        {
            string particle = null;
            if (!level.levelName.Equals("Ep04_BONUS_01")
                && !level.levelName.Equals("Ep01_BONUS_03"))
            {
                switch (star.GameObjectDefinitionID)
                {
                    case 789:
                        particle = "starCollectGreen";
                        break;
                    case 790:
                        particle = "starCollectBlue";
                        break;
                    case 791:
                        particle = "starCollectYellow";
                        break;
                    case 792:
                        particle = "starCollectRed";
                        break;
                    case 1057:
                        particle = collected ? "fallingStarCollectBlue" : "fallingStarLandBlue";
                        break;
                    case 1058:
                        particle = collected ? "fallingStarCollectYellow" : "fallingStarLandYellow";
                        break;
                    case 1059:
                        particle = collected ? "fallingStarCollectGreen" : "fallingStarLandGreen";
                        break;
                    case 1060:
                        particle = collected ? "fallingStarCollectRed" : "fallingStarLandRed";
                        break;
                    case 1171:
                        particle = "starSecretCollect";
                        break;
                }
            }
            else
            {
                switch (star.GameObjectDefinitionID)
                {
                    case 1057:
                        particle = collected ? "fallingStarCollectBlue" : "BigStar_Hide_Blue";
                        break;
                    case 1058:
                        particle = collected ? "fallingStarCollectYellow" : "BigStar_Hide_Yellow";
                        break;
                    case 1059:
                        particle = collected ? "fallingStarCollectGreen" : "BigStar_Hide_Green";
                        break;
                    case 1060:
                        particle = collected ? "fallingStarCollectRed" : "BigStar_Hide_Red";
                        break;
                }
                
            }
            if (particle != null)
                level.ParticleManager.TriggerParticle(particle, star.world + star.collisionBox.center);
            // Arcade levels add a popup particle matching the points: arcade100 for definition
            // 1171 and arcade10 otherwise; landed stars trigger it too.
            if (level.isArcadeLevel())
                if (star.GameObjectDefinitionID == 1171)
                    level.ParticleManager.TriggerParticle("arcade100", star.world + star.collisionBox.center);
                else
                    level.ParticleManager.TriggerParticle("arcade10", star.world + star.collisionBox.center);
            star.isSpawned = false;
            star.dead = true;
        }

        public virtual bool isIntersectsWithPlayer(Star obj)
        {
            // Shifts the star's box by the offset from player to star, which puts it in the
            // player's frame; e.g. a star at x 520 and a player at x 500 shift it by 20 before the
            // intersection test.
            return (level.player.collisionBox.boundingBox.Intersects(Utils.moveBoundingBox(obj.collisionBox.boundingBox, obj.world - level.player.world)));
        }

		public string getStatistic() {
			// For example "Stars[12 from 340]" when 12 stars were gathered out of 340 items.
			return string.Format("{0}[{1} from {2}]", layer.name, local, global);
		}

		protected override void DrawLayer(GameTime gameTime) {

            foreach (Star star in objectsToDisplay.Keys)
            {
                drawAnimation(star);
            }
        }

        public void drawAnimation(Star star)
        {
            // render
            if(star.dead && !star.drawOneMoreFrame)
                return;

            GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            GraphicsDevice.BlendState = BlendState.AlphaBlend;

            basicEffect.Texture = star.texture;
            basicEffect.TextureEnabled = true;
            basicEffect.VertexColorEnabled = true;
            basicEffect.View = camera.getViewMatrix();
            basicEffect.Projection = camera.getProjectionMatrix();
            basicEffect.World =  Matrix.CreateScale(scale) * Matrix.CreateTranslation(star.world);

            foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // The vertices form a triangle list, so 6 vertices draw 2 triangles.
                GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, star.vertexs, 0, star.vertexs.Length / 3);
            }
            star.drawOneMoreFrame = false;
        }

        public void findObjectsOnView(){
            objectsToDisplay.Clear();
            // Most levels search the box map for stars inside the camera view; the eight listed
            // levels instead take every spawned star, wherever it is.
            if(!Level.Get.levelName.Equals("Ch_Level_02") && !Level.Get.levelName.Equals("Ch_Level_05")
                    && !Level.Get.levelName.Equals("Ep01_BONUS_03")
                    && !Level.Get.levelName.Equals("Ep03_BonusCh_01")
                    && !Level.Get.levelName.Equals("Ep03_BonusCh_02")
					&& !Level.Get.levelName.Equals("Ep04_BONUS_01")
					&& !Level.Get.levelName.Equals("Ep04_BONUS_02")
					&& !Level.Get.levelName.Equals("Ep04_BONUS_05")
                    )
                boxMap.findItems(camera.getViewStart(), camera.getViewEnd(), objectsToDisplay);
            else
                foreach (Star star in stars)
                    if (star.isSpawned)
                        objectsToDisplay[star] = null;
            
        }

		/// <summary>
		/// Removes the star only from the box map; it stays in stars, so it can still be reset and
		/// gathered in the levels that scan the list.
		/// </summary>
		public void removeItemFromLayer(Star star){
			boxMap.remove(star);
		}

	}
}
