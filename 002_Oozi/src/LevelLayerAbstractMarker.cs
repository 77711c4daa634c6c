/*
 * Provides the base for a level layer that draws one animated, textured mesh in world space, and
 * it starts hidden and disabled. Subclasses set currentAnimation and call SetPosition before
 * enabling the layer, because update and draw both read it. Each update advances playingTime, runs
 * UpdateElement, and then recomputes the frame index from the new time.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Oozi.Model;

namespace Oozi
{
	public class LevelLayerAbstractMarker:LevelLayerAbstract
	{
		protected AnimationDefinition currentAnimation;
		protected Matrix world;
		protected float playingTime;
        public LevelLayerAbstractMarker(Level level, string name): base(level, name)
        {            
            this.level = level;
            Visible = false;
            Enabled = false;
        }
	
		protected override void UpdateLayer(GameTime gameTime)
		{
			playingTime += AnimationUtil.timeUnit(gameTime);
			UpdateElement(gameTime);
			currentAnimation.frameIndex = AnimationUtil.calculateVertexBufferIndex(currentAnimation, gameTime, playingTime);
		}
		public Vector3 SetPosition(Vector3 position)
		{
			// Scale is applied before translation, so the mesh is scaled 10x and then moved to
			// position minus the unscaled half size. A 40x20 animation placed at (100,0,0) has
			// center (20,10,0) and translation (80,-10,0).
			Vector3 center = new Vector3(currentAnimation.width,currentAnimation.height,0)/2;
			world = Matrix.CreateScale(10f)*Matrix.CreateTranslation(position-center);
			return center;
		}
        protected virtual void UpdateElement(GameTime gameTime)
		{
		}
        
        protected override void DrawLayer(GameTime gameTime)
		{
			GraphicsDevice.BlendState = BlendState.AlphaBlend;
			GraphicsDevice.RasterizerState = RasterizerState.CullNone;
			basicEffect.Texture = currentAnimation.texture;
			basicEffect.TextureEnabled = true;
			basicEffect.VertexColorEnabled = true;		
			basicEffect.View = camera.getViewMatrix();
			basicEffect.Projection = camera.getProjectionMatrix();
			basicEffect.World = world;
        	AnimationUtil.sampleAnimation(currentAnimation, currentAnimation.frameIndex);            
            foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes)
				{
					pass.Apply();
					// The triangle count is the current frame's vertex span divided by 3, so a
					// frame running from vertex 30 to 60 draws 10 triangles.
					GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, currentAnimation.vertexs,				
                    currentAnimation.FrameBegins[currentAnimation.frameIndex],
					(currentAnimation.GetFrameEndIndex(currentAnimation.frameIndex) - currentAnimation.FrameBegins[currentAnimation.frameIndex])/3);
				}	
			}
		}
}
