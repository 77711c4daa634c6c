/*
 * Builds one Neutral per layer item and registers each in a BoxMap over the full map size
 * (level.getLevelSize()[1]). Each update first rebuilds objectsToDisplay: it holds every neutral
 * when drawAll is set, and otherwise only those the BoxMap returns for the camera view. It then
 * advances only those neutrals. DrawLayer draws the same set, so scenery off view is neither
 * animated nor drawn. Update must run before Draw in a frame, since Draw only reads the set that
 * Update filled. The local and global counts feed getStatistic.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Oozi.Model;

namespace Oozi
{
    /// <summary>
    /// Any other object layer: its objects become animated Neutral scenery. Those on view are
    /// updated and drawn, or all of them when drawAll is set, shifted by drawOffset.
    /// </summary>
    public class LevelLayerNeutral : LevelLayerAbstract, IStatistic
    {
        protected Layer<ModelGameObject> layer;
        public List<Neutral> neutrals = new List<Neutral>();
        /// <summary>
        /// Used as a set: only the keys matter, and every value is null. Indexing by key means a
        /// neutral added twice is stored once.
        /// </summary>
        public Dictionary<Neutral, object> objectsToDisplay = new Dictionary<Neutral, object>();
        private BoxMap<Neutral> boxMap;

        public bool drawAll = false;
        public Vector3 drawOffset = Vector3.Zero;

        public LevelLayerNeutral(Level level, Layer<ModelGameObject> layer)
            : base(level, layer.name)
        {
            this.layer = layer;
            boxMap = new BoxMap<Neutral>(level.getLevelSize()[1], new Vector2(300, 300));
        }

        protected override void LoadContentLayer()
        {
            Configuration.logTime("Layer - " + layer.name);
            foreach (ModelGameObject item in layer.items)
            {
                Neutral neutral = new Neutral(item);
                neutral.LoadContent(level);
                // The texture is otherwise set only by the first update.
                neutral.texture = neutral.animation.texture;
                neutrals.Add(neutral);
                boxMap.add(neutral);
            }
            Configuration.logTimeMessage("Layer - " + layer.name, "Loaded Content - " + layer.name);
        }

        protected override void UpdateLayer(GameTime gameTime)
        {
            float timeUnit = AnimationUtil.timeUnit(gameTime);
            objectsToDisplay.Clear();
            if (drawAll)
            {
                foreach (Neutral neutral in neutrals)
                {
                    objectsToDisplay[neutral] = null;
                }
            }
            else
            {
                // The layer is drawn shifted by drawOffset, so the view is shifted back for the lookup.
                boxMap.findItems(camera.getViewStart() - drawOffset, camera.getViewEnd() - drawOffset, objectsToDisplay);
            }
            foreach (Neutral neutral in objectsToDisplay.Keys)
            {
                neutral.Update(gameTime, timeUnit);
            }
            // With 12 neutrals on view out of 80, getStatistic gives "name[12 from 80]".
            local = objectsToDisplay.Count;
            global = neutrals.Count;
        }

        protected override void DrawLayer(GameTime gameTime)
        {
            // The device and effect states that every neutral shares are set once here, before the
            // loop. Only the texture and the world matrix change per neutral.
            GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            GraphicsDevice.BlendState = BlendState.AlphaBlend;
            basicEffect.TextureEnabled = true;
            basicEffect.VertexColorEnabled = true;
            basicEffect.View = camera.getViewMatrix();
            basicEffect.Projection = camera.getProjectionMatrix();
            foreach (Neutral neutral in objectsToDisplay.Keys)
            {
                // At least three vertices are needed to make one triangle. The count is divided by
                // three and rounded down, so 7 vertices draw 2 triangles.
                if (neutral.vertexs.Length < 3)
                {
                    continue;
                }
                basicEffect.Texture = neutral.texture;
                // This applies the same drawOffset that UpdateLayer took back out of the view for
                // the lookup.
                basicEffect.World = Matrix.CreateScale(scale) * Matrix.CreateTranslation(neutral.world + drawOffset);
                foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, neutral.vertexs, 0, neutral.vertexs.Length / 3);
                }
            }
        }

        public string getStatistic()
        {
            return string.Format("{0}[{1} from {2}]", layer.name, local, global);
        }
    }
}
