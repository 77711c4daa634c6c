/*
 * Draws wireframe outlines of collision regions, level regions and live enemies, but only while
 * Configuration.DEBUG_SHOW_COLLISION is on. LoadContentLayer builds a line frame for every
 * collision-layer and region-layer item ahead of time. DrawLayer points the shared basicEffect at
 * the camera and switches it to untextured vertex colour. Then, for each item not marked dead, it
 * moves the effect's World matrix to that item's world position and draws the item's frame as a
 * line list in every effect pass. Collision items and enemies that have no frame yet get one built
 * just before they are drawn.
 */
using Oozi.Model;
using Microsoft.Xna.Framework;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace Oozi
{
    public class DebugLayerCollision : LevelLayerAbstract
    {
        public DebugLayerCollision(Level level)
            : base(level, "DEBUG-Collision")
        {

        }

        /// <summary>
        /// Frames are built once here so that DrawLayer can reuse them on every frame. Region-layer
        /// items rely on this, because DrawLayer never builds a frame for them.
        /// </summary>
        protected override void LoadContentLayer()
        {
            foreach (Oozi.Model.IRegion region in level.getLevelDefinition().collisionLayer.items)
            {
                Oozi.Model.Utils.createDebugFrame(region);
            }

            foreach (Oozi.Model.IRegion region in level.getLevelDefinition().regionLayer.items)
            {
                Oozi.Model.Utils.createDebugFrame(region);
            }
        }

        protected override void DrawLayer(GameTime gameTime)
        {
            // While the switch is off, nothing is drawn and no effect state is changed.
            if (Configuration.DEBUG_SHOW_COLLISION)
            {
                basicEffect.View = camera.getViewMatrix();
                basicEffect.Projection = camera.getProjectionMatrix();
                // Texturing is turned off and vertex colour turned on, so the frame's per-vertex
                // colours show as plain coloured lines.
                basicEffect.TextureEnabled = false;
                basicEffect.VertexColorEnabled = true;
                foreach (Oozi.Model.IRegion region in level.getLevelDefinition().collisionLayer.items)
                {
                    if (!region.dead)
                    {
                        if (region.debugFrame == null)
                        {
                            Oozi.Model.Utils.createDebugFrame(region);
                        }

                        // Frame vertices are in local space, so this translation places the
                        // outline at the region's world position.
                        basicEffect.World = Matrix.CreateTranslation(region.world);

                        foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes)
                        {
                            pass.Apply();

                            // A LineList uses two vertices per segment, so the primitive count is
                            // half the vertex count; a 24-vertex box frame draws 12 lines.
                            GraphicsDevice.DrawUserPrimitives<VertexPositionColor>(
                                PrimitiveType.LineList, region.debugFrame, 0,
                                region.debugFrame.Length / 2);

                        }
                    }
                }

                // Region-layer items are iterated as Region, and their frame is taken as already
                // built by LoadContentLayer.
                foreach (Oozi.Model.Region region in level.getLevelDefinition().regionLayer.items)
                {
                    if (!region.dead)
                    {
                        basicEffect.World = Matrix.CreateTranslation(region.world);

                        foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes)
                        {
                            pass.Apply();

                            GraphicsDevice.DrawUserPrimitives<VertexPositionColor>(
                                PrimitiveType.LineList, region.debugFrame, 0,
                                region.debugFrame.Length / 2);

                        }
                    }
                }


                // Enemies come from the level's enemy layer rather than the level definition, so
                // they are drawn at their current position on every frame.
                foreach (Enemy enemy in level.enemyLayer.loop)
                {
                    if (!enemy.dead)
                    {
                        var Translation = Matrix.CreateTranslation(enemy.world);
                        basicEffect.World = Translation;


                        if (enemy.debugFrame == null)
                        {
                            if (enemy.debugFrame == null)
                            {
                                // An enemy with no frame yet gets one built here before any draw
                                // call reads it.
                                Oozi.Model.Utils.createDebugFrame(enemy);
                            }
                            basicEffect.World = Matrix.CreateTranslation(enemy.world);

                            foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes)
                            {
                                pass.Apply();

                                GraphicsDevice.DrawUserPrimitives<VertexPositionColor>(
                                    PrimitiveType.LineList, enemy.debugFrame.ToArray(), 0,
                                    enemy.debugFrame.Length / 2);

                            }
                        }

                        foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes)
                        {
                            pass.Apply();

                            GraphicsDevice.DrawUserPrimitives<VertexPositionColor>(
                                PrimitiveType.LineList, enemy.debugFrame.ToArray(), 0,
                                enemy.debugFrame.Length / 2);

                        }
                    }

                }



            }
        }



    }

}
