/*
 * Follows the player in a side-scrolling level with a perspective camera that looks at the z = 0
 * plane from a distance set by zoom, with Y growing downward (the up vector is Vector3.Down).
 * Update builds a destination from the player's collision-box center plus offsets and picks
 * per-state easing rates. It nudges the camera to keep the player on screen, eases _position
 * toward the destination and applies shake. createView then rebuilds the view matrix, projects the
 * screen corners into level space, pushes the camera back inside mapStart..mapEnd and refreshes a
 * padded safe-area box. Callers use the matrices, the frustum and the safe area for drawing and
 * visibility tests.
 */
using System;
using System.Collections.Generic;
using IndieEngine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Oozi.Model;

namespace Oozi
{
    public class LevelScreenCamera
    {
        private Random randomizer = new Random();

        /// <summary>
        /// Zoom is a distance along Z; at a 1280x720 viewport it is exactly how far the camera sits
        /// in front of the plane (see calcualteView).
        /// </summary>
        public static float DEFAULT_ZOOM = 900;
        public static float DEFAULT_OFFSETY = -100;
        
        private Vector2 _destinationPosition = Vector2.Zero;
        private Vector2 _position = Vector2.Zero;
        /// <summary>
        /// Rebuilt from view * projection in calcualteView and used by isOnView.
        /// </summary>
        private BoundingFrustum view = new BoundingFrustum(Matrix.Identity);

        public Vector3 mapStart = new Vector3(0f, 0f, 0f);
        /// <summary>
        /// Default bounds, used when the level definition gives no mapArea.
        /// </summary>
        public Vector3 mapEnd = new Vector3(20000f, 20000f, 0);
        
        public BoundingBox SafeView
        {
            get { return safeView; }
        }

        public Vector3 CameraPosition3D
        {
            get { return cameraPosition; }
        }
        
        private float distanceToNearPlane = 20F;
        private float distanceToFarPlane = 3000F;

        private Vector3 cameraUpVector = Vector3.Down;
        private float cameraZoom = DEFAULT_ZOOM;
        /// <summary>
        /// Target that cameraZoom eases toward. Update clamps it to 650..2000 before use, while
        /// setZoom writes cameraZoom directly without that clamp.
        /// </summary>
        private float cameraZoomRequired = DEFAULT_ZOOM;
        private int interval = 100;
        //Safe area
        private float offsetSafeView = 100;

        private const float cameraMinZoom = 650f;
        private const float cameraMaxZoom = 2000f;

        /// <summary>
        /// Vertical shift added to the player center for the destination; a negative value moves
        /// the view up. setZoomRequired(0) and setZoomRequired(1) toggle it between -100 and 0.
        /// </summary>
        private float offsetY = -100;
        private float offsetX = 0f;

        public float shaking = 0;
        
        private bool allowMoveX = true;
        /// <summary>
        /// Current easing factors for Y and X. Each is itself eased toward interDestScaleY/X, so
        /// rate changes blend in instead of snapping.
        /// </summary>
        private float interScaleY = 0.02f;
        private float interDestScaleY;
        private float interScaleX = 1f;
        private float interDestScaleX;

        /// <summary>
        /// Velocity of changing the camera's position
        /// </summary>
        public float velocity;

        private state cameraState = state.idle;

        private bool recalculateView = false;

        private Matrix viewMatrix;
        private Matrix viewMatrixSafeArea;
        private Matrix projectionMatrix;

        private BoundingBox safeView;
        public Vector3 _screenStartInGame = Vector3.Zero;
        public Vector3 _screenEndInGame = Vector3.Zero;
        private Vector3 _plyerOnScreen = Vector3.Zero;
        private Vector3 _safeAreaStartInGame = Vector3.Zero;
        private Vector3 _safeAreaEndInGame = Vector3.Zero;
        private Vector3 cameraPosition = Vector3.Zero;
        private Vector3 cameraTarget = Vector3.Zero;
        private Vector3 screenSize;

        public bool WasRespawnedThisFrame;
        /// <summary>
        /// Cached index of the tile layer used by the new camera. -1 means not yet found, and the
        /// search repeats on every Update until a layer is found.
        /// </summary>
        private int levelLayerIndex = -1;

        /// <summary>
        /// Extra offset added to the destination; while it is nonzero, leaving the map widens the
        /// bounds (see Update).
        /// </summary>
        public Vector2 scrollModeOffset = Vector2.Zero;

