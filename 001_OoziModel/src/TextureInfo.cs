using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Oozi.Model;

namespace Oozi.Model
{
    /// <summary>
    /// Each Vector4 in items packs a rectangle: X and Z are its two horizontal bounds, Y and W its
    /// two vertical bounds. width and height are only stored here.
    /// </summary>
    public class TextureInfo
    {
        public int width;

        public int height;

        public Vector4[] items;

        public TextureInfo()
        {
        }

        /// <summary>
        /// The parameterless constructor leaves items null, so GetVertex needs items assigned
        /// first.
        /// </summary>
        public TextureInfo(int size)
        {
            items = new Vector4[size];
        }

        /// <summary>
        /// Corners come out in order (X,Y), (Z,Y), (Z,W), (X,W). Any vertexIndex other than 0, 1 or
        /// 2, negatives included, yields the fourth corner.
        /// </summary>
        public Vector2 GetVertex(int item, int vertexIndex)
        {
            if (vertexIndex == 0)
            {
                return new Vector2(items[item].X, items[item].Y);
            }
            else if (vertexIndex == 1)
            {
                return new Vector2(items[item].Z, items[item].Y);
            }
            else if (vertexIndex == 2)
            {
                return new Vector2(items[item].Z, items[item].W);
            }
            else
            {
                return new Vector2(items[item].X, items[item].W);
            }
        }
    }
}
