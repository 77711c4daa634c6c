/*
 * Base component for a screen that plays one textured vertex animation through a shared
 * BasicEffect. Initialize pulls the camera, game service, effect and vertex declaration from the
 * game's service container. It starts the component hidden and disabled, then runs the
 * InitializeElement hook. Each Update advances playingTime and lets the subclass react through
 * UpdateElement, and only then derives the frame index, so an animation swapped in the hook is
 * sampled in that same frame. Draw renders that frame with the camera's matrices and the world
 * matrix.
 */
using IndieEngine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Input;
using Oozi.Model;

namespace Oozi
{
    public abstract class GameScreenAbstract : DrawableGameComponent
    {
        protected BasicEffect basicEffect;
        public AnimationDefinition currentAnimation;
        public float playingTime;

        protected NextAction nextAction;
        protected VertexDeclaration vertexPositionColorTexture;
        public GameScreenCamera camera;
        protected GameService service;
        protected TheGame Game;
        /// <summary>
        /// Frame chosen in Update and consumed by Draw; it stays 0 until an animation is set.
        /// </summary>
        protected int frameIndex = 0;

        public Matrix World
        {
            get { return world; }
            set { world = value; }
        }

        public AnimationDefinition CurrentAnimation
        {
            get { return currentAnimation; }
        }

        protected Matrix world = Matrix.Identity;

        public GameScreenAbstract(TheGame game, string name)
            : base(game)
        {
            this.name = name;
            this.Game = game;
        }

        protected virtual void InitializeElement()
        {
        }

        public override void Initialize()
        {
            camera = (GameScreenCamera) Game.Services.GetService(typeof(GameScreenCamera));
            service = (GameService) Game.Services.GetService(typeof(GameService));
            basicEffect = (BasicEffect) Game.Services.GetService(typeof(BasicEffect));
            vertexPositionColorTexture = (VertexDeclaration) Game.Services.GetService(typeof(VertexDeclaration));
            
            // Screens start inactive, so the game loop neither updates nor draws them until
            // something sets Visible and Enabled.
            this.Visible = false;
            this.Enabled = false;
            // The hook runs after the services above are fetched and before base.Initialize, so it
            // can already use them.
            this.InitializeElement();
            base.Initialize();
        }
        
        protected virtual void UpdateElement()
        {
        }

        public override void Update(GameTime gameTime)
        {
            // Time accumulates without bound here; resetting it is left to subclasses or callers.
            playingTime += AnimationUtil.timeUnit(gameTime);
            this.UpdateElement();
            if (currentAnimation != null)
            {
                frameIndex = AnimationUtil.calculateVertexBufferIndex(currentAnimation, null, playingTime);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            if (currentAnimation != null)
            {
                drawAnimation(currentAnimation, frameIndex);
            }
        }

        public string name { get; set; }

        public void drawAnimation(AnimationDefinition animation, int currentFrameIndex)
        {
            // Culling and depth testing are off and alpha blending is on, so triangles draw in
            // submission order whatever their winding.
            GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            GraphicsDevice.DepthStencilState = DepthStencilState.None;
            GraphicsDevice.BlendState = BlendState.AlphaBlend;
            GraphicsDevice.SamplerStates[0] = SamplerState.LinearClamp;
            GraphicsDevice.SamplerStates[1] = SamplerState.LinearClamp;

            AnimationUtil.sampleAnimation(animation, currentFrameIndex);

            basicEffect.Texture = animation.texture;
            basicEffect.TextureEnabled = true;
            basicEffect.VertexColorEnabled = true;
            basicEffect.View = camera.getViewMatrix();
            basicEffect.Projection = camera.getProjectionMatrix();
            basicEffect.World = world;

            foreach (var pass in basicEffect.CurrentTechnique.Passes)
            {
                pass.Apply();

                // A frame's vertices run from FrameBegins[i] up to its end index, and dividing
                // that span by three gives the triangle count; e.g. begin 30 and end 60 draw 10
                // triangles.
                GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList,
                   animation.vertexs,
                   animation.FrameBegins[currentFrameIndex],
                   (animation.GetFrameEndIndex(currentFrameIndex) - animation.FrameBegins[currentFrameIndex]) / 3);
            }
        }
        
        /// <summary>
        /// A missing animation counts as finished; otherwise it is done once playingTime reaches
        /// totalAnimationTime, inclusive.
        /// </summary>
        public bool isEnded()
        {
            if (currentAnimation == null)
            {
                return true;
            }
            return currentAnimation.totalAnimationTime <= playingTime;
        }
    }
}
