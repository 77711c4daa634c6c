using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace IndieEngine.Components.D2
{
    /// <summary>
    /// A texture region drawn stretched over Size. Size follows the region's pixel size whenever
    /// the texture or the region changes; setting Size afterwards stretches the region.
    /// It is a group, so other elements can be placed inside it.
    /// </summary>
    public class D2Image : D2Group
    {
        Texture2D image;
        Vector2 uvTopLeft = Vector2.Zero;
        Vector2 uvBottomRight = Vector2.One;
        Rectangle source;

        public D2Image(D2Group parent)
            : base(parent)
        {
        }

        public D2Image(D2Group parent, Texture2D texture)
            : base(parent)
        {
            Image = texture;
        }

        public Texture2D Image
        {
            get { return image; }
            set { image = value; UpdateSource(); }
        }

        /// <summary>Texture coordinates (0..1) of the region's top-left and bottom-right corners.</summary>
        public void SetTextureCoords(Vector2 topLeft, Vector2 bottomRight)
        {
            uvTopLeft = topLeft;
            uvBottomRight = bottomRight;
            UpdateSource();
        }

        void UpdateSource()
        {
            if (image == null)
                return;
            int x = (int)Math.Round(uvTopLeft.X * image.Width);
            int y = (int)Math.Round(uvTopLeft.Y * image.Height);
            source = new Rectangle(x, y, (int)Math.Round(uvBottomRight.X * image.Width) - x, (int)Math.Round(uvBottomRight.Y * image.Height) - y);
            Size = new Vector2(source.Width, source.Height);
        }

        public override void Draw(Vector2 screenOffset)
        {
            if (isHiddenDrawValue)
                return;
            if (image != null && colorDrawValue.A > 0 && source.Width > 0 && source.Height > 0)
            {
                SpriteBatch spriteBatch = GraphicsModule.Get.SpriteBatch;
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
                spriteBatch.Draw(image, positionDrawValue + screenOffset, source, Tint(), 0, Vector2.Zero,
                    Size * scaleDrawValue / new Vector2(source.Width, source.Height), SpriteEffects.None, 0);
                spriteBatch.End();
            }
            base.Draw(screenOffset);
        }
    }
}