        Level level;

        public LevelScreenCamera(Level level)
        {
            this.level = level;
            // The aspect ratio is fixed at 16:9 when letterboxing and otherwise read once from the
            // current viewport; later viewport changes do not update it.
            projectionMatrix = Matrix.CreatePerspectiveFieldOfView(
                MathHelper.Pi / 4, (TheGame.Get.GameState.IsLetterboxing ? 16f / 9f : level.Game.GraphicsDevice.Viewport.AspectRatio), distanceToNearPlane, distanceToFarPlane);

            // Captured once here and returned unchanged by getPlayerView.
            screenSize = new Vector3(getScreenWidth(), getScreenHeight(), 0);

            if (level.getLevelDefinition().mapArea != null)
            {
                // mapArea supplies two 2D corners that replace the default bounds.
                mapStart = new Vector3(level.getLevelDefinition().mapArea[0], 0f);
                mapEnd = new Vector3(level.getLevelDefinition().mapArea[1], 0f);
            }

            // createView runs while _position is still zero, so the first matrices are built at
            // the map-clamped origin. The player position assigned below takes effect on the next
            // createView.
            createView();
            _position = Utils.getIntVector(Utils.convertToVector2((level.player.world + level.player.collisionBox.center)));
            cameraState = state.idle;
        }

