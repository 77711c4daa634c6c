/*
 * A map tile with its grid position, four corner points, and the six textured vertices that draw
 * it as two triangles. createVertexs must run after definition.tileImagePart is filled in, since
 * the constructor leaves a default definition and blank vertices.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Oozi.Model
{
    public struct Tile
    {
        public long tileId;
        public Vector3 world;

        public int x;
        public int y;
        // Vertexs position
        public Vector3 point0;
        public Vector3 point1;
        public Vector3 point2;
        public Vector3 point3;

        public TileDefinition definition;
        public VertexPositionTexture vertex0, vertex1, vertex2, vertex3, vertex4, vertex5;

        public Tile(long tileId, int x, int y, int width, int height)
        {
            this.tileId = tileId;
            this.x = x;
            this.y = y;
            this.world = new Vector3(x, y, 0);
            // Corners are built from (0, 0) and the size, not from x and y, so the tile's
            // placement is held only in world.
            Utils.createPoitnsFromPointAndSize3(0, 0, width, height, out point0, out point1, out point2, out point3);

            this.definition = new TileDefinition();
            vertex0 = vertex1 = vertex2 = vertex3 = vertex4 = vertex5 = new VertexPositionTexture();
        }

        public int getTexture()
        {
            return definition.getTexture();
        }

        public void createVertexs()
        {
            // Two triangles, 0-1-2 and 2-3-0, share corners 0 and 2; each vertex pairs a corner
            // with the matching texture coordinate of the image part.
            vertex0 = new VertexPositionTexture(point0, definition.tileImagePart.point0);
            vertex1 = new VertexPositionTexture(point1, definition.tileImagePart.point1);
            vertex2 = new VertexPositionTexture(point2, definition.tileImagePart.point2);
            vertex3 = new VertexPositionTexture(point2, definition.tileImagePart.point2);
            vertex4 = new VertexPositionTexture(point3, definition.tileImagePart.point3);
            vertex5 = new VertexPositionTexture(point0, definition.tileImagePart.point0);
        }
    }
}
