/*
 * Indexes IBox items in a uniform grid of cells laid over the X-Y plane, so area and box queries
 * only look at the cells they touch instead of at every item. An item is listed in every cell from
 * the cell of its box's min corner to the cell of its max corner. Removal and box queries
 * recompute those same cells, so remove must run while the item's world value and collision box
 * still match what add saw. Cell lists are created lazily and stay null until something lands in
 * them. Queries return every item listed in the touched cells, not only those whose boxes truly
 * overlap, so callers get candidates to test further.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Oozi.Model;

namespace Oozi
{
    public class BoxMap<T> where T : IBox
    {
        /// <summary>
        /// Per-cell item lists indexed [x][y]; a null entry means nothing was ever added to that
        /// cell.
        /// </summary>
        List<T>[][] map;
        /// <summary>
        /// Bounds of each cell, flat at Z = 0. Add, remove and box queries use them to test whether
        /// an item box fits inside the cell of its min corner.
        /// </summary>
        BoundingBox[][] box;

        private Vector2 mapSize;
        private Vector2 boxSize;

        private int sizeX;
        private int sizeY;

        public BoxMap(Vector2 mapSize, Vector2 boxSize)
        {
            this.mapSize = mapSize;
            this.boxSize = boxSize;
            // Cell counts per axis are one more than the whole number of cells that fit in
            // mapSize, so the far map edge still falls inside a cell; e.g. mapSize.X 1000 and
            // boxSize.X 300 give 3 + 1 = 4 columns covering 0 to 1200.
            sizeX = (int)(mapSize.X / boxSize.X) + 1;
            sizeY = (int)(mapSize.Y / boxSize.Y) + 1;
            initBoxMap();
        }

        public void add(T item)
        {
            // The item's box comes from Utils.moveBoundingBox applied to its collision box and
            // world value, computed the same way in remove and findItems(IBox), which is what lets
            // them reach the same cells.
            BoundingBox itemBox = Utils.moveBoundingBox(item.collisionBox.boundingBox, item.world);

            Microsoft.Xna.Framework.Point location = locateBox(itemBox.Min);

            // The item is always listed in the cell of its min corner first.
            add(location, item);

            //sprawdzenie czy przedmiot zawiera sie tylko w jednym sektorze  
            switch (box[location.X][location.Y].Contains(itemBox))
            {
                // XNA reports Contains only when the item box lies inside the cell on all three
                // axes; since the cell spans Z 0 to 0, that needs an item box with zero Z extent
                // at 0. Any other item takes the range path below, which also covers a single-cell
                // item because its min and max then map to the same cell.
                case ContainmentType.Contains:  //o ile zawiera sie w jednym sektorze to dopisac go tylko
                    break;

                case ContainmentType.Disjoint:
                case ContainmentType.Intersects: //jezeli rozkłada się na kilka sektorów to obługa przedmiotu nastepuje poprzez obsluge kilku przedmiotow
                    // Every cell from the min corner's cell to the max corner's cell inclusive is
                    // filled; e.g. with 300-wide cells, an X span from 250 to 320 covers columns 0
                    // and 1. The Contains check keeps the min cell, already filled above, from
                    // getting a second copy.
                    Microsoft.Xna.Framework.Point pointMax = locateBox(itemBox.Max);

                    for (int i = location.X; i <= pointMax.X; i++)
                    {
                        for (int j = location.Y; j <= pointMax.Y; j++)
                        {
                            if (map[i][j] == null)
                            {
                                map[i][j] = new List<T>();
                            }

                            if (!map[i][j].Contains(item))
                            {
                                map[i][j].Add(item);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Collects every item in the cells touched by the rectangle from startArea to endArea; the
        /// dictionary acts as a set, so an item spanning several cells is returned once.
        /// </summary>
        public List<T> findItems(Vector2 startArea, Vector2 endArea)
        {
            Dictionary<T, object> itemDictionary = new Dictionary<T, object>();
            findItems(startArea, endArea, itemDictionary);
            return itemDictionary.Keys.ToList();
        }

        /// <summary>
        /// Same as the Vector2 form; the Z of both corners is ignored because locateBox keeps only
        /// X and Y.
        /// </summary>
        public List<T> findItems(Vector3 startArea, Vector3 endArea)
        {
            Dictionary<T, object> itemDictionary = new Dictionary<T, object>();
            findItems(startArea, endArea, itemDictionary);
            return itemDictionary.Keys.ToList();
        }

        /// <summary>
        /// Adds into a caller-supplied dictionary without clearing it, so several areas can be
        /// merged into one result. startArea must be the lower corner on both axes, otherwise the
        /// loops run zero times.
        /// </summary>
        public void findItems(Vector2 startArea, Vector2 endArea, Dictionary<T, Object> result)
        {
            Microsoft.Xna.Framework.Point start = locateBox(startArea);
            Microsoft.Xna.Framework.Point end = locateBox(endArea);

            for (int i = start.X; i <= end.X; i++)
            {
                for (int j = start.Y; j <= end.Y; j++)
                {
                    if (map[i][j] != null)
                    {
                        for (int k = 0; k < map[i][j].Count; k++)
                        {
                            // The indexer overwrites an existing key instead of throwing, so an
                            // item met again in another cell is harmless.
                            result[map[i][j][k]] = null;
                        }
                    }
                }
            }
        }

        public void findItems(Vector3 startArea, Vector3 endArea, Dictionary<T, Object> result)
        {
            Microsoft.Xna.Framework.Point start = locateBox(startArea);
            Microsoft.Xna.Framework.Point end = locateBox(endArea);

            for (int i = start.X; i <= end.X; i++)
            {
                for (int j = start.Y; j <= end.Y; j++)
                {
                    if (map[i][j] != null)
                    {
                        for (int k = 0; k < map[i][j].Count; k++)
                        {
                            if (!result.ContainsKey(map[i][j][k]))
                            {
                                result[map[i][j][k]] = null;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shared buffer returned by the two findItems(IBox...) overloads below. Each call clears
        /// and refills it, so a caller must copy the list before the next query if it needs to keep
        /// the results.
        /// </summary>
        List<T> resultList = new List<T>();

        public List<T> findItems(IBox item, Vector3 translation)
        {
            findItems(item, resultList, translation);
            return resultList;
        }

        public List<T> findItems(IBox item)
        {
            findItems(item, resultList, Vector3.Zero);
            return resultList;
        }

        /// <summary>
        /// Clears result first, then lists the items in the cells the item's box would cover if its
        /// world value were offset by translation, so a move can be probed before it is made. The
        /// cell choice mirrors add.
        /// </summary>
        public void findItems(IBox item, List<T> result, Vector3 translation)
        {
            result.Clear();

            BoundingBox itemBox = Utils.moveBoundingBox(item.collisionBox.boundingBox, item.world + translation);

            Microsoft.Xna.Framework.Point location = locateBox(itemBox.Min);

            switch (box[location.X][location.Y].Contains(itemBox))
            {
                // Reading this one cell is enough, because add listed every item overlapping it
                // here, whether it fits in one cell or spans several.
                case ContainmentType.Contains:
                    List<T> resultList = map[location.X][location.Y];

                    if (resultList != null)
                    {
                        for (int i = 0; i < resultList.Count; i++)
                        {
                            // List.Contains is a linear scan, so removing duplicates costs more as
                            // the result grows.
                            if (!result.Contains(resultList[i]))
                            {
                                result.Add(resultList[i]);
                            }
                        }
                    }
                    break;

                case ContainmentType.Disjoint:
                case ContainmentType.Intersects:
                    Microsoft.Xna.Framework.Point pointMax = locateBox(itemBox.Max);

                    for (int i = location.X; i <= pointMax.X; i++)
                    {
                        for (int j = location.Y; j <= pointMax.Y; j++)
                        {
                            List<T> resultList2 = map[i][j];
                            if (resultList2 != null)
                            {
                                for (int k = 0; k < resultList2.Count; k++)
                                {
                                    if (!result.Contains(resultList2[k]))
                                    {
                                        result.Add(resultList2[k]);
                                    }
                                }
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Must be given the same world value and collision box the item had when it was added; if
        /// it has moved since, the cells computed here differ and the old entries stay in their
        /// cells. Removing an item that is not listed does nothing.
        /// </summary>
        public void remove(T item)
        {
            BoundingBox itemBox = Utils.moveBoundingBox(item.collisionBox.boundingBox, item.world);

            Microsoft.Xna.Framework.Point location = locateBox(itemBox.Min);

            switch (box[location.X][location.Y].Contains(itemBox))
            {
                case ContainmentType.Contains: //jeżeli obiekt zawiera sie w sektorze to usuwa go wprost
                    if (map[location.X][location.Y] != null)
                    {
                        map[location.X][location.Y].Remove(item);
                    }
                    break;

                case ContainmentType.Disjoint:
                case ContainmentType.Intersects: //jezeli rozkłada sie na kilka sektorów to wykonujemy usuwanie dla kilka obiektów rozciągających sie na kilka sektorów
                    Microsoft.Xna.Framework.Point pointMax = locateBox(itemBox.Max);

                    for (int i = location.X; i <= pointMax.X; i++)
                    {
                        for (int j = location.Y; j <= pointMax.Y; j++)
                        {
                            if (map[i][j] != null)
                            {
                                map[i][j].Remove(item);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Lazily creates the cell list and skips the add when the item is already listed, so
        /// calling add again for the same item creates no duplicate.
        /// </summary>
        private void add(Microsoft.Xna.Framework.Point location, T item)
        {
            if (map[location.X][location.Y] == null)
            {
                map[location.X][location.Y] = new List<T>();
            }

            if (!map[location.X][location.Y].Contains(item))
            {
                map[location.X][location.Y].Add(item);
            }
        }

        private Microsoft.Xna.Framework.Point locateBox(Vector3 position)
        {
            return locateBox(new Vector2(position.X, position.Y));
        }

        /// <summary>
        /// Maps a position to a cell by truncating division, then clamps to the grid, so points
        /// outside the map land in edge cells; e.g. X -50 with width 300 truncates to 0, and X 5000
        /// with 4 columns clamps to 3.
        /// </summary>
        private Microsoft.Xna.Framework.Point locateBox(Vector2 position)
        {
            int x = (int)(position.X / boxSize.X);
            int y = (int)(position.Y / boxSize.Y);

            x = MathHelper.Clamp(x, 0, sizeX - 1);
            y = MathHelper.Clamp(y, 0, sizeY - 1);

            return new Microsoft.Xna.Framework.Point(x, y);
        }

        /// <summary>
        /// Builds the jagged grid. Each cell box spans [i*w, (i+1)*w] by [j*h, (j+1)*h] with zero
        /// depth at Z = 0, and the last row and column reach past mapSize.
        /// </summary>
        private void initBoxMap()
        {
            map = new List<T>[sizeX][];
            box = new BoundingBox[sizeX][];

            for (int i = 0; i < sizeX; i++)
            {
                map[i] = new List<T>[sizeY];
                box[i] = new BoundingBox[sizeY];

                for (int j = 0; j < sizeY; j++)
                {
                    Vector3 min = new Vector3(i * boxSize.X, j * boxSize.Y, 0);
                    Vector3 max = new Vector3((i + 1) * boxSize.X, (j + 1) * boxSize.Y, 0);
                    box[i][j] = new BoundingBox(min, max);
                }
            }
        }
    }
}
