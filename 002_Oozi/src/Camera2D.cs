/*
 * Keeps a camera centred on the player and builds the view and projection matrices the level draws
 * with. The constructor reads the viewport and the level's map area and builds an initial view.
 * Update must then run each frame after the player has moved: it recomputes the visible size at
 * the player's plane, centres on the player, pushes the centre back so the view stays inside the
 * map, and rebuilds the matrices and frustums. The getters and the visibility tests reflect only
 * the state left by the last createView call.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;
using Oozi.Model;

namespace Oozi
{
	public class Camera2D
	{
		/// <summary>
		/// Centre of the view in world units on the player plane (Z = 0); the getters and
		/// createView read it.
		/// </summary>
		private Vector2 _position = Vector2.Zero;
		/// <summary>
		/// Previous and current follow targets. Old takes the previous frame's adjusted value, so a
		/// held Y carries over from frame to frame until the player moves past the threshold.
		/// </summary>
		private Vector2 newPositionForCamera;
		private Vector2 oldPositionForCamera;
		private float _moveSpeed = 3f;
		private float _fallSpeed = 7f;
		
		private Matrix viewMatrix;
		
		
		/// <summary>
		/// Update divides the near-plane size by this distance to scale it out to the player plane.
		/// </summary>
		private float distanceToNearPlane = 20.0f;
		private float distanceToFarPlane = 3000.0f;
		/// <summary>
		/// Up is negative Y, so world Y grows downward on screen.
		/// </summary>
		private Vector3 cameraUpVector = new Vector3(0, -1, 0);
		/// <summary>
		/// Distance from the camera to the Z = 0 plane where the player is; Update clamps it to
		/// 650..2000.
		/// </summary>
		private int distanceToPlayerPlane = 800;
		private float viewAngle = (float)Math.PI/4;
		
		
		/// <summary>
		/// Guards createProjection, so the projection, and the aspect ratio or view size it uses,
		/// is fixed at the first createView call.
		/// </summary>
		private bool projectionMatrixCreated = false;
		
		
		
		
		private Matrix projectionMatrix;
		
		private BoundingFrustum view;
		
		/// <summary>
		/// Frustums built from eyes 500 units further back and 300 units closer than the main
		/// camera, so they cover a wider and a narrower area than view.
		/// </summary>
		private BoundingFrustum safeView;
		private BoundingFrustum playerSafeView;
		
		private Vector2 mapStart;
		private Vector2 mapEnd;
		
		private Vector3 cameraPosition;
		private Vector3 cameraTarget;
		
		private Vector3 nearViewSize;
		private Vector3 playerViewSize;
		
		private Vector3 leftTopCornerOfView;
		private Vector3 rightBottomCornerOfView;
		
		private float aspectRatio;
		
		private int interval = 100;
		
		
		
		
		
		/// <summary>
		/// When false, an orthographic projection sized to playerViewSize and a translation view
		/// matrix are used instead.
		/// </summary>
		private bool viewPerspectiveMode = true;
		
		private Level level;
		
		public Camera2D (Level level)
		{
			
			this.level = level; 
			aspectRatio = level.Game.GraphicsDevice.Viewport.AspectRatio;
			// Starts as the viewport size in pixels; in perspective mode Update replaces it with
			// the size at the player plane.
			playerViewSize = new Vector3(level.Game.GraphicsDevice.Viewport.Width, level.Game.GraphicsDevice.Viewport.Height, 0);

			
			
			// mapArea holds the start and end corners; without it, a 0..20000 square bounds the
			// camera.
			if(level.getLevelDefinition().mapArea != null)
			{
				mapStart = level.getLevelDefinition().mapArea[0];
				mapEnd = level.getLevelDefinition().mapArea[1];
			}
			else
			{
				mapStart = new Vector2(00, 0);
				mapEnd = new Vector2(20000, 20000);
			}
			
			// Built here so the frustum exists before the first Update reads its corners.
			createView();

			
		}
		
		public void Update(GameTime gameTime)
		{
			float timeUnit = (float)gameTime.ElapsedGameTime.TotalSeconds;
			
			
			
			if(viewPerspectiveMode)
			{
				// Corners 0 and 2 are opposite near-plane corners, so their difference spans its
				// width and height. Similar triangles scale it from 20 units out to the player
				// plane: with a 45 degree field of view the near plane is about 16.6 high, and
				// 16.6 / 20 * 800 gives roughly 663 units.
				nearViewSize = view.GetCorners()[2]- view.GetCorners()[0];
				playerViewSize =  new Vector3(nearViewSize.X / distanceToNearPlane, nearViewSize.Y / distanceToNearPlane, 0) * distanceToPlayerPlane;
			}
			
			Vector2 point = Vector2.Zero;
			
			
			

#region Camera Follow for Jump

			oldPositionForCamera = newPositionForCamera;
			newPositionForCamera = Utils.convertToVector2(level.player.world);
			
			//Aceptable distance
			if(distanceToPlayerPlane > 2000)
			{
				distanceToPlayerPlane = 2000;
			}
			//Aceptable minimum distance
			if(distanceToPlayerPlane < 650)
			{
				distanceToPlayerPlane = 650;
			}

			// One sixth of the visible height is both the look offset and the dead band for jumps.
			// With a 663-unit view it is about 110, so a jump that moves the player less than
			// about 221 units keeps the camera height.
			float displacementMovement = playerViewSize.Y / 6;

			if (level.player.isJumping() || level.player.isTurnAir())
			{

				//If the applyed displacement is '<' of 2x the display movement,
				//the camera keeps the old position
				if(Math.Abs(newPositionForCamera.Y - oldPositionForCamera.Y) < displacementMovement * 2)
				{
					newPositionForCamera = new Vector2(newPositionForCamera.X,  oldPositionForCamera.Y);
				}
			} 
			else if (level.player.isFalling() || level.player.isStomping())
			{
				//If the applyed displacement is '<' of 1.6x
				//the camera keeps the old position
				if(Math.Abs(newPositionForCamera.Y - oldPositionForCamera.Y) < displacementMovement * 1.6f)
				{
					// Falling or stomping uses a 1.6x band instead, about 177 units in the example
					// above, before the held height is released.
					newPositionForCamera = new Vector2(newPositionForCamera.X,  oldPositionForCamera.Y);
				}
			}
			else if (level.player.isCrouching())
			{
				// Crouching shifts the target one step down the screen (+Y) and looking up two
				// steps up (-Y); any other grounded state shifts one step up.
				newPositionForCamera.Y += displacementMovement;
			} 
			else if (level.player.isLookingUp())
			{
				newPositionForCamera.Y += -displacementMovement * 2;
			}
			else
			{
				newPositionForCamera.Y -= displacementMovement;
			}

			// Only Y is smoothed. Lerp covers _moveSpeed * timeUnit of the remaining gap, about 5%
			// per frame at 60 fps, and getIntVector snaps the result.
			_position = Utils.getIntVector(new Vector2(newPositionForCamera.X, MathHelper.Lerp(_position.Y, newPositionForCamera.Y, _moveSpeed * timeUnit)));
#endregion
			
			
#region Configure to Inside of Map
			
			// The view is centred on the player's collision-box centre, and its corners are
			// computed from playerViewSize before the map checks.
			_position = Utils.getIntVector(Utils.convertToVector2(level.player.world + level.player.collisionBox.center));
			leftTopCornerOfView = new Vector3(_position.X - playerViewSize.X / 2, _position.Y - playerViewSize.Y / 2, 0);
			rightBottomCornerOfView = new Vector3(_position.X + playerViewSize.X / 2, _position.Y +  playerViewSize.Y / 2, 0);
			
			
			// Each edge that crosses the map is pushed back: with mapStart.X = 0 and a 1000-wide
			// view, a centre at 300 becomes 500. If the map is smaller than the view, the right
			// and bottom checks run last and win.
			if(leftTopCornerOfView.X < mapStart.X)
			{
				_position.X = mapStart.X + playerViewSize.X / 2;
			}

			if(leftTopCornerOfView.Y < mapStart.Y)
			{
				_position.Y = mapStart.Y + playerViewSize.Y / 2;
			}

			if(rightBottomCornerOfView.X > mapEnd.X)
			{
				_position.X = mapEnd.X - playerViewSize.X / 2;
			}

			if(rightBottomCornerOfView.Y > mapEnd.Y)
			{
				_position.Y = mapEnd.Y - playerViewSize.Y / 2;
			}
			
			
			
			
#endregion
			
			
		
			
			// Rebuilds the matrices and frustums from the clamped position.
			createView();
			
		}

		private void createView()
		{
			if(!projectionMatrixCreated)
			{
				createProjection();
				projectionMatrixCreated = true;
			}


			if(viewPerspectiveMode)
			{
				// The eye sits distanceToPlayerPlane units on the negative Z side and looks
				// straight at the same X,Y on Z = 0, so camera movement is pure panning.
				cameraPosition = new Vector3(_position,  -distanceToPlayerPlane);
				
				cameraTarget = new Vector3(_position, 0);
				
				viewMatrix = Matrix.CreateLookAt(cameraPosition, cameraTarget, cameraUpVector);
				
				
				Matrix safeViewMatrix = Matrix.CreateLookAt(new Vector3(cameraPosition.X, cameraPosition.Y, cameraPosition.Z - 500), cameraTarget, cameraUpVector);
				Matrix playerSafeViewMatrix = Matrix.CreateLookAt(new Vector3(cameraPosition.X, cameraPosition.Y, cameraPosition.Z + 300), cameraTarget, cameraUpVector);
				
				view = new BoundingFrustum(viewMatrix * projectionMatrix);
				safeView = new BoundingFrustum(safeViewMatrix * projectionMatrix);
				playerSafeView = new BoundingFrustum(playerSafeViewMatrix * projectionMatrix);
			}
			else
			{
				// Orthographic mode translates the world by the negated integer position and
				// distance instead of using a look-at matrix.
				viewMatrix = Matrix.Identity * 
					Matrix.CreateTranslation(
						-(int)_position.X,
						-(int)_position.Y, 
						-distanceToPlayerPlane);
				
				Matrix safeViewMatrix = Matrix.CreateLookAt(new Vector3(-(int)_position.X, -(int)_position.Y, -distanceToPlayerPlane - 500), cameraTarget, cameraUpVector);
				Matrix playerSafeViewMatrix = Matrix.CreateLookAt(new Vector3(-(int)_position.X, -(int)_position.Y, -distanceToPlayerPlane + 300), cameraTarget, cameraUpVector);
				
				
				view = new BoundingFrustum(viewMatrix * projectionMatrix);
				safeView = new BoundingFrustum(safeViewMatrix * projectionMatrix);
				playerSafeView = new BoundingFrustum(playerSafeViewMatrix * projectionMatrix);
			}

			
			

			
		}
		
		private void createProjection()
		{
			if(viewPerspectiveMode)
			{	
				projectionMatrix = Matrix.CreatePerspectiveFieldOfView(viewAngle, aspectRatio,
				                                                            distanceToNearPlane, distanceToFarPlane);
			}
			else
			{
				// Top and bottom are swapped so that +Y points down, matching the perspective
				// camera's up vector.
				projectionMatrix = Matrix.CreateOrthographicOffCenter(-playerViewSize.X / 2, playerViewSize.X / 2,
				                                                           playerViewSize.Y / 2, -playerViewSize.Y / 2, 
				                                                           distanceToNearPlane, distanceToFarPlane);
			}
			
		
		}

		
		/// <summary>
		/// Get the start coordinates of the view
		/// </summary>
		/// <returns>Coordinates of the start of the view</returns>
		public Vector2 getViewStart()
		{
			 // Corner of the visible rectangle half a view size before _position; getViewEnd gives
			 // the opposite corner.
			 return (_position - new Vector2(playerViewSize.X, playerViewSize.Y) / 2) ;
		}

		/// <summary>
		/// Get the end coordinates of view
		/// </summary>
		/// <returns>Coordinates of the end of view</returns>
		public Vector2 getViewEnd()
		{
			//Tangent of player plane view
			float art = (float)Math.Tan(viewAngle);
			
			Vector2 result = _position + new Vector2(playerViewSize.X, playerViewSize.Y) / 2;
			return result;
		}
		
		public Matrix getViewMatrix()
		{
			return viewMatrix;
		}

		public Matrix getProjection()
		{
			return projectionMatrix;
		}

		/// <returns>If the object is inside of the camera view</returns>
		public bool isOnView(BoundingBox box)
		{
			
			// Partial overlap counts as visible; only a box entirely outside the frustum returns
			// false.
			if(view.Contains(box) == ContainmentType.Disjoint)
			{
				return false;
			}
			else
			{
				return true;
			}
		}
		
		public bool isOnSafeView(BoundingBox box)
		{
			// Same test against the frustum from the eye pulled 500 units back, which reaches
			// further around the view.
			if(safeView.Contains(box) == ContainmentType.Disjoint)
			{
				return false;
			}
			else
			{
				return true;
			}
		}
		
		public Vector3 getPlayerView()
		{
			return playerViewSize;
		}
	}
}
