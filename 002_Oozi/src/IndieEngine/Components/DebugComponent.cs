/*
 * Lazily created singleton overlay with no owner: Draw shows DevelopmentText in white at (10, 10)
 * plus the screen offset, in its own SpriteBatch pass, once the text is non-empty and IsHidden is
 * cleared.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace IndieEngine.Components
{
    /// <summary>
    /// Development overlay: DevelopmentText is drawn above the UI (font "fonts/font") while not
    /// hidden. fps is the measured draw rate.
    /// </summary>
    public class DebugComponent : Component, GraphicsModule.Drawable2D
    {
        static DebugComponent instance;
        public static float fps;

        SpriteFont font;

        public static DebugComponent Get
        {
            get { return instance ?? (instance = new DebugComponent()); }
        }

        public string DevelopmentText { get; set; }

        public bool IsHidden { get; set; }

        /// <summary>
        /// Starts hidden with empty text, so Draw returns early until a caller sets both.
        /// </summary>
        DebugComponent()
            : base(null)
        {
            DevelopmentText = "";
            IsHidden = true;
        }

        public void Draw(Vector2 screenOffset)
        {
            if (IsHidden || string.IsNullOrEmpty(DevelopmentText))
            {
                return;
            }
            // Loaded on the first visible draw, so a hidden overlay never loads the font.
            if (font == null)
            {
                font = IndieGame.Get.Content.Load<SpriteFont>("fonts/font");
                // Characters missing from the font are drawn as '?' instead of making DrawString
                // throw.
                font.DefaultCharacter = '?';
            }
            SpriteBatch spriteBatch = GraphicsModule.Get.SpriteBatch;
            // Opens its own batch, so Draw must not run while the shared SpriteBatch already has a
            // batch begun.
            spriteBatch.Begin();
            spriteBatch.DrawString(font, DevelopmentText, new Vector2(10, 10) + screenOffset, Color.White);
            spriteBatch.End();
        }
    }
}
