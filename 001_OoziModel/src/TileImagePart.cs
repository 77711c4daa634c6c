/*
 * Part of a tile image: a part id, four texture coordinates that Tile.createVertexs uses, and an
 * image index.
 */
using Microsoft.Xna.Framework;

namespace Oozi.Model
{
    public struct TileImagePart
    {
        public int partId;
        public Vector2 point0;
        public Vector2 point1;
        public Vector2 point2;
        public Vector2 point3;
        public int image;
    }
}