        public void Update(GameTime gameTime)
        {
            // Nothing moves during loading, so the matrices keep their last values.
            if (TheGame.Get.IsLoading)
                return;

            Profiler.start("LevelScreenCamera.Update.0.1");
            Profiler.start("LevelScreenCamera.Update.0.1.2");
            Profiler.end("LevelScreenCamera.Update.0.1.2");

            Profiler.start("LevelScreenCamera.Update.0.1.3");
            
            cameraZoomRequired = MathHelper.Clamp(cameraZoomRequired, cameraMinZoom, cameraMaxZoom);

            // The destination starts at the player's collision-box center rounded by getIntVector,
            // is moved by offsetY and is then shifted by scrollModeOffset.
            _destinationPosition = Utils.getIntVector(Utils.convertToVector2((level.player.world + level.player.collisionBox.center)));
            _destinationPosition.Y += offsetY;
            _destinationPosition += scrollModeOffset;

            if (scrollModeOffset != Vector2.Zero)
            {
                // When scrolling takes the destination off the map, the bounds grow to 0..100000
                // so createView does not pull the camera back. They stay that wide for later
                // frames.
                if (!CommonTools.IsInside(_destinationPosition, mapStart.toVector2(), mapEnd.toVector2()))
                {
                    mapStart = Vector3.Zero;
                    mapEnd = new Vector3(100000, 100000, 0);
                }
            }

            Profiler.end("LevelScreenCamera.Update.0.1.3");

            Profiler.end("LevelScreenCamera.Update.0.1");

            Profiler.start("LevelScreenCamera.Update.1");

            if (Configuration.NewCamera)
            {
                if (levelLayerIndex == -1)
                {
                    // Searches for a layer holding the world's specific tile definition id. The
                    // loop does not stop at a match, so the last matching layer wins.
                    for (int i = 0; i < Level.Get.layers.Count; i++)
                    {
                        if (Level.Get.layers[i] is LevelLayerTile)
                        {
                            LevelLayerTile layerTile = Level.Get.layers[i] as LevelLayerTile;
                            foreach (Oozi.Model.Tile item in layerTile.Layer.items)
                            {
                                Oozi.Model.Tile it = item;
                                if (it.definition.id == ( 
                                    level.WorldNumber == 1 ? 4 : level.WorldNumber == 2 ? 132 : level.WorldNumber == 3 ? 291 : 524))
                                {
                                    levelLayerIndex = i;
                                }
                            }
                        }
                    }
                }

                if (levelLayerIndex != -1)
                {
                    LevelLayerTile levelLayerTile = null;

                    levelLayerTile = Level.Get.layers[levelLayerIndex] as LevelLayerTile;

                    List<Oozi.Model.Tile> list = levelLayerTile.FindTilesAroundPlayer();

                    Vector2 offset = Vector2.Zero;
                    
                    int prev = 0;

                    Vector2 playerPos = TheGame.Get.level.player.world.toVector2() + TheGame.Get.level.player.collisionBox.center.toVector2();

                    foreach (Oozi.Model.Tile tile in list)
                    {
                        Vector2 tilePos = tile.world.toVector2() + new Vector2(50, 50);

                        // Only tiles within 500 units of the player count; the distance is
                        // compared squared to avoid a square root.
                        if ((playerPos - tilePos).LengthSquared() > 500 * 500)
                            continue;

                        prev++;

                        Vector2 dif = playerPos - tilePos;
                        float len = dif.Length();
                        float v = 1f;

                        // Weight fades linearly from 1 at 400 units to 0 at 500; e.g. 450 gives
                        // 0.5.
                        if (len > 400)
                        {
                            v = (500 - len) / 100;
                        }

                        // Tiles below the player weigh 20% more.
                        if (tilePos.Y > playerPos.Y)
                        {
                            v *= 1.2f;
                        }

                        // Each tile adds only a unit step along Y, pointing from the tile toward
                        // the player, so horizontal distance changes the weight but not the
                        // direction.
                        offset += new Vector2(0, dif.Y).normalizedSafeCopy() * v;
                    }

                    // The sum is scaled and biased downward. E.g. two full-weight tiles below the
                    // player give -2.4 * 2.87 + 50, about 43.1 added to the destination Y.
                    offset = offset * 2.87f + new Vector2(0, 50);
                    _destinationPosition += offset;
                }
            }

            Profiler.end("LevelScreenCamera.Update.1");

            #region Status
            Profiler.start("LevelScreenCamera.Update.2");
            // The checks below run in order, and each overwrites the state, rates or target Y set
            // by earlier ones, so later conditions win: climb-up beats climb-down, climbing beats
            // idle. Crouch uses player.world.Y rather than the box center; e.g. Y 1000 with
            // offsetY -100 targets 1200, below the player.
            if (level.player.isCrouching())
            {
                _destinationPosition.Y = level.player.world.Y + offsetY + 300;
                cameraState = state.crouching;
                interDestScaleY = 0.1f;
                interDestScaleX = 1f;
            }

            // Hook look-down only applies in worlds 2 to 4.
            if (level.WorldNumber == 2 || level.WorldNumber == 3 || level.WorldNumber == 4)
            {
                if (level.player.playerHook.isLookingDown())
                {
                    _destinationPosition.Y = level.player.world.Y + offsetY + 250;
                    cameraState = state.crouching;
                    interDestScaleY = 0.1f;
                    interDestScaleX = 1f;
                }
            }

            if (level.player.isLookingUp())
            {
                _destinationPosition.Y = level.player.world.Y + offsetY - 200;
                cameraState = state.lookingUp;
                interDestScaleY = 0.1f;
                interDestScaleX = 1f;
            }

            if (((level.WorldNumber == 2
                || level.WorldNumber == 3 
                || level.WorldNumber == 4)
                && level.player.playerHook.isLookingUp())
                || ((level.player.currentState is PlayerThrow)
                    && (level.player.playerThrow.ThrowDirection == Direction.Up)))
            {
                _destinationPosition.Y = level.player.world.Y + offsetY - 50;
                cameraState = state.lookingUp;
                interDestScaleY = 0.1f;
                interDestScaleX = 1f;
            }

            // Running and idling change only the easing rates and keep the target from above.
            if (level.player.isRunning())
            {
                cameraState = state.running;
                interDestScaleY = 0.02f;
                interDestScaleX = 1f;
            }

            if (level.player.isIdling() && !level.player.dead)
            {
                cameraState = state.idle;
                interDestScaleY = 0.02f;
                interDestScaleX = 1f;
            }

            if (level.player.isClimbing() || level.player.currentState is PlayerWall)
            {
                cameraState = state.climbing;
                interDestScaleY = 0.1f;
                interDestScaleX = 0.1f;
            }

            if (level.player.isClimbDown())
            {
                cameraState = state.climbing;
                _destinationPosition.Y = level.player.world.Y + offsetY + 100;
                interDestScaleY = 0.08f;
                interDestScaleX = 0.1f;
            }

            if (level.player.isClimbUp())
            {
                cameraState = state.climbing;
                _destinationPosition.Y = level.player.world.Y + offsetY - 100;
                interDestScaleY = 0.08f;
                interDestScaleX = 0.1f;
            }
            Profiler.end("LevelScreenCamera.Update.2");
            #endregion
            
            int prevVelocity = 0;
            
            Profiler.start("LevelScreenCamera.Update.RecalculatingView");
            // Scale from viewport height to a 720-pixel reference, used by the downward check.
            float viewport = GraphicsModule.Get.ViewportSize.Y / 720f;

            // The downward nudge limit grows with player depth: Y 800 gives 20 steps, Y 1000 or
            // more gives the cap of 40, and Y 600 or less gives none.
            int maxVelocity = (int)MathHelper.Clamp((level.player.world.Y - 600) / 100 * 10, 0, 40); 
            // While the player is airborne and their projected Y, scaled to 720, is below 600, the
            // camera moves one unit down and the view is rebuilt, so a fast fall cannot leave the
            // screen. velocity records the largest step count, and Update only raises it.
            while (getPositionOnScreen(level.player.world).Y / viewport > 600
                && prevVelocity < maxVelocity
                && !level.player.isOnGround())
            {
                prevVelocity++;
                _position.Y = _position.Y + 1;
                calcualteView();
                velocity = Math.Max(velocity, prevVelocity);
            }

            prevVelocity = 0;
            // Matching upward nudge of up to 40 units when the player is within 80 pixels of the
            // top. This check uses unscaled pixels and also runs on the ground.
            while (getPositionOnScreen(level.player.world).Y < 80
                && prevVelocity < 40)
            {
                prevVelocity++;
                _position.Y = _position.Y - 1;
                calcualteView();
            }
            Profiler.end("LevelScreenCamera.Update.RecalculatingView");

            Profiler.start("LevelScreenCamera.Update.3");
            #region JumpStatus
            if (level.player.isJumping())
            {
                cameraState = state.jump;
                interDestScaleY = 0.02f;
                interDestScaleX = 0.5f;

                // Reads _plyerOnScreen from the last calcualteView, i.e. after the nudges above.
                if (getPlayerPositionOnScreen().Y < 100)
                {
                    cameraState = state.borderUp;
                    interDestScaleY = 0.05f;
                }
            }

            // A fast vertical speed in the air raises the Y rate whatever the state.
            if (Math.Abs(level.player.velocity.Y) > 1800
                && !level.player.isOnGround())
            {
                interDestScaleY = 0.05f;
            }

            if (level.player.isSliding())
            {
                interDestScaleX = 0.1f;
            }
            #endregion
            UpdateZoom(gameTime);

            // Dropping the current rate to zero makes the lerp below restart from 0, so vertical
            // follow is slow during hook cooldown; with a target of 0.1 at 0.017 s the rate
            // becomes 0.01.
            if (level.player.hookCooldown > 0)
            {
                interScaleY = 0f;
            }
            
            // Lerp factors are normalised to a 0.017 s frame and capped at 1, so a longer frame
            // moves proportionally further; e.g. 0.034 s doubles the factor.
            interScaleY = MathHelper.Lerp(interScaleY, interDestScaleY, Math.Min(1f, 0.1f * gameTime.ElapsedSeconds() / 0.017f));
            interScaleX = MathHelper.Lerp(interScaleX, interDestScaleX, Math.Min(1f, 0.1f * gameTime.ElapsedSeconds() / 0.017f));

            // A dead player freezes the camera in place, since both lerp factors become zero.
            if (level.player.dead)
            {
                interScaleX = 0;
                interScaleY = 0;
            }

            if (Configuration.NewCamera)
            {
                // The new camera follows vertically at 1.2 times the rate on the ground and 0.6
                // times in the air; e.g. rate 0.02 on the ground at 0.017 s gives a factor of
                // 0.024.
                float mul = 1.2f;
                if (!TheGame.Get.level.player.isOnGround())
                    mul = 0.6f;
                _position.Y = MathHelper.Lerp(_position.Y, _destinationPosition.Y, Math.Min(1f, interScaleY * mul * gameTime.ElapsedSeconds() / 0.017f));
            }
            else
            {
                _position.Y = MathHelper.Lerp(_position.Y, _destinationPosition.Y, Math.Min(1f, interScaleY * gameTime.ElapsedSeconds() / 0.017f));
            }

            if (allowMoveX)
            {
                // The look-ahead offset eases toward 150 units on the side the player faces.
                if (level.player.isTurnedLeft())
                {
                    offsetX = MathHelper.Lerp(offsetX, -150, Math.Min(1f, 0.02f * gameTime.ElapsedSeconds() / 0.017f));
                }

                if (level.player.isTurnedRight())
                {
                    offsetX = MathHelper.Lerp(offsetX, 150, Math.Min(1f, 0.02f * gameTime.ElapsedSeconds() / 0.017f));
                }
                
                _position.X = MathHelper.Lerp(_position.X, _destinationPosition.X + offsetX, Math.Min(1f, interScaleX * gameTime.ElapsedSeconds() / 0.017f));
            }

            // shaking counts down in seconds, and both the random offset and the controller
            // vibration scale with the time left.
            if (shaking > 0)
            {
                shaking -= gameTime.ElapsedSeconds();

                _position += CommonTools.Random.randomHalfVector2() * shaking * 30;
                InputModule.Get.MainController.SetVibration(shaking);
            }
            
            // Clamps and rebuilds after all movement. startCameraX re-enables X movement, so
            // stopCameraX only suspends horizontal follow for the next Update.
            createView();
            startCameraX();
            
            Profiler.end("LevelScreenCamera.Update.3");

        }

