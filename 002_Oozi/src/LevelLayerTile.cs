/*
 * Keeps one layer of static tiles and buckets them into a grid of 100 by 100 cells when the layer
 * is built. Each update collects the tiles whose cells fall inside the camera view, and drawing
 * turns them into textured triangles batched per tile texture. Loading reads the animated tile
 * sequences, whose frames replace matching tiles while drawing. On layers whose name starts with
 * "Tiles_Lava_", loading also ties groups of tiles to scripted water regions, which UpdateLayer
 * advances, re-registers with the collision manager and uses to shift their tiles. The constructor
 * builds the grid, and UpdateLayer fills the visible list that DrawLayer and FindTilesAroundPlayer
 * read.
 */
using System;
using System.Collections.Generic;
using IndieEngine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Oozi.Model;
using System.IO;
using System.Globalization;

namespace Oozi
{
    public class LevelLayerTile : LevelLayerAbstract, IStatistic
    {
        /// <summary>
        /// Each grid cell holds at most this many tile indices; initMap throws when a cell receives
        /// more.
        /// </summary>
        const int MaxTilesPerMapEntry = 10;
        /// <summary>
        /// Ints per cell in map: slot 0 is the tile count and slots 1 to 10 are indices into
        /// layer.items.
        /// </summary>
        const int EntrySize = 11;

        /// <summary>
        /// When true, findTileOnView skips the grid and puts every tile of the layer into the
        /// visible list.
        /// </summary>
        public bool DrawAllTiles
        {
            get;
            set;
        }

        /// <summary>
        /// Shift of the whole layer: it is subtracted from the camera bounds when choosing cells
        /// and applied as the world matrix when drawing.
        /// </summary>
        public Vector3 TilesOffset
        {
            get;
            set;
        }

        //layerData
        public Layer<Tile> layer;

        /// <summary>
        /// Flat grid of cells, each EntrySize ints long, addressed through mapEntryAddress and
        /// filled by initMap.
        /// </summary>
        private int[] map;

        // Tiles BoundingBox
        // All tiles are containted in the Map
        private BoundingBox[][] box;

        // Number of boxes in the map
        private int sizeX;
        private int sizeY;

        /// <summary>
        /// Cell width and height in world units, set to 100 by the constructor.
        /// </summary>
        private int boxSizeX;
        private int boxSizeY;

        public Layer<Tile> Layer
        {
            get
            {
                return layer;
            }
        }

        /// <summary>
        /// Row-major offset of a cell's count slot; with sizeX 30, cell (2, 1) starts at (30 * 1 +
        /// 2) * 11 = 352.
        /// </summary>
        private int mapEntryAddress(int x, int y)
        {
            return (sizeX * y + x) * EntrySize;
        }

        /// <summary>
        /// Sizes the grid from the full level size plus 10 spare cells on each axis, then fills it;
        /// a level 2000 wide gives 2000 / 100 + 10 = 30 columns.
        /// </summary>
        public LevelLayerTile(Level level, Layer<Tile> layer)
            : base(level, layer.name)
        {
            this.layer = layer;

            Vector2 levelsize = level.getLevelSize()[(int)LevelSize.FULL_SIZE];
            boxSizeX = 100;
            boxSizeY = 100;
            sizeX = (int)levelsize.X / boxSizeX + MaxTilesPerMapEntry;
            sizeY = (int)levelsize.Y / boxSizeY + MaxTilesPerMapEntry;

            initMap();
        }

