using Microsoft.Xna.Framework;
using Oozi.Model;

namespace Oozi
{
    /// <summary>
    /// Base of the level's GUI layers: a GameScreenAbstract bound to a level. It adds itself to
    /// level.screens, which the level initializes, updates while Enabled and draws while Visible.
    /// IsHidden (Level.SetInterfaceHidden) skips drawing but not updating.
    /// </summary>
    public abstract class LevelScreenAbstract : GameScreenAbstract
    {
        protected Level level;
        public bool IsHidden;

        public LevelScreenAbstract(Level level, string name)
            : base(level.Game, name)
        {
            this.level = level;
            level.screens.Add(this);
        }

        public override void Draw(GameTime gameTime)
        {
            if (!IsHidden)
            {
                base.Draw(gameTime);
            }
        }

        /// <summary>
        /// Draws the frame the caller already set in animation.frameIndex.
        /// </summary>
        public void drawAnimation(AnimationDefinition animation)
        {
            drawAnimation(animation, animation.frameIndex);
        }
    }
}
