/*
 * A standalone MonoGame/XNA game for previewing sprite animations listed in Content/tester.conf.
 * LoadContent turns each listed path into an AnimationDefinition with its texture, samples it and
 * centres it in the viewport. Update reads the keyboard each frame to pick the shown animation,
 * change the drawing scale and move a single play time forwards or backwards, then updates only
 * the shown animation at that time. Draw asks AnimationUtil which frame that play time selects and
 * renders the frame's vertices as textured triangles through a BasicEffect, using the camera's
 * view and projection matrices.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IndieEngine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Oozi.Model;

namespace Oozi
{
    public class AnimationTester : Game
    {
        GraphicsDeviceManager graphics;
        GameScreenCamera camera;

        BasicEffect basicEffect;
        VertexDeclaration vertexDeclaration;

        AnimationDefinition[] animation;
        Vector2[] position;

        /// <summary>
        /// scale multiplies the animation in the world matrix and is also used once in
        /// LoadContent's centring. While LeftShift is held, factor is 10, so +/- change scale by 1
        /// and the arrow keys scrub at a tenth of real time. Otherwise factor is 1, giving steps of
        /// 0.1 and scrubbing at real time. Both start at 10 until the first Update.
        /// </summary>
        float scale = 10f;
        float factor = 10f;

        AnimationDefinition play;
        /// <summary>
        /// Play time in seconds, moved only by the arrow keys. It is clamped at 0 from below but
        /// has no upper bound, and it is kept when switching animations.
        /// </summary>
        float _playTime;
        float _timeUnit;

        SpriteFont font;
        SpriteBatch spriteBatch;

        int numberOfAnimation;

        /// <summary>
        /// The previous frame's keyboard state, so that Space, LeftControl, + and - act once per
        /// press instead of on every frame they are held.
        /// </summary>
        KeyboardState oldKeys;
        int animationIndex;

        public AnimationTester()
            : base()
        {
            graphics = new GraphicsDeviceManager(this);
            // Only a preferred size; the viewport read in LoadContent is what the centring
            // actually uses.
            graphics.PreferredBackBufferWidth = 1024;
            graphics.PreferredBackBufferHeight = 768;
            Content.RootDirectory = "Content";

            Window.Title = "Animation Tester";
        }

        /// <summary>
        /// The effect, sprite batch and camera are created before base.Initialize, which in XNA
        /// then calls LoadContent.
        /// </summary>
        protected override void Initialize()
        {
            this.basicEffect = new BasicEffect(GraphicsDevice);

            this.spriteBatch = new SpriteBatch(this.GraphicsDevice);

            // ustawiamy kamere
            this.camera = new GameScreenCamera(this, false);
            base.Initialize();
        }

        protected override void LoadContent()
        {
            font = this.Content.Load<SpriteFont>(@"fonts/font");

            // One animation per non-blank line of the config. Update and Draw index the arrays
            // with animationIndex, so at least one entry is needed.
            List<String> path = this.loadPath();
            this.numberOfAnimation = path.Count;

            this.animation = new AnimationDefinition[this.numberOfAnimation];
            this.position = new Vector2[this.numberOfAnimation];
            for (int i = 0; i < this.numberOfAnimation; i++)
            {
                // AnimationUtil.loadAnimation fixes the paths through TheGame, which the tester
                // doesn't run: the same load without that.
                this.animation[i] = this.Content.Load<AnimationDefinition>(path[i]);
                // The texture is loaded by the name stored inside the definition, before the
                // definition is sampled.
                this.animation[i].texture = this.Content.Load<Texture2D>(this.animation[i].textureName);
                AnimationUtil.sampleAnimation(this.animation[i]);

                // Centres the animation using the starting scale of 10. For example, a viewport
                // 1024 wide and an animation 40 wide give (1024 - 400) / 2 = 312. The position is
                // not recomputed when scale changes later, so resizing grows the sprite from this
                // anchor.
                float deltaWidth = (this.GraphicsDevice.Viewport.Width - (this.animation[i].width * this.scale)) / 2;
                float deltaHeight = ((this.GraphicsDevice.Viewport.Height - (this.animation[i].height * this.scale)) / 2);

                this.position[i] = new Vector2(deltaWidth, deltaHeight);
            }
            
            base.LoadContent();
        }

        protected override void UnloadContent()
        {
            // Only drops the camera reference; content loaded through Content is not unloaded
            // here.
            this.camera = null;
        }

        protected override void Update(GameTime gameTime)
        {
            // Elapsed seconds of this frame, used as the scrubbing step.
            this._timeUnit = (float)gameTime.ElapsedGameTime.TotalSeconds;

            KeyboardState keyboardState = Keyboard.GetState();
            if (keyboardState.IsKeyDown(Keys.Escape))
                Exit();
            if(keyboardState.IsKeyDown(Keys.LeftShift))
            {
                this.factor = 10;
            }
            else
            {
                this.factor = 1;
            }

            // Edge detection: compares against oldKeys so one press moves exactly one animation
            // forward, wrapping from the last back to 0.
            if (keyboardState.IsKeyDown(Keys.Space) && !this.oldKeys.IsKeyDown(Keys.Space))
            {
                this.animationIndex++;
                if (this.animationIndex > this.animation.Length - 1)
                    this.animationIndex = 0;
            }
            if (keyboardState.IsKeyDown(Keys.LeftControl) && !this.oldKeys.IsKeyDown(Keys.LeftControl))
            {
                // LeftControl steps backwards, wrapping from 0 to the last animation.
                this.animationIndex--;
                if (this.animationIndex < 0)
                    this.animationIndex = this.animation.Length - 1;
            }
            if (keyboardState.IsKeyDown(Keys.OemPlus) && !this.oldKeys.IsKeyDown(Keys.OemPlus))
            {
                // factor is a float, so this is 10/10 = 1 with Shift held or 1/10 = 0.1 without.
                // Scale can be lowered to zero or below.
                this.scale += this.factor / 10;
            }
            if (keyboardState.IsKeyDown(Keys.OemMinus) && !this.oldKeys.IsKeyDown(Keys.OemMinus))
            {
                this.scale -= this.factor / 10;
            }

            if (keyboardState.IsKeyDown(Keys.Left))
            {
                // At 60 fps with Shift held, each frame moves back by about 0.0167 / 10 = 0.00167
                // s.
                this._playTime -= this._timeUnit / this.factor;

                if (this._playTime < 0)
                    this._playTime = 0;
            }
            if (keyboardState.IsKeyDown(Keys.Right))
            {
                this._playTime += this._timeUnit / this.factor;
            }

            int an = this.animationIndex;
            // Only the animation on screen is updated, and it receives the absolute play time
            // rather than a delta.
            AnimationUtil.updateAnimation(animation[an], this._playTime);

            // Saved after all the key checks so the next frame's edge tests compare against this
            // frame.
            this.oldKeys = keyboardState;

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            this.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.CornflowerBlue, 1.0f, 0);
            AnimationDefinition current = this.animation[this.animationIndex];
            // The frame index comes from the current play time, and its vertices are fetched and
            // drawn at the animation's precomputed centre.
            drawAnimation(new Vector3(this.position[this.animationIndex], 0), current.texture, current.GetVerticesForFrame(AnimationUtil.calculateVertexBufferIndex(current, gameTime, this._playTime)));
        }

        public void drawAnimation(Vector3 position, Texture2D texture, VertexPositionColorTexture[] vertexs)
        {
            // Culling is off so the quads show regardless of their triangle winding.
            this.GraphicsDevice.RasterizerState = RasterizerState.CullNone;

            this.basicEffect.Texture = texture;
            this.basicEffect.TextureEnabled = true;
            basicEffect.VertexColorEnabled = true;

            this.basicEffect.View = this.camera.getViewMatrix();
            this.basicEffect.Projection = this.camera.getProjectionMatrix();
            // Scale is applied before translation, so scaling grows the sprite about its own
            // origin while the anchor position stays fixed.
            this.basicEffect.World = Matrix.CreateScale(this.scale) * Matrix.CreateTranslation(position);

            foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes)
            {
                pass.Apply();

                // The vertices form a triangle list, so the vertex count divided by 3 gives the
                // number of triangles drawn in each effect pass.
                this.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, vertexs, 0, vertexs.Length / 3);
            }
        }

        private List<String> loadPath()
        {
            // The relative path resolves against the process working directory, not against
            // Content.RootDirectory.
            StreamReader entries = new StreamReader(@"Content/tester.conf");
            List<String> data = new List<string>();

            while (!entries.EndOfStream)
            {
                String line = entries.ReadLine();

                // Lines are trimmed, and blank or whitespace-only lines are skipped, so they do
                // not add empty paths.
                if (line != null &&  line.Trim().Length > 0)
                {
                    line = line.Trim();
                    data.Add(line);
                }
            }

            return data;
        }
    }
}
