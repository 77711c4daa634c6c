using IndieEngine;
using Microsoft.Xna.Framework;

namespace Oozi
{
    /// <summary>
    /// Full-screen fade to and from black. show fades to black and then runs its action; the
    /// screen stays black (Visible) until hide fades it back and runs its action. When not fading
    /// the shade is fully black, so callers can also cover the screen by setting Visible.
    /// </summary>
    public class GameScreenFadeInOut : GameScreenAbstract
    {
        private const float FADE_TIME = 0.5f;

        private float alpha = 1;
        private bool toBlack;
        private bool fromBlack;

        public GameScreenFadeInOut(TheGame game)
            : base(game, "Fade In Out")
        {
        }

        public void show(NextAction action)
        {
            // A fade from an uncovered screen starts transparent; an already black one finishes on
            // the next update.
            if (!Visible)
            {
                alpha = 0;
            }
            start(action, true);
        }

        public void hide(NextAction action)
        {
            start(action, false);
        }

        private void start(NextAction action, bool black)
        {
            nextAction = action;
            toBlack = black;
            fromBlack = !black;
            Visible = true;
            Enabled = true;
        }

        public bool isScreenIsBlack()
        {
            return Visible && !toBlack && !fromBlack;
        }

        public override void Update(GameTime gameTime)
        {
            if (!toBlack && !fromBlack)
            {
                return;
            }
            alpha = MathHelper.Clamp(alpha + (toBlack ? 1 : -1) * AnimationUtil.timeUnit(gameTime) / FADE_TIME, 0, 1);
            if (alpha > 0 && alpha < 1)
            {
                return;
            }
            // Faded in: the shade is hidden and reset to black for the next Visible = true.
            if (fromBlack)
            {
                Visible = false;
                alpha = 1;
            }
            toBlack = fromBlack = false;
            Enabled = false;
            NextAction action = nextAction;
            nextAction = null;
            if (action != null)
            {
                action();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            Vector2 size = GraphicsModule.Get.ViewportSize;
            GraphicsModule.Get.SpriteBatch.Begin();
            GraphicsModule.Get.SpriteBatch.Draw(RenderTools.WhiteSquareTexture, new Rectangle(0, 0, (int)size.X, (int)size.Y), Color.Black * alpha);
            GraphicsModule.Get.SpriteBatch.End();
        }
    }
}
