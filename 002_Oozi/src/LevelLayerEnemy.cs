using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Oozi.Model;

namespace Oozi
{
    /// <summary>
    /// Turns a layer's placed objects into Enemies and each frame updates and draws the ones near
    /// the view, those that must always run or are close enough to the player, their groups, and
    /// the enemies spawned at run time (loop).
    /// </summary>
    public class LevelLayerEnemy : LevelLayerAbstract, IStatistic
    {
        protected Layer<ModelGameObject> layer;

        /// <summary>
        /// Every enemy placed in the layer, for counting and checkpoints; runtime ones are in loop.
        /// </summary>
        public List<Enemy> enemies = new List<Enemy>();
        public Dictionary<int, Enemy> enemiesMap = new Dictionary<int, Enemy>();
        /// <summary>
        /// Enemies added at run time (bullets, split parts, spawner pools); updated while alive.
        /// </summary>
        public List<Enemy> loop = new List<Enemy>();
        /// <summary>
        /// Enemies handled this frame, rebuilt by findObjectsOnView.
        /// </summary>
        public List<Enemy> objectsToDisplay = new List<Enemy>();

        protected float timeUnit;

        public LevelLayerEnemy(Level level, Layer<ModelGameObject> layer)
            : base(level, layer.name)
        {
            this.layer = layer;
        }

        protected override void LoadContentLayer()
        {
            Configuration.logTime("Layer - " + layer.name);
            foreach (ModelGameObject item in layer.items)
            {
                level.loadDefinition(item);
                Enemy enemy = EnemyFactory.createEnemy(item);
                enemy.LoadContent(level);
                enemies.Add(enemy);
                enemiesMap.Add(enemy.id, enemy);
                level.triggers.Add(enemy.id, enemy);
            }
            // Groups are linked once every enemy exists, so an enemy can name one placed later.
            foreach (Enemy e in enemies)
            {
                e.loadGroup(this);
            }
            Configuration.logTimeMessage("Layer - " + layer.name, "Loaded Content - " + layer.name);
        }

        public void AddEnemy(Enemy enemy)
        {
            if (!loop.Contains(enemy))
            {
                loop.Add(enemy);
            }
        }

        public void findObjectsOnView()
        {
            objectsToDisplay.Clear();
            foreach (Enemy e in enemies)
            {
                // onViewOffset moves the tested box, e.g. up for fish that jump in from below.
                if (!e.dead && (e.UpdateAlways || isOnView(e)
                    || e.distanceBasedActivation != 0 && (level.player.world - e.world).Length() < e.distanceBasedActivation))
                {
                    display(e);
                }
            }
            for (int i = 0; i < objectsToDisplay.Count; i++)
            {
                foreach (Enemy grouped in objectsToDisplay[i].group)
                {
                    if (!grouped.dead)
                    {
                        display(grouped);
                    }
                }
            }
            foreach (Enemy e in loop)
            {
                if (!e.dead)
                {
                    display(e);
                }
            }
        }

        private void display(Enemy e)
        {
            if (!objectsToDisplay.Contains(e))
            {
                objectsToDisplay.Add(e);
            }
        }

        public virtual bool isOnView(Enemy e)
        {
            return camera.isOnSafeView(Utils.moveBoundingBox(e.collisionBox.boundingBox, e.world + e.onViewOffset));
        }

        protected override void UpdateLayer(GameTime gameTime)
        {
            timeUnit = AnimationUtil.timeUnit(gameTime);
            findObjectsOnView();
            foreach (Enemy e in objectsToDisplay)
            {
                // An enemy can die during another one's update.
                if (!e.dead)
                {
                    e.Update(gameTime, timeUnit);
                }
            }
            local = objectsToDisplay.Count;
            global = enemies.Count + loop.Count;
        }

        protected override void DrawLayer(GameTime gameTime)
        {
            foreach (Enemy e in objectsToDisplay)
            {
                if (e.earlyDraw)
                {
                    drawAnimation(e);
                }
            }
            foreach (Enemy e in objectsToDisplay)
            {
                if (!e.earlyDraw)
                {
                    drawAnimation(e);
                }
            }
        }

        public void drawAnimation(Enemy enemy)
        {
            if (enemy.dead || !enemy.DrawEnabled || enemy.texture == null || enemy.vertexs.Length < 3)
            {
                return;
            }
            GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            GraphicsDevice.BlendState = BlendState.AlphaBlend;

            basicEffect.Texture = enemy.texture;
            basicEffect.TextureEnabled = true;
            basicEffect.VertexColorEnabled = true;
            basicEffect.View = camera.getViewMatrix();
            basicEffect.Projection = camera.getProjectionMatrix();
            basicEffect.World = getWorldTranslation(enemy);
            basicEffect.Alpha = enemy.Transparency;

            foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, enemy.vertexs, 0, enemy.vertexs.Length / 3);
            }
            // The effect is shared with the other layers.
            basicEffect.Alpha = 1;
        }

        /// <summary>
        /// Model to world transform. Enemy art faces left, so a turnable enemy facing right is
        /// mirrored (as the player is), and the mirrored mesh is shifted back over its collision box.
        /// </summary>
        public Matrix getWorldTranslation(Enemy enemy)
        {
            Matrix world = Matrix.CreateScale(scale * enemy.Scale) * Matrix.CreateTranslation(enemy.world);
            if (enemy.IsTurnable && enemy.direction == Direction.Right)
            {
                BoundingBox box = enemy.collisionBox.boundingBox;
                return Matrix.CreateReflection(new Plane(1, 0, 0, 0)) * world * Matrix.CreateTranslation(box.Min.X + box.Max.X, 0, 0);
            }
            return world;
        }

        public string getStatistic()
        {
            return string.Format("{0}[{1} from {2}]", layer.name, local, global);
        }

        /// <summary>
        /// Restart: placed enemies start over; runtime ones vanish until their owners spawn them
        /// again.
        /// </summary>
        public void reset()
        {
            foreach (Enemy e in enemies)
            {
                e.reset();
            }
            foreach (Enemy e in loop)
            {
                e.dead = true;
            }
        }
    }
}
