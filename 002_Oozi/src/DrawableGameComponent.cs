/*
 * Lightweight drawable component base: gives access to the game's graphics device, holds Visible
 * and Enabled flags and has empty Update and Draw overrides. Initialize only calls LoadContent,
 * and the constructor ignores its Game argument.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Oozi
{
    public class DrawableGameComponent
    {
        public GraphicsDevice GraphicsDevice { get { return TheGame.Get.GraphicsDevice; } }

        public bool Visible;

        public bool Enabled;

        public virtual void Initialize()
        {
            LoadContent();
        }

        public virtual void Update(GameTime gameTime)
        {

        }

        public virtual void Draw(GameTime gameTime)
        {

        }

        protected virtual void LoadContent()
        {
        
        }

        public DrawableGameComponent(Game game)
        {

        }

    }
}