        /// <summary>
        /// Reads animatedTiles.txt, where each line lists tile ids separated by single spaces.
        /// Every id must parse as a long, and each line becomes one sequence whose first tile is
        /// the one matched while drawing.
        /// </summary>
        protected override void LoadContentLayer()
        {
            basicEffect = level.basicEffect;

            StreamReader sr;
            sr = new StreamReader(TheGame.Get.FixPath("Content/animatedTiles.txt"));
            string entryTiles;
            List<Tile> arr;
            string[] posTiles;
            long id;
            Tile t;
            MovingWater m;
            int i, j;
            while (!sr.EndOfStream)
            {
                entryTiles = sr.ReadLine();
                posTiles = entryTiles.Split(' ');
                if (posTiles.Length > 0)
                {
                    arr = new List<Tile>();
                    foreach (string posTile in posTiles)
                    {
                        id = long.Parse(posTile, CultureInfo.InvariantCulture.NumberFormat);
                        // Frames are built at 100 by 100 and then given their vertices and
                        // definition by the tile manager.
                        t = new Tile(id, 0, 0, 100, 100);
                        t = Level.Get.tileManager.initializeTile(t);
                        arr.Add(t);
                    }
                    animatedTiles.Add(arr);
                }
            }

            // Only lava layers get moving tiles. Their starting positions are stored so that later
            // shifts are measured from the origin instead of being added up frame after frame.
            isMovingTilesLayer = name.StartsWith("Tiles_Lava_");
            if (isMovingTilesLayer)
            {
                for (i = 0; i < layer.items.Count; i++)
                {
                    initialTilesWorlds.Add(layer.items[i].world);
                    tileAddedInUpdate.Add(0);
                }

                // Each water region whose script contains the sequence start marker gets its own
                // sequence engine, built over a MovingWater paired with that region.
                foreach (IRegion r in level.getLevelDefinition().regionLayer.items)
                {
                    if (r is RegionWater)
                    {
                        RegionWater water = r as RegionWater;
                        if (water.script != null && water.script.Contains(SequenceEngine.SEQ_START))
                        {
                            m = new MovingWater();
                            m.regionWater = water;
                            SequenceEngine seqEngine = new SequenceEngine(m, water.script, level);
                            m.seqEngine = seqEngine;
                            movingWaterList.Add(m);
                            int DELTA = 200;
                            for (j = 0; j < layer.items.Count; j++)
                            {
                                // A tile follows the region when its position lies inside the
                                // region's box grown by 200 on every side; with the region at X
                                // 1000 and box Max.X 300, tiles with X from 800 to 1500 qualify.
                                if (layer.items[j].world.X >= water.world.X - DELTA &&
                                    layer.items[j].world.Y >= water.world.Y - DELTA &&
                                    layer.items[j].world.X <= water.world.X + water.collisionBox.boundingBox.Max.X + DELTA &&
                                    layer.items[j].world.Y <= water.world.Y + water.collisionBox.boundingBox.Max.Y + DELTA)
                                {
                                    m.affectedTiles.Add(j);
                                }
                            }
                        }
                    }
                }
            }

            IsWaterLayer();
        }

        // Optimalizated
        private List<Tile> tilesToDisplay = new List<Tile>(1000);

        private List<Tile> tilesAroundPlayer = new List<Tile>(150);

        /// <summary>
        /// Moving-water groups built at load; this list stays empty unless the layer is a lava
        /// layer.
        /// </summary>
        private List<MovingWater> movingWaterList = new List<MovingWater>();
        /// <summary>
        /// Starting position of each tile, indexed like layer.items.
        /// </summary>
        private List<Vector3> initialTilesWorlds = new List<Vector3>();
        /// <summary>
        /// For each tile, the update counter of the last update that found it on view; written only
        /// on lava layers.
        /// </summary>
        private List<int> tileAddedInUpdate = new List<int>();

        /// <summary>
        /// The offset applied to the paired region and its tiles is world minus startPosition.
        /// </summary>
        private class MovingWater : ISequence
        {
            public SequenceEngine seqEngine;
            public Vector3 startPosition { get; set; }
            public Vector3 world { get; set; }
            public Vector2 translation { get; set; }
            public Direction direction { get; set; }
            public CollisionBox collisionBox { get; set; }
            public float forceJump { get; set; }
            public float forceGravity { get; set; }
            public float MOVE_SPEED { get; set; }
            public float FORCE_GRAVITY { get; set; }

            /// <summary>
            /// Indices into layer.items of the tiles that move with this region.
            /// </summary>
            public List<int> affectedTiles = new List<int>();
            public RegionWater regionWater;
        }

