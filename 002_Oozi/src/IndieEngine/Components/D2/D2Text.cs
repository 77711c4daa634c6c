using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace IndieEngine.Components.D2
{
    /// <summary>
    /// A line of text in a SpriteFont from "fonts/". The glyphs are aligned inside the element's
    /// Size (zero by default, so the alignment is around the element's position). After changing
    /// Text, call ProcessText to lay it out again.
    /// </summary>
    public class D2Text : D2Element
    {
        SpriteFont font;
        string processedText = "";
        Vector2 textSize;

        public StringBuilder Text { get; private set; }
        public float FontSize { get; set; }
        public HorizontalAlignmentType TextHorizontalAlignment { get; set; }
        public VerticalAlignmentType TextVerticalAlignment { get; set; }
        /// <summary>Vertical stretch of the glyphs (letterboxing correction).</summary>
        public float yScale = 1;

        public D2Text(D2Group parent)
            : base(parent)
        {
            Text = new StringBuilder();
            FontSize = 1;
        }

        public void SetFont(string name)
        {
            font = IndieGame.Get.Content.Load<SpriteFont>("fonts/" + name);
            ProcessText();
        }

        public void SetText(string text)
        {
            Text.Clear();
            Text.Append(text);
            ProcessText();
        }

        public void ProcessText()
        {
            processedText = Text.ToString();
            textSize = font != null ? font.MeasureString(processedText) : Vector2.Zero;
        }

        public override void Draw(Vector2 screenOffset)
        {
            if (isHiddenDrawValue || font == null || colorDrawValue.A == 0 || processedText.Length == 0)
                return;
            Vector2 scale = new Vector2(FontSize, FontSize * yScale) * scaleDrawValue;
            Vector2 offset = Align(Size * scaleDrawValue, textSize * scale, TextHorizontalAlignment, TextVerticalAlignment);
            SpriteBatch spriteBatch = GraphicsModule.Get.SpriteBatch;
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            spriteBatch.DrawString(font, processedText, positionDrawValue + offset + screenOffset, Tint(), 0, Vector2.Zero, scale, SpriteEffects.None, 0);
            spriteBatch.End();
        }
    }
}