        private void UpdateZoom(GameTime gameTime)
        {
            cameraZoom = MathHelper.Lerp(cameraZoom, cameraZoomRequired, Math.Min(1f, 0.02f * gameTime.ElapsedSeconds() / 0.017f));
        }

        private void calcualteView()
        {
            // The camera sits at -cameraZoom times a factor: 1 when letterboxing, else the average
            // of (16/9)/aspect and height/720. At 1280x720 both terms are 1, so z = -900 at
            // default zoom; at 1920x1080 the factor is 1.25 and z = -1125.
            cameraPosition = new Vector3(_position,
                -cameraZoom * (TheGame.Get.GameState.IsLetterboxing ? 1f : ((16f / 9f) / (IndieEngine.GraphicsModule.Get.ViewportSize.X / IndieEngine.GraphicsModule.Get.ViewportSize.Y)
                 + (IndieEngine.GraphicsModule.Get.ViewportSize.Y / 720f)) / 2f));
            
            cameraTarget = new Vector3(_position, 0);

            viewMatrix = Matrix.CreateLookAt(cameraPosition, cameraTarget, cameraUpVector);

            view.Matrix = viewMatrix * projectionMatrix;

            _plyerOnScreen = getPositionOnScreen(level.player.world);
            // Screen corners are unprojected at the player's projected depth, so they give the
            // visible rectangle on the player's plane.
            _screenStartInGame = getPositionInGame(new Vector3(0, 0, _plyerOnScreen.Z));
            _screenEndInGame = getPositionInGame(new Vector3(getScreenWidth(), getScreenHeight(), _plyerOnScreen.Z));

            // The safe area pads that rectangle by offsetSafeView on every side.
            _safeAreaStartInGame = new Vector3(_screenStartInGame.X - offsetSafeView, _screenStartInGame.Y - offsetSafeView, 0);
            _safeAreaEndInGame = new Vector3(_screenEndInGame.X + offsetSafeView, _screenEndInGame.Y + offsetSafeView, 0);
            safeView = new BoundingBox(_safeAreaStartInGame, _safeAreaEndInGame);
        }