        /// <summary>
        /// True for the back and front layers of water, lava and acid, matched by exact name.
        /// </summary>
        public bool IsWaterLayer()
        {

            return name.Equals("Tiles_Water_Back") ||
                name.Equals("Tiles_Water_Front") ||
                name.Equals("Tiles_Lava_Back") ||
                name.Equals("Tiles_Lava_Front") ||
                name.Equals("Tiles_Acid_Back") ||
                name.Equals("Tiles_Acid_Front");
        }

        /// <summary>
        /// Rebuilds the visible list and records its size and the layer's size for getStatistic,
        /// then moves the lava tiles.
        /// </summary>
        protected override void UpdateLayer(GameTime gameTime)
        {
            tilesToDisplay.Clear();
            global = 0;
            local = 0;
            findTileOnView();
            global = layer.items.Count;
            local = tilesToDisplay.Count;

            IndieEngine.Profiler.start("LevelLayerTile.UpdateLayer.MovingTiles");
            if (isMovingTilesLayer)
            {
                BoundingBox viewBox = camera.SafeView;
                foreach (MovingWater m in movingWaterList)
                {
                    // Only groups whose region box, placed at the group's current world, meets the
                    // camera's safe view are advanced, so off-screen water stays still.
                    if (viewBox.Intersects(
                        Utils.moveBoundingBox(m.regionWater.collisionBox.boundingBox,
                        m.world.toVector2())))
                    {
                        m.seqEngine.update(level.timeUnit);
                        // The region is taken out of the collision map before its position changes
                        // and put back afterwards, at the group's world moved 25 units left.
                        level.collisionManager.removeCollisionFromRegionsBoxMap(m.regionWater);
                        m.regionWater.world = m.world + new Vector3(-25, 0, 0);
                        level.collisionManager.addCollisionToRegionsBoxMap(m.regionWater);

                        // Tiles are set from their saved starting positions plus the offset, so
                        // repeated updates do not accumulate; each tile is read, changed and
                        // written back into the list.
                        Vector3 Delta = m.world - m.startPosition;
                        foreach (int i in m.affectedTiles)
                        {
                            Tile t = layer.items[i];
                            t.world = initialTilesWorlds[i] + Delta;
                            layer.items[i] = t;
                        }     
                    }
                }
            }
            IndieEngine.Profiler.end("LevelLayerTile.UpdateLayer.MovingTiles");
        }

        // Optimalizated
        // Temporary array for vertices
        VertexPositionTexture[] tempVertices = new VertexPositionTexture[5000];

