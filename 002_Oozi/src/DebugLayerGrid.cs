/*
 * Builds two debug grids once at content load and draws them each frame while
 * Configuration.DEBUG_SHOW_GRID is set. The red grid spans the level's map area and is drawn
 * through the camera. The green grid is sized from the viewport and drawn with identity matrices.
 * Both are kept as vertex pairs for line lists.
 */
using System.Collections.Generic;
using System.Linq;
using Oozi.Model;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;



namespace Oozi
{
	public class DebugLayerGrid : LevelLayerAbstract
	{		
		private const int gridSize = 100;
		
		/// <summary>
		/// Vertex pairs, two per line, filled in LoadContentLayer: fixedLines holds world-space
		/// lines for the map area, fixed2Lines holds lines sized from the viewport.
		/// </summary>
		private List<VertexPositionColor> fixedLines = new List<VertexPositionColor>();
		private List<VertexPositionColor> fixed2Lines = new List<VertexPositionColor>();

		public DebugLayerGrid (Level level) : base(level, "DEBUG-Grid"){}

		protected override void LoadContentLayer ()
		{
			Color gridColor = Color.Red;

			int i;
			// Vertical lines every gridSize units from mapArea[0].X; the +1 keeps an edge that
			// lands exactly on a step, so X from 0 to 300 gives lines at 0, 100, 200 and 300.
			for (i = (int)d.getLevelDefinition().mapArea[0].X; i < d.getLevelDefinition().mapArea[1].X +1; i += gridSize) {
				fixedLines.Add(new VertexPositionColor(new Vector3 (i, d.getLevelDefinition().mapArea[0].Y, 0), gridColor));
				fixedLines.Add(new VertexPositionColor(new Vector3 (i, d.getLevelDefinition().mapArea[1].Y, 0), gridColor));
			}

			int j;
			for (j = (int)d.getLevelDefinition().mapArea[0].Y; j < d.getLevelDefinition().mapArea[1].Y +1; j += gridSize) {
				fixedLines.Add(new VertexPositionColor(new Vector3 (d.getLevelDefinition().mapArea[0].X, j, 0), gridColor));
				fixedLines.Add(new VertexPositionColor(new Vector3 (d.getLevelDefinition().mapArea[1].X, j, 0), gridColor));
			}

			gridColor = Color.Green;

			// Spans from minus to plus the viewport width (and height below) in steps of gridSize;
			// the upper bound is exclusive.
			for (i = -d.GraphicsDevice.Viewport.Width; i < d.GraphicsDevice.Viewport.Width; i += gridSize) 
			{
				fixed2Lines.Add(new VertexPositionColor(new Vector3 (i, -d.GraphicsDevice.Viewport.Height, 0), gridColor));
				fixed2Lines.Add(new VertexPositionColor(new Vector3 (i, d.GraphicsDevice.Viewport.Height, 0), gridColor));
			}

			for (j = -d.GraphicsDevice.Viewport.Height; j < d.GraphicsDevice.Viewport.Height; j += gridSize) {
				fixed2Lines.Add(new VertexPositionColor(new Vector3 (-d.GraphicsDevice.Viewport.Width, j, 0), gridColor));
				fixed2Lines.Add(new VertexPositionColor(new Vector3 (d.GraphicsDevice.Viewport.Width, j, 0), gridColor));
			}
		}

		protected override void DrawLayer (GameTime gameTime){
			if (Configuration.DEBUG_SHOW_GRID) {
				// The camera's view and projection place the red grid in world coordinates, so it
				// scrolls with the level.
				basicEffect.World = Matrix.Identity;
				basicEffect.View = camera.getViewMatrix ();
				basicEffect.Projection = camera.getProjectionMatrix ();
				basicEffect.TextureEnabled = false;
				basicEffect.VertexColorEnabled = true;
				
				foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes)
				{
					pass.Apply();
					// LineList consumes vertices in pairs, so Count / 2 is the number of lines;
					// the list is copied to a new array on each draw.
					GraphicsDevice.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.LineList, fixedLines.ToArray(), 0, fixedLines.Count / 2);
				}

				basicEffect.World = Matrix.Identity;
				// Identity view and projection pass the green vertices straight through as
				// clip-space positions, so the camera does not move them.
				basicEffect.View = Matrix.Identity;
				basicEffect.Projection = Matrix.Identity;
				basicEffect.TextureEnabled = false;
				basicEffect.VertexColorEnabled = true;
				
				foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes)
				{
					pass.Apply();
					GraphicsDevice.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.LineList, fixed2Lines.ToArray(), 0, fixed2Lines.Count / 2);
				}
			}
		}
	}
}