        private void createView()
        {
            calcualteView();
            recalculateView = false;

            // isCameraInCorner ends true only when the view crosses both the left and right map
            // edges, i.e. the map is narrower than the view.
            bool isCameraInCorner = true;
            if (_screenStartInGame.X < mapStart.X + 1f)
            {
                // Shifts by the overshoot plus a 1-unit margin; e.g. a view start at X -40 with
                // mapStart.X 0 moves the camera right by 41.
                _position.X = _position.X + (mapStart.X - _screenStartInGame.X + 1f);
                recalculateView = true;
            }
            else
            {
                isCameraInCorner = false;
            }
            if (_screenStartInGame.Y < mapStart.Y + 1f)
            {
                _position.Y = _position.Y + (mapStart.Y - _screenStartInGame.Y + 1f);
                recalculateView = true;
            }
            if (_screenEndInGame.X > mapEnd.X - 1f)
            {
                _position.X = _position.X + (mapEnd.X - _screenEndInGame.X - 1f);
                recalculateView = true;
            }
            else
            {
                isCameraInCorner = false;
            }
            if (_screenEndInGame.Y > mapEnd.Y - 1f)
            {
                _position.Y = _position.Y + (mapEnd.Y - _screenEndInGame.Y - 1f);
                recalculateView = true;
            }

            if (!isCameraInCorner)
            {

                if (recalculateView)
                {
                    calcualteView();
                }
            }
            else
            {
                // When the view is wider than the map, the camera zooms in instead: current zoom
                // drops by 2 and the target by 10 on each call (Update clamps the target at 650).
                // The matrices are not rebuilt here for the shifted position.
                cameraZoom -= 2f;
                cameraZoomRequired -= 10f;
            }
        }

