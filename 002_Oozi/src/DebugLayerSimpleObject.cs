/*
 * Draws debug wireframes over the level's player, stars, enemies and machines when
 * Configuration.DEBUG_SHOW_REGION is set. On content load it caches the first star, enemy and
 * machine layer in the level. Any of these may be missing, which leaves the field null and skips
 * that group. Each frame it sets the shared basicEffect's view and projection from the camera.
 * Then, for each object, it moves the effect's world matrix to the object's position and draws a
 * line-list outline once per effect pass. Outlines come from each object's debugFrame, built on
 * first use; stars instead share one square built once.
 */
using System;using System.Linq;using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Oozi.Model;


namespace Oozi{
	
	public class DebugLayerSimpleObject : LevelLayerAbstract
	{	
		private Color defaultColor = Color.Black;
		
		private List<VertexPositionColor> playerVertex;
		private List<VertexPositionColor> starVertex;
		private List<VertexPositionColor> enemyVertex;
		private List<VertexPositionColor> boxes = new List<VertexPositionColor>();
		
		private LevelLayerStar points; 
		private LevelLayerEnemy enamies; 
		private LevelLayerMachine machines; 
		
		public DebugLayerSimpleObject(Level level) : base(level, "DEBUG-GameObject")
		{	
		}
		
		protected override void LoadContentLayer()
		{
			// This must run before DrawLayer. Until then the three layer fields are null and only
			// the player outline is drawn.
			points = findPoints();
			enamies = findEnemies();
			machines = findMachines();
		}
		
		/// <summary>
		/// Returns the first LevelLayerStar in level.layers, or null if there is none; the loop
		/// returns on its first element. The two finders below work the same way for their own
		/// layer types.
		/// </summary>
		private LevelLayerStar findPoints(){
			foreach(var layer in level.layers.OfType<LevelLayerStar>()){
				return layer;
			}
			return null;
		}
		
		private LevelLayerEnemy findEnemies(){
			foreach(var layer in level.layers.OfType<LevelLayerEnemy>()){
				return layer;
			}
			return null;
		}
		
		private LevelLayerMachine findMachines(){
			foreach(var layer in level.layers.OfType<LevelLayerMachine>()){
				return layer;
			}
			return null;
		}
		
		/// <summary>
		/// Builds the star outline once and then reuses it. It is a 50 by 50 square with one corner
		/// at the origin. Each side is stored as a start and end vertex pair, giving 8 vertices and
		/// therefore 4 lines in a LineList.
		/// </summary>
		private List<VertexPositionColor> getStarVertex(){
			if(starVertex == null){
				float x = 0;
				float y = 0;
				float width = 50;
				float height = 50;
				
				starVertex = new List<VertexPositionColor>();
				starVertex.Add(new VertexPositionColor(new Vector3(x, y, 0), defaultColor));
				starVertex.Add(new VertexPositionColor(new Vector3(width, y, 0), defaultColor));

				starVertex.Add(new VertexPositionColor(new Vector3(width, y, 0), defaultColor));
				starVertex.Add(new VertexPositionColor(new Vector3(width, height, 0), defaultColor));

				starVertex.Add(new VertexPositionColor(new Vector3(width, height, 0), defaultColor));
				starVertex.Add(new VertexPositionColor(new Vector3(x, height, 0), defaultColor));
				
				starVertex.Add(new VertexPositionColor(new Vector3(x, height, 0), defaultColor));
				starVertex.Add(new VertexPositionColor(new Vector3(x, y, 0), defaultColor));
			}	
			
			return starVertex;
		}
		
		protected override void DrawLayer(GameTime gameTime){
              if (Configuration.DEBUG_SHOW_REGION){
                basicEffect.View = camera.getViewMatrix();
                basicEffect.Projection = camera.getProjectionMatrix();
                
                // The outline is positioned only by translating to player.world; no rotation or
                // scale is applied.
                basicEffect.World = Matrix.CreateTranslation(level.player.world);
				basicEffect.TextureEnabled = false;
				basicEffect.VertexColorEnabled = true;		
				
				// The draw below reads debugFrame.Length and calls ToArray, so the frame must
				// exist by then. It is created here on first use.
				if(level.player.debugFrame == null){
					Utils.createDebugFrame(level.player);
				}
				
				foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes){
					pass.Apply();
                    // The primitive count is the vertex count divided by two, because a LineList
                    // uses two vertices per line.
                    GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, level.player.debugFrame.ToArray(), 0, level.player.debugFrame.Length / 2);
				}
				
			
				if(points != null){
					// Stars and machines are taken from the keys of objectsToDisplay, while
					// enemies iterate objectsToDisplay itself.
					foreach(Star star in points.objectsToDisplay.Keys){
		                basicEffect.World = Matrix.CreateTranslation(star.world);
						
						foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes){
							pass.Apply();
							// Only the cached list is reused; it is copied to a new array on every
							// pass.
							GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, getStarVertex().ToArray(), 0, getStarVertex().Count / 2);
						}
					}
				}
				
				if(enamies != null){
					foreach(Enemy enemy in enamies.objectsToDisplay){
						if(enemy.debugFrame == null){
							Utils.createDebugFrame(enemy);
						}
		                // World is reset for every object, so each outline is drawn relative to
		                // that object's own position.
		                basicEffect.World = Matrix.CreateTranslation(enemy.world);
				
						foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes){
							pass.Apply();
                            GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, enemy.debugFrame.ToArray(), 0, enemy.debugFrame.Length / 2);
						}
					}
				}
				
				if(machines != null){
					foreach(Machine machine in machines.objectsToDisplay.Keys){
                        if (machine.debugFrame == null)
                        {
                            Utils.createDebugFrame(machine);
                        }
		                basicEffect.World = Matrix.CreateTranslation(machine.world);
				
						foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes){
							pass.Apply();
                            GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, machine.debugFrame.ToArray(), 0, machine.debugFrame.Length / 2);
						}
					}
				}
			}	
		}
	}
}
