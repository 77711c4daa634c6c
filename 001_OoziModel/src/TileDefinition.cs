/*
 * Describes a tile's image: id, part id, flip flags, image part and an init flag; getTexture
 * returns the part's image index.
 */
namespace Oozi.Model
{
    public struct TileDefinition
    {
        public long id;
        public string partId;
        public bool flipX;
        public bool flipY;
        public TileImagePart tileImagePart;
        public bool isInitialized;

        public int getTexture()
        {
            return tileImagePart.image;
        }
    }
}