        /// <summary>
        /// Draws the visible tiles once per texture in the tile manager's list, binding each
        /// texture once per frame.
        /// </summary>
        protected override void DrawLayer(GameTime gameTime)
        {
            IndieEngine.Profiler.start("LevelLayerTile.DrawLayer()");

            // The shared animation frame advances once every three frame times; subtracting keeps
            // the leftover time instead of dropping it.
            currentTileAnimationTime += gameTime.ElapsedSeconds();
            if (currentTileAnimationTime > Configuration.FRAME_TIME * 3)
            {
                currentTileAnimationTime -= Configuration.FRAME_TIME * 3;
                currentTileAnimationFrame++;
            }

            GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            GraphicsDevice.BlendState = BlendState.AlphaBlend;

            for (int k = 0; k < Level.Get.tileManager.texturesList.Count; k++)
            {
                // Tiles number their textures from 1, so list entry k matches tiles whose
                // getTexture() returns k + 1.
                int x = 0;

                foreach (Tile tile in tilesToDisplay)
                {
                    // Each tile is drawn as two triangles, which takes six vertices.
                    if (tile.getTexture() - 1 == k)
                        x += 6;
                }

                if (x != 0)
                {
                    // The buffer only grows. It starts at 5000 vertices, which is about 833 tiles
                    // of one texture.
                    if (tempVertices.Length < x)
                    {
                        tempVertices = new VertexPositionTexture[x];
                    }

                    IndieEngine.Profiler.start("LevelLayerTile.DrawLayer.PreparingTileVertices()");

                    int i = 0;
                    foreach (Tile tile in tilesToDisplay)
                    {
                        Tile t = tile;
                        // A tile whose definition id starts an animated sequence is replaced by
                        // that sequence's current frame; with four frames and frame counter 10,
                        // frame 10 % 4 = 2 is used. The frame supplies vertices and texture
                        // coordinates, but the position stays that of the placed tile.
                        for (int j = 0; j < animatedTiles.Count; j++)
                        {
                            if (t.definition.id == animatedTiles[j][0].definition.id)
                            {
                                int c = animatedTiles[j].Count;
                                t = animatedTiles[j][currentTileAnimationFrame % c];
                            }
                        }
                        Vector3 NewTileWorld = tile.world;
                        // Positions are written on every draw, because tempVertices is shared
                        // by all textures of the layer.
                        if (tile.getTexture() - 1 == k)
                        {
                            tempVertices[i++] = new VertexPositionTexture(t.vertex0.Position + NewTileWorld, t.vertex0.TextureCoordinate);
                            tempVertices[i++] = new VertexPositionTexture(t.vertex1.Position + NewTileWorld, t.vertex1.TextureCoordinate);
                            tempVertices[i++] = new VertexPositionTexture(t.vertex2.Position + NewTileWorld, t.vertex2.TextureCoordinate);
                            tempVertices[i++] = new VertexPositionTexture(t.vertex3.Position + NewTileWorld, t.vertex3.TextureCoordinate);
                            tempVertices[i++] = new VertexPositionTexture(t.vertex4.Position + NewTileWorld, t.vertex4.TextureCoordinate);
                            tempVertices[i++] = new VertexPositionTexture(t.vertex5.Position + NewTileWorld, t.vertex5.TextureCoordinate);
                        }
                    }

                    IndieEngine.Profiler.end("LevelLayerTile.DrawLayer.PreparingTileVertices()");

                    // TilesOffset is applied here as a translation, matching the offset removed
                    // during culling.
                    basicEffect.World = Matrix.CreateTranslation(TilesOffset);
                    basicEffect.View = camera.getViewMatrix();
                    basicEffect.Projection = camera.getProjectionMatrix();
                    basicEffect.TextureEnabled = true;
                    basicEffect.VertexColorEnabled = false;
                    basicEffect.Texture = Level.Get.tileManager.texturesList[k];

                    foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes)
                    {
                        pass.Apply();

                        // The primitive count is in triangles: x vertices / 3.
                        GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, tempVertices, 0, x / 3);
                    }
                }
            }