        /// <summary>
        /// View bounds are the padded safe area, not the exact screen.
        /// </summary>
        public Vector3 getViewStart()
        {
            return getSafeAreaStart();
        }

        public Vector3 getViewEnd()
        {
            return getSafeAreaEnd();
        }

        public Vector3 getSafeAreaStart()
        {
            return _safeAreaStartInGame;
        }

        public Vector3 getSafeAreaEnd()
        {
            return _safeAreaEndInGame;
        }

        public Matrix getViewMatrix()
        {
            return viewMatrix;
        }

        public Matrix getProjectionMatrix()
        {
            return projectionMatrix;
        }

        /// <summary>
        /// Tests against the real frustum, unlike isOnSafeView, which uses the padded box at z = 0.
        /// </summary>
        public bool isOnView(BoundingBox box)
        {
            return view.Contains(box) != ContainmentType.Disjoint;
        }

        public bool isOnSafeView(BoundingBox box)
        {
            return safeView.Contains(box) != ContainmentType.Disjoint;
        }

        public Vector3 getPlayerView()
        {
            return screenSize;
        }

        public Vector2 getDestinationCameraPosition()
        {
            return _destinationPosition;
        }

        public String getCameraState()
        {
            return cameraState.ToString();
        }

        public float getInterScaleY()
        {
            return interScaleY;
        }

        public float getInterScaleX()
        {
            return interScaleX;
        }

        public Vector3 getPlayerPositionOnScreen()
        {
            return _plyerOnScreen;
        }

        /// <summary>
        /// Returns pixel X/Y and a 0..1 depth in Z, using the current view matrix.
        /// </summary>
        public Vector3 getPositionOnScreen(Vector3 positionInGame)
        {
            return level.Game.GraphicsDevice.Viewport.Project(positionInGame,
                projectionMatrix,
                viewMatrix,
                Matrix.Identity
           );
        }

        public Vector3 getPositionInGame(Vector3 positionOnScreen)
        {
            return level.Game.GraphicsDevice.Viewport.Unproject(positionOnScreen,
                projectionMatrix,
                viewMatrix,
                Matrix.Identity
           );
        }

        public int getScreenHeight()
        {
            return level.Game.GraphicsDevice.Viewport.Height;
        }

        public int getScreenWidth()
        {
            return level.Game.GraphicsDevice.Viewport.Width;
        }

        /// <summary>
        /// 0 and 1 act as mode codes that set offsetY to -100 or 0 without changing zoom. Any other
        /// value becomes the target zoom, which Update later clamps to 650..2000.
        /// </summary>
        public void setZoomRequired(int zoom)
        {
            if (zoom != 0 && zoom != 1)
            {
                cameraZoomRequired = zoom;
            }
            if (zoom == 0)
            {
                offsetY = -100;
            }
            if (zoom == 1)
            {
                offsetY = 0;
            }
        }

        public void setZoom(int zoom)
        {
            cameraZoom = zoom;
        }

        public void setOffsetY(int offest)
        {
            offsetY = offest;
        }

        public float getCameraZoom()
        {
            return cameraZoom;
        }

        public float getCameraDestZoom()
        {
            return cameraZoomRequired;
        }

        public Vector2 getCameraPosition()
        {
            return _position;
        }

        public void stopCameraX()
        {
            allowMoveX = false;
        }

        public void startCameraX()
        {
            allowMoveX = true;
        }

        /// <summary>
        /// Snaps position and destination to the player center, without offsetY, so the camera
        /// jumps instead of easing. It then sets a slow X rate to ease back in.
        /// </summary>
        public void setPlayerRespawnCamera(int zoom, int offsetY)
        {
            cameraZoomRequired = zoom;
            this.offsetY = offsetY;
            _position = Utils.getIntVector(Utils.convertToVector2((level.player.world + level.player.collisionBox.center)));
            _destinationPosition = _position;
            createView();
            interDestScaleX = 0.1f;
        }
    }
}
