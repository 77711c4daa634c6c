/*
 * A parallax background layer belonging to a Level. It is built from a texture path, tile count,
 * speeds, size and a vertical-position flag. Initialize allocates one position per tile and reads
 * the view size from the level camera; LoadContent then loads the texture and lays the tiles edge
 * to edge, so Initialize must run first. Each Update measures how far the camera moved since the
 * previous call, shifts the tiles against that movement, wraps tiles that leave the view, and
 * eases a vertical offset. Draw scales the layer to the viewport height over 720 with SpriteBatch.
 * When speed.X is 0, the layer is a single static image that is stretched to cover the view and
 * centred.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Oozi
{
    public class Background
    {
        /// <summary>
        /// One X offset per repeated tile, in unscaled texture pixels; the Y of each entry stays 0.
        /// </summary>
        Vector2[] position;

        /// <summary>
        /// The camera position at the previous Update, used to compute each frame's movement.
        /// </summary>
        Vector2 previousPosition;
        Vector3 previousView;

        String path;

        int repeat;
        int speedX;
        int speedY;

        Vector2 size;
        Texture2D texture;

        // wymiary tekstury
        int sizeTextureX;
        int sizeTextureY;


        /// <summary>
        /// Only whether this is non-zero matters: LoadContent and Draw overwrite a non-zero value
        /// with a bottom-aligned Y, and a value of 0 stays 0. positionDestY is the smoothed
        /// vertical parallax offset.
        /// </summary>
        float positionY;
        float positionDestY;

        // wielkosc okienka
        int viewWidth;
        int viewHeight;

        private Level level;

        public Background(Level level, String path, Vector2 repeat, Vector2 speed, Vector2 size, Vector2 position)
        {
            this.level = level;
            this.path = path;

            // Only the X component of repeat is used, and both speeds are truncated to integers.
            this.repeat = (int)repeat.X;

            this.speedX = (int)speed.X;
            this.speedY = (int)speed.Y;

            this.size = size;

            this.positionY = (int)position.Y;

            // A layer with no horizontal speed is forced to one tile, which Update leaves alone
            // and Draw stretches to fill the view.
            if (speed.X == 0)
            {
                this.repeat = 1;
            }
        }

        public void Initialize()
        {
            // alokujemy tablice z pozycjami
            this.position = new Vector2[this.repeat];

            // pobieramy ustawienia okienka
            this.viewWidth = (int)level.levelScreenCamera.getPlayerView().X;
            this.viewHeight = (int)level.levelScreenCamera.getPlayerView().Y;
        }

        public void LoadContent()
        {
            // ladujemy na pamiec teksture
            this.texture = level.loadTexture(path);

            // ustawiamy wymiary tekstury
            this.sizeTextureX = (int)this.size.X;
            this.sizeTextureY = (int)this.size.Y;

            if(positionY != 0)
            {
                // Example: viewHeight 720, texture height 200 and a 16:9 viewport give (720 - 200)
                // × 1 = 520.
                this.positionY = (viewHeight - this.sizeTextureY) * (IndieEngine.GraphicsModule.Get.ViewportSize.X/ IndieEngine.GraphicsModule.Get.ViewportSize.Y) / (16f / 9f);
            }

            // ustawiamy pozycje
            for (int i = 0; i < this.repeat; i++)
            {
                // Tiles are laid side by side; with a width of 512 and 3 tiles, they start at 0,
                // 512 and 1024.
                this.position[i] = new Vector2(this.sizeTextureX * i, 0);
            }
        }

        public void Update(GameTime gameTime)
        {
            // aktualizuj pozycje
            int sizeTextureX = this.sizeTextureX;

            if (this.repeat != 1)
            {
                for (int i = 0; i < this.repeat; i++)
                {
                    // Tile 0's predecessor is the last tile, so the tiles form a ring.
                    int previous = (i == 0) ? (this.repeat - 1) : (i - 1);

                    // A tile whose right edge has passed x = 0 is moved to just after its
                    // predecessor. For example, with width 512 and tiles at -520, -8 and 504, tile
                    // 0 moves to 504 + 512 = 1016.
                    if (this.position[i].X < -sizeTextureX)
                    {
                        this.position[i].X = this.position[previous].X + sizeTextureX;
                    }
                }

                for (int i = 0; i < this.repeat; i++)
                {
                    int previous = (i == 0) ? (this.repeat - 1) : (i - 1);

                    // This mirrors the first pass for scrolling right: a tile whose left edge is
                    // past 0 pulls its predecessor in right before it. For example, tiles at 4,
                    // 516 and 1028 end as 4, 516 and -508.
                    if (this.position[i].X > 0)
                    {
                        this.position[previous].X = this.position[i].X - sizeTextureX;
                    }
                }

                float diffX = (float)(level.levelScreenCamera.getCameraPosition().X - previousPosition.X);
                float diffY = (float)(level.levelScreenCamera.getCameraPosition().Y - previousPosition.Y);

                // Vertical camera movement is clamped to ±3 per frame before it drives the offset.
                if(diffY>3)
                    diffY = 3;
                if(diffY<-3)
                    diffY = -3;

                // Later checks overwrite earlier ones, so crouching and looking up win with fixed
                // offsets of 2 and -2 times speedY. If the player is in none of these states, the
                // target is 0.
                float positionOffsetY = 0;
                if (level.player.isJumping())
                    positionOffsetY = speedY * diffY;
                if (level.player.isFalling())
                    positionOffsetY = speedY * diffY;
                if (level.player.isClimbUp())
                    positionOffsetY = speedY * diffY;
                if (level.player.isRunning())
                    positionOffsetY = speedY * diffY;
                if (level.player.isIdling())
                    positionOffsetY = speedY * diffY;
                if (level.player.isClimbDown())
                    positionOffsetY = speedY * diffY;
                if (level.player.isClimbing())
                    positionOffsetY = speedY * diffY;
                if (level.player.isCrouching())
                    positionOffsetY = speedY * 2;
                if (level.player.isLookingUp())
                    positionOffsetY = speedY * -2;

                // Moves 5% of the way to the target on each Update, so how fast it settles depends
                // on the frame rate.
                positionDestY=MathHelper.Lerp(positionDestY, positionOffsetY, 0.05f);

                Vector2 setNewCameraPositionX = Vector2.Zero;
                
                if(diffX != 0)
                {
                    setNewCameraPositionX = new Vector2(diffX, 0);
                }

                // The shift is diffX × speedX × seconds; for example, 10 × 30 × 1/60 = 5 px to the
                // left.
                if(level.levelScreenCamera.getCameraPosition().X != previousView.X) 
                {
                    for (int i = 0; i < this.repeat; i++)
                        this.position[i] -= (setNewCameraPositionX * this.speedX) * (float)gameTime.ElapsedGameTime.TotalSeconds;
                }

                // Stored last so the next Update measures movement from this frame.
                previousPosition = level.levelScreenCamera.getCameraPosition();
                previousView = level.levelScreenCamera.getViewStart();
            }
        }

        public void Draw(GameTime gameTime)
        {
            level.spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

            // Sprite scale comes from the viewport height over 720, so a height of 1080 gives 1.5.
            // With letterboxing, the width is also multiplied by the aspect ratio over 16:9.
            float scaleX = IndieEngine.GraphicsModule.Get.ViewportSize.Y / 720;
            float scaleY = scaleX;

            if (TheGame.Get.GameState.IsLetterboxing)
            {
                scaleX *= (IndieEngine.GraphicsModule.Get.ViewportSize.X / IndieEngine.GraphicsModule.Get.ViewportSize.Y) / (16f / 9f);
            }

            if (positionY != 0)
            {
                // Bottom-aligns the scaled texture in the view.
                positionY = viewHeight - this.sizeTextureY * scaleY;
            }

            if (this.repeat != 1)
            {
                for (int i = 0; i < this.repeat; i++)
                {
                    int textureWidth = (int)(sizeTextureX * scaleX);
                    int textureHeight = (int)(sizeTextureY * scaleY);

                    int ii = (i + 1) % repeat;

                    // When the next tile lies to the right, the width is the difference of the two
                    // floored scaled positions, so neighbouring tiles meet without rounding gaps.
                    // When the next tile has wrapped to the left, the full scaled width is kept.
                    if (this.position[ii].X > this.position[i].X)
                    {
                        textureWidth = (int)Math.Floor(this.position[ii].X * scaleX) - (int)Math.Floor(this.position[i].X * scaleX);
                    }

                    // Only negative, upward values of positionDestY are added to the Y position.
                    level.spriteBatch.Draw(this.texture, new Rectangle((int)Math.Floor(this.position[i].X * scaleX), (int)(this.positionY+Math.Min(0, this.positionDestY)), textureWidth, textureHeight), Color.White);
                }
            }
            else if (this.repeat == 1)
            {
                Rectangle destination;
                // if height and width are not the same, stretch in width
                float scaleDifference = this.viewHeight / (float)sizeTextureY;
                // Takes the larger of the height and width ratios so the single image covers the
                // whole view.
                float scale = Math.Max(scaleDifference, this.viewWidth / (float)sizeTextureX);

                if (scaleDifference != scale)
                {
                    destination = new Rectangle(0, 0, (int)(sizeTextureX * scale * (TheGame.Get.GameState.IsLetterboxing ? 1 : 1)), (int)(sizeTextureY * scale / ((IndieEngine.GraphicsModule.Get.ViewportSize.X / IndieEngine.GraphicsModule.Get.ViewportSize.Y) / (16f / 9f))));
                }
                else
                {
                    // else stretch in height
                    destination = new Rectangle(0, 0, (int)(sizeTextureX * scale * (TheGame.Get.GameState.IsLetterboxing ? (IndieEngine.GraphicsModule.Get.ViewportSize.X / IndieEngine.GraphicsModule.Get.ViewportSize.Y) / (16f / 9f) : 1)), (int)(sizeTextureY * scale));
                }

                // The stretched image is centred, so any overflow is cropped equally on both
                // sides.
                destination.X = (viewWidth - destination.Width) / 2;
                destination.Y = (viewHeight - destination.Height) / 2;
                level.spriteBatch.Draw(this.texture, destination, Color.White);
            }

            level.spriteBatch.End();

            level.spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            level.spriteBatch.End();
        }

        private float getScale(int size, int view)
        {
            // Integer percentage arithmetic: size 700 and view 720 give 72000 / 700 = 102, and
            // getScaledValue then returns 102 × 700 / 100 = 714.
            return view * 100 / size;
        }

        private float getScaledValue(int size, int view)
        {
            return ((float)this.getScale(size, view) * size) / 100;
        }
    }
}