            IndieEngine.Profiler.end("LevelLayerTile.DrawLayer()");
        }

        //-------------------- local methods --------------

        // Create a map of tiles
        private void initMap()
        {
            Configuration.logTime("TileLayer-initMap-" + name);
            // The array has room for (sizeX + 1) * (sizeY + 10) cells, more than the sizeX by
            // sizeY cells that are addressed.
            map = new int[(sizeX + 1) * (sizeY + MaxTilesPerMapEntry) * EntrySize];
            box = new BoundingBox[sizeX][];
            for (int i = 0; i < sizeX; i++)
            {
                box[i] = new BoundingBox[sizeY];
                for (int j = 0; j < sizeY; j++)
                {
                    map[mapEntryAddress(i, j)] = 0;
                    // Each cell's box spans its 100 by 100 square at z 0.
                    box[i][j] = new BoundingBox(new Vector3(i * boxSizeX, j * boxSizeY, 0),
                        new Vector3((i + 1) * boxSizeX, (j + 1) * boxSizeY, 0));
                }
            }

            for (int i = 0; i < layer.items.Count; i++)
            {
                // Locate in map - go through collision point
                Point p = locateBox(layer.items[i].point0 + layer.items[i].world);

                // Tiles whose definition is not yet initialized are passed through the tile
                // manager and written back before they are counted.
                if (!layer.items[i].definition.isInitialized)
                {
                    layer.items[i] = level.tileManager.initializeTile(layer.items[i]);
                }

                // The cell's count is raised and the tile index goes into the slot that count
                // names, so the first tile of a cell sits at offset 1.
                int itemsCount = map[mapEntryAddress(p.X, p.Y)];
                itemsCount++; // count of tiles in map[]
                map[mapEntryAddress(p.X, p.Y)] = itemsCount;
                map[mapEntryAddress(p.X, p.Y) + itemsCount] = i;

                if (itemsCount > MaxTilesPerMapEntry)
                {
                    throw new Exception("itemsCount > MaxTilesPerMapEntry");
                }
            }
            Configuration.logTimeMessage("TileLayer-initMap-" + name, "Initialized tile map " + name);
        }

        // Locate a 2D box for a position in the game
        private Point locateBox(Vector3 position)
        {
            return locateBox(new Vector2(position.X, position.Y));
        }

        private Point locateBox(Vector2 position)
        {
            // Truncating division, so position 250 falls in cell 2.
            int x = (int)(position.X / boxSizeX);
            int y = (int)(position.Y / boxSizeY);

            return new Point(x, y);
        }
        
        // Optimalizated
        bool isMovingTilesLayer;

        /// <summary>
        /// Fills tilesToDisplay from the grid cells that the camera view covers.
        /// </summary>
        private void findTileOnView()
        {
            tilesToDisplay.Clear();

            if (DrawAllTiles)
            {
                if (tilesToDisplay.Count == 0)
                {
                    foreach (Tile t in layer.items)
                    {
                        tilesToDisplay.Add(t);
                    }
                }
                return;
            }

            // The cell range comes from the view corners with the layer offset removed, and the
            // end cell is excluded; a view from X 250 to 1530 with no offset visits columns 2 to
            // 14.
            int startPointX = (int)(camera.getViewStart().X - TilesOffset.X) / boxSizeX;
            int startPointY = (int)(camera.getViewStart().Y - TilesOffset.Y) / boxSizeY;
            int endPointX = (int)(camera.getViewEnd().X - TilesOffset.X) / boxSizeX;
            int endPointY = (int)(camera.getViewEnd().Y - TilesOffset.Y) / boxSizeY;

            // Starts below zero are raised to the first cell.
            if (startPointX < 0)
                startPointX = 0;
            if (startPointY < 0)
                startPointY = 0;

            int gameCyclreCount = TheGame.Get.UpdateCounter;

            for (int x = startPointX; x < endPointX; x++)
            {
                for (int y = startPointY; y < endPointY; y++)
                {
                    // Columns or rows beyond the grid read the last column or row.
                    int x_cor = x < sizeX ? x : sizeX - 1;
                    int y_cor = y < sizeY ? y : sizeY - 1;

                    int addr = mapEntryAddress(x_cor, y_cor);
                    int tileCount = map[addr];

                    for (int i = 0; i < tileCount; i++)
                    {
                        // The slots after the count hold the tile indices.
                        int popUp = map[addr + 1 + i];
                        tilesToDisplay.Add(layer.items[popUp]);
                        if (isMovingTilesLayer)
                        {
                            tileAddedInUpdate[popUp] = gameCyclreCount;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the visible list itself, which the next UpdateLayer clears and refills.
        /// </summary>
        public List<Tile> FindTilesAroundPlayer()
        {
            return tilesToDisplay;
        }

        // Animated tiles
        private List<List<Tile>> animatedTiles = new List<List<Tile>>();
        /// <summary>
        /// Time in seconds since the last frame step.
        /// </summary>
        float currentTileAnimationTime;
        /// <summary>
        /// Grows without reset; DrawLayer takes it modulo each sequence's length.
        /// </summary>
        int currentTileAnimationFrame;

        #region IStatistic Members
        /// <summary>
        /// Formats as name[visible from total], for example Tiles_Back[120 from 3400].
        /// </summary>
        public string getStatistic()
        {
            return String.Format("{0}[{1} from {2}]", name, local, global);
        }
        #endregion
    }
}
