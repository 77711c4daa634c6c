/*
 * Maps tile ids to their definitions and attaches textures to those definitions lazily, on first
 * lookup. init must run first, since lookups need the content manager and the level's FixPath. A
 * texture's path comes from textures, keyed by the leading number of the definition's partId. Each
 * loaded texture is kept once in texturesList, and the definition records its 1-based position
 * there.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Oozi.Model;

namespace Oozi.Model
{
    public class TileManager
    {
        public Dictionary<long, TileDefinition> tiles = new Dictionary<long, TileDefinition>();

        public Dictionary<int, TileImagePart> parts = new Dictionary<int, TileImagePart>();

        public Dictionary<long, string> textures = new Dictionary<long, string>();

        /// <summary>
        /// Rebuilt at run time rather than serialized. A definition's image value is its position
        /// here plus one, so 0 means no texture has been attached yet.
        /// </summary>
        [ContentSerializerIgnore]
        public List<Texture2D> texturesList = new List<Texture2D>();

        private ContentManager contentManager;

        private ILevel level;

        public void init(ContentManager contentManager, ILevel level)
        {
            this.contentManager = contentManager;
            this.level = level;
        }

        /// <summary>
        /// Only definitions not yet flagged as initialized are replaced and get their vertices
        /// built. Others come back unchanged.
        /// </summary>
        public Tile initializeTile(Tile tile)
        {
            if (!tile.definition.isInitialized)
            {
                tile.definition = findTileDefinition(tile.tileId);
                tile.createVertexs();
            }
            return tile;
        }

        public TileDefinition findTileDefinition(long tileId)
        {
            TileDefinition def = new TileDefinition();
            if (tiles.TryGetValue(tileId, out def))
            {
                if (def.tileImagePart.image == 0)
                {
                    string path;
                    if (textures.TryGetValue(getImageId(def.partId), out path))
                    {
                        path = level.FixPath(path);
                        Texture2D texture = contentManager.Load<Texture2D>(path);
                        // IndexOf gives -1 for a texture not in the list, making id 0. After
                        // adding a third texture, for example, id becomes 3.
                        int id = texturesList.IndexOf(texture) + 1;
                        if (id == 0)
                        {
                            texturesList.Add(texture);
                            id = texturesList.Count - 1 + 1;
                        }
                        def.tileImagePart.image = id;
                    }
                    else
                    {
                        System.Console.WriteLine("Unable to find texture for id " + getImageId(def.partId));
                    }
                }
                return def;
            }
            else
            {
                // An unknown tile id yields a fresh default definition and loads no texture.
                return new TileDefinition();
            }
        }

        /// <summary>
        /// "12|3" gives 12. A non-numeric first segment throws.
        /// </summary>
        private long getImageId(string input)
        {
            string[] array = input.Split(new char[] { '|' });
            return long.Parse(array[0]);
        }
    }
}
