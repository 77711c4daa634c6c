/*
 * Static helpers shared by the model. They parse ';'- and ','-separated script and coordinate
 * text, parse enums, draw random values from one shared generator, build collision geometry for
 * regions, and read script and id values from XML nodes. initialize and changeCollisionBox both
 * turn a point list into a CollisionBox, expanding two points into a four-corner rectangle. They
 * then derive edges, centre, bounding box and axes in that order, since the axes are computed from
 * the edges. initialize also moves the points into local space relative to their minimum corner,
 * which it stores as the region's world position.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
namespace Oozi.Model
{
    public class Utils
    {
        /// <summary>
        /// A single generator feeds every random helper here, so all of them draw from one
        /// sequence.
        /// </summary>
        private static Random random = new Random();
        /// <summary>
        /// Rotates (x, y) to (y, -x) and scales it to unit length: an edge (3, 0) gives (0, -1).
        /// </summary>
        public static Vector2 getNormal(Vector2 vector)
        {
            Vector2 normal = new Vector2(vector.Y, -vector.X);
            normal.Normalize();
            return normal;
           }

        /// <summary>
        /// Casting truncates toward zero: (2.7, -1.5) becomes (2, -1).
        /// </summary>
        public static Vector2 getIntVector(Vector2 vector)
        {
            return new Vector2((int)vector.X, (int)vector.Y);
        }

        /// <summary>
        /// "1,2;3,4" gives [1, 2, 3, 4]. Every ';' segment needs two integers, so a trailing ';'
        /// leaves an empty segment and int.Parse throws.
        /// </summary>
        public static int[] parseString(string input)
        {
            string[] chartotle = input.Split(new char[] { ';' });
            List<int> array = new List<int>();
            foreach (string charcount in chartotle)
            {
                string[] characters = charcount.Split(new char[] { ',' });
                array.Add(int.Parse(characters[0]));
                array.Add(int.Parse(characters[1]));
            }
            return array.ToArray();
        }

        /// <summary>
        /// Case is ignored, so "topsolid" parses. A name not in RegionType makes Enum.Parse throw
        /// ArgumentException.
        /// </summary>
        public static Oozi.Model.RegionType parseRegionType(string input)
        {
            object obj = Enum.Parse(typeof(RegionType), input, true);
            if (obj == null)
            {
                return Oozi.Model.RegionType.Unknown;
            }
            else
            {
                return (RegionType)obj;
            }
        }

        /// <summary>
        /// Same as parseRegionType, for CollisionType names.
        /// </summary>
        public static Oozi.Model.CollisionType parseCollisionType(string input)
        {
            object obj = Enum.Parse(typeof(CollisionType), input, true);
            if (obj == null)
            {
                return Oozi.Model.CollisionType.Unknown;
            }
            else
            {
                return (CollisionType)obj;
            }
        }

        /// <summary>
        /// "random" in any case picks a side at random: Next(2) returning 1 gives Left, and 0 gives
        /// Right. Any other text is parsed as a Direction name, ignoring case, and a null input
        /// throws on ToLower.
        /// </summary>
        public static Oozi.Model.Direction parseDirectionByX(string input)
        {
            if ("random".Equals(input.ToLower()))
            {
                if (random.Next(2) == 1)
                {
                    return Direction.Left;
                }
                else
                {
                    return Direction.Right;
                }
            }
            else
            {
                object obj = Enum.Parse(typeof(Direction), input, true);
                if (obj == null)
                {
                    return Oozi.Model.Direction.Left;
                }
                else
                {
                    return (Direction)obj;
                }
            }
        }

        /// <summary>
        /// Any value containing "true" in any case counts, so "TRUE" gives true.
        /// </summary>
        public static bool parseStartFrameRandom(string input)
        {
            return input.ToLower().Contains("true");
        }

        /// <summary>
        /// Returns a time in the range [0, totalAnimationTime).
        /// </summary>
        public static float getRandomStartFrame(float totalAnimationTime)
        {
            return totalAnimationTime * (float)random.NextDouble();
        }

        public static int getRandomInt(int range)
        {
            return random.Next(range);
        }

        /// <summary>
        /// X is drawn from [0, Max.X) and Y from [0, Max.Y), after truncation to int. The range
        /// starts at 0, not at the box's Min, and Z is always 0.
        /// </summary>
        public static Vector3 getRandomVector3FromRegion(Region region)
        {
            return new Vector3(random.Next((int)region.collisionBox.boundingBox.Max.X), random.Next((int)region.collisionBox.boundingBox.Max.Y), 0);
        }

        public static Vector3 getRandomVector3FromBoundingBox(BoundingBox box)
        {
            return new Vector3(random.Next((int)box.Max.X), random.Next((int)box.Max.Y), 0);
        }

        /// <summary>
        /// "10,20;30,40" gives [(10,20), (30,40)]. Coordinates must be integers.
        /// </summary>
        public static Vector2[] parseStringToVector2(string input)
        {
            string[] chartotle = input.Split(new char[] { ';' });
            List<Vector2> array = new List<Vector2>();
            foreach (string charcount in chartotle)
            {
                string[] characters = charcount.Split(new char[] { ',' });
                array.Add(new Vector2(int.Parse(characters[0]), int.Parse(characters[1])));
            }
            return array.ToArray();
        }

        /// <summary>
        /// Like parseStringToVector2, with Z set to 0.
        /// </summary>
        public static Vector3[] parseStringToVector3(string input)
        {
            string[] chartotle = input.Split(new char[] { ';' });
            List<Vector3> array = new List<Vector3>();
            foreach (string charcount in chartotle)
            {
                string[] characters = charcount.Split(new char[] { ',' });
                array.Add(new Vector3(int.Parse(characters[0]), int.Parse(characters[1]), 0));
            }
            return array.ToArray();
        }

        public static Rectangle createRectangle(float x, float y, float width, float height)
        {
            return new Rectangle((int)x, (int)y, (int)width, (int)height);
        }

        /// <summary>
        /// Only the exact, case-sensitive text "Poly" gives Poly. Anything else, null included,
        /// gives Box.
        /// </summary>
        public static RegionShape parseShape(String input)
        {
            if ("Poly".CompareTo(input) == 0)
                return RegionShape.Poly;
            return RegionShape.Box;
        }

        /// <summary>
        /// For script "ZOOM = 2 ;SHOW=1, 3" and action "show", the second entry matches and "1, 3"
        /// loses its spaces to give ["1","3"]. Only the first matching entry is used. The match is
        /// on a prefix, so "ZOOM" also matches an entry starting "ZOOMX". A matching entry without
        /// '=' throws. A null script or no match gives null.
        /// </summary>
        public static string[] findAction(string script, string action)
        {
            string[] result = null;
            if (script != null)
            {
                string[] lines = parseScriptToLines(script);
                foreach (string line in lines)
                {
                    if (line.Trim().ToLower().StartsWith(action.ToLower()))
                    {
                        string[] value = line.Split(new char[] { '=' })[1].Trim().Replace(" ", "").Split(new char[] { ',' });
                        result = value;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Plain case-sensitive substring test over the whole script. A null script gives false.
        /// </summary>
        public static bool containsAction(string script, string action)
        {
            if (script == null)
            {
                return false;
            }
            return script.Contains(action);
        }

        /// <summary>
        /// The invariant culture makes "1.5" parse the same whatever the system locale. A missing
        /// entry gives defaultValue.
        /// </summary>
        public static float findFloatValue(string script, string action, float defaultValue)
        {
            string[] values = findAction(script, action);
            if (values != null)
            {
                return float.Parse(values[0], System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Returns true only when the first value is "true", in any case. Every other value falls
        /// back to defaultValue rather than to false.
        /// </summary>
        public static bool findBoolValue(string script, string action, bool defaultValue)
        {
            string[] values = findAction(script, action);
            if (values != null && values[0].Equals("true", StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Empty entries are kept: "A;B;" gives ["A", "B", ""].
        /// </summary>
        public static string[] parseScriptToLines(string script)
        {
            return script.Split(new char[] { ';' });
        }

        /// <summary>
        /// Corners start at (x, y) and go round: (0,0,4,2) gives (0,0), (4,0), (4,2), (0,2).
        /// </summary>
        public static Vector3[] createPoitnsFromPointAndSize3(int x, int y, int wight, int height)
        {
            Vector3[] points = new Vector3[4];
            points[0] = new Vector3(x, y, 0);
            points[1] = new Vector3(x + wight, y, 0);
            points[2] = new Vector3(x + wight, y + height, 0);
            points[3] = new Vector3(x, y + height, 0);
            return points;
        }

        /// <summary>
        /// The same four corners as the array version, returned through out parameters without
        /// allocating an array.
        /// </summary>
        public static void createPoitnsFromPointAndSize3(int x, int y, int wight, int height, out Vector3 point0, out Vector3 point1, out Vector3 point2, out Vector3 point3)
        {
            point0 = new Vector3(x, y, 0);
            point1 = new Vector3(x + wight, y, 0);
            point2 = new Vector3(x + wight, y + height, 0);
            point3 = new Vector3(x, y + height, 0);
        }

        /// <summary>
        /// The 2D form of the same four corners, in the same order.
        /// </summary>
        public static Vector2[] createPoitnsFromPointAndSize2(int x, int y, int wight, int height)
        {
            Vector2[] points = new Vector2[4];
            points[0] = new Vector2(x, y);
            points[1] = new Vector2(x + wight, y);
            points[2] = new Vector2(x + wight, y + height);
            points[3] = new Vector2(x, y + height);
            return points;
        }

        public static Color defaultColor()
        {
            return Color.White;
        }

        public static void initialize(ModelGameObject gameObject, Vector3[] points)
        {
            initialize((IRegion)gameObject, points);
        }

        /// <summary>
        /// initialize stores collision points relative to world, so changing world alone moves the
        /// whole shape.
        /// </summary>
        public static void move(Region region, Vector3 world)
        {
            (region).world = world;
        }

        /// <summary>
        /// Example: points (10,20) and (30,50) set world to (10,20), become local (0,0) and
        /// (20,30), and expand to (0,0), (20,0), (20,30), (0,30). The caller's array is shifted in
        /// place. With more than two points the collision box keeps that same array rather than a
        /// copy.
        /// </summary>
        public static void initialize(IRegion region, Vector3[] points)
        {
            region.collisionBox = new CollisionBox();
            region.world = BoundingBox.CreateFromPoints(points).Min;
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = points[i] - region.world;
            }
            if (points.Count() == 2)
            {
                region.collisionBox.points = new Vector3[4];
                region.collisionBox.points[0] = points[0];
                region.collisionBox.points[1] = new Vector3(points[1].X, points[0].Y, 0);
                region.collisionBox.points[2] = points[1];
                region.collisionBox.points[3] = new Vector3(points[0].X, points[1].Y, 0);
            }
            else
            {
                region.collisionBox.points = points;
            }
            region.collisionBox.edges = createEdges(region.collisionBox.points);
            region.collisionBox.center = createCenter(region.collisionBox.points);
            region.collisionBox.boundingBox = BoundingBox.CreateFromPoints(region.collisionBox.points);
            createAxies(region);
        }

        /// <summary>
        /// Shifts the points into local space the same way initialize does, in the caller's array,
        /// and keeps them as size. No collision box is built.
        /// </summary>
        public static void initializeGameObject(ModelGameObject gameObject, Vector3[] points)
        {
            gameObject.world = BoundingBox.CreateFromPoints(points).Min;
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = points[i] - gameObject.world;
            }
            gameObject.size = points;
        }

        /// <summary>
        /// Keeps the points as given, with no shift to local space. Two points get a four-slot
        /// array; otherwise the array has one slot per given point.
        /// </summary>
        public static void changeCollisionBox(IRegion region, Vector3[] points)
        {
            // An existing box is reused, and all of its derived fields are rebuilt below.
            if (region.collisionBox == null)
            {
                region.collisionBox = new CollisionBox();
            }
            region.collisionBox.points = new Vector3[points.Count() == 2 ? 4 : points.Length];
            if (points.Count() == 2)
            {
                region.collisionBox.points[0] = points[0];
                region.collisionBox.points[1] = new Vector3(points[1].X, points[0].Y, 0);
                region.collisionBox.points[2] = points[1];
                region.collisionBox.points[3] = new Vector3(points[0].X, points[1].Y, 0);
            }
            else
            {
                // Copying means the box does not share the caller's array.
                points.CopyTo(region.collisionBox.points, 0);
            }
            region.collisionBox.edges = createEdges(region.collisionBox.points);
            region.collisionBox.center = createCenter(region.collisionBox.points);
            region.collisionBox.boundingBox = BoundingBox.CreateFromPoints(region.collisionBox.points);
            createAxies(region);
        }

        /// <summary>
        /// Adds one unit normal per edge. An edge whose normal has both components non-zero counts
        /// as a slope: its index is recorded, and an extra (0, -1) axis is added after its normal.
        /// The edge (10, -10) gives a normal of about (-0.71, -0.71), so sloopDirection is -1,
        /// while (10, 10) gives about (0.71, -0.71) and a direction of 1. With several slopes, the
        /// last one sets the index and direction.
        /// </summary>
        private static void createAxies(IRegion region)
        {
            List<Vector2> regionaxis = new List<Vector2>();
            for (int i = 0; i < region.collisionBox.edges.Length; i++)
            {
                Vector2 edge = convertToVector2(region.collisionBox.edges[i]);
                Vector2 normal = getNormal(edge);
                regionaxis.Add((normal));
                if (normal.X != 0 && normal.Y != 0)
                {
                    region.collisionBox.sloopPointIndex = i;
					if(normal.X<0 && normal.Y<0){
						region.collisionBox.sloopDirection = -1;
					}else{
						region.collisionBox.sloopDirection = 1;
					}
                    regionaxis.Add(new Vector2(0, -1));
                }
            }
            region.collisionBox.axies = regionaxis.ToArray();
        }

        /// <summary>
        /// Edge i runs from point i to point i+1, and the last edge wraps back to point 0, so n
        /// points give n edges. The rectangle (0,0), (20,0), (20,30), (0,30) gives (20,0), (0,30),
        /// (-20,0), (0,-30).
        /// </summary>
        public static Vector3[] createEdges(Vector3[] points)
        {
            Vector3 p1, p2;
            Vector3[] edges = new Vector3[points.Count()];
            int j = 0;
            for (int i = 0; i < points.Count(); i++)
            {
                p1 = points[i];
                if (i + 1 >= points.Count())
                {
                    p2 = points[0];
                }
                else
                {
                    p2 = points[i + 1];
                }
                edges[j++] = p2 - p1;
            }
            return edges;
        }

        /// <summary>
        /// The plain average of the vertices, so that rectangle gives (10, 15). An empty array
        /// divides zero by zero and yields NaN.
        /// </summary>
        public static Vector3 createCenter(Vector3[] points)
        {
            float x = 0, y = 0;
            for (int i = 0; i < points.Count(); i++)
            {
                x += points[i].X;
                y += points[i].Y;
            }
            return new Vector3(x / points.Count(), y / points.Count(), 0);
        }

        
        public static BoundingBox moveBoundingBox(BoundingBox box, Vector2 move)
        {
            return moveBoundingBox(box, new Vector3(move, 0));
        }

        /// <summary>
        /// Both corners shift by the same amount, so the box keeps its size.
        /// </summary>
        public static BoundingBox moveBoundingBox(BoundingBox box, Vector3 move)
        {
            return new BoundingBox(box.Min + move, box.Max + move);
        }


        public static Vector2 convertToVector2(Vector3 input)
        {
            return new Vector2(input.X, input.Y);
        }

        /// <summary>
        /// Vertices come in pairs, one pair per line segment. The first eight outline the collision
        /// bounding box, and polygons add one black segment per polygon edge. Colour checks run in
        /// order and later ones win, so a region type colour replaces the yellow of a polygon. The
        /// coordinates are in the collision box's own space, without world added.
        /// </summary>
        public static void createDebugFrame(IRegion region)
        {
            List<VertexPositionColor> result = new List<VertexPositionColor>();
            Color outline = Color.Black;
            Color normals = Color.Black;
            if (region.shape == RegionShape.Poly)
            {
                outline = Color.Yellow; normals = Color.Black;
            }
            if (region.type == RegionType.TopSolid)
            {
                outline = Color.Blue;
            }
            if (region.type == RegionType.AreaDamage)
            {
                outline = Color.Red;
            }
            if (region.type == RegionType.LadderBehavior)
            {
                outline = Color.Green;
            }
            if (region.type == RegionType.BoxInterior)
            {
                outline = Color.Orange;
            }
            if (region.type == RegionType.EnemyRegion)
            {
                outline = Color.DeepPink;
            }

            result.Add(new VertexPositionColor(new Vector3(region.collisionBox.boundingBox.Min.X, region.collisionBox.boundingBox.Min.Y, 0), outline));
            result.Add(new VertexPositionColor(new Vector3(region.collisionBox.boundingBox.Max.X, region.collisionBox.boundingBox.Min.Y, 0), outline));
            result.Add(new VertexPositionColor(new Vector3(region.collisionBox.boundingBox.Max.X, region.collisionBox.boundingBox.Min.Y, 0), outline));
            result.Add(new VertexPositionColor(new Vector3(region.collisionBox.boundingBox.Max.X, region.collisionBox.boundingBox.Max.Y, 0), outline));
            result.Add(new VertexPositionColor(new Vector3(region.collisionBox.boundingBox.Max.X, region.collisionBox.boundingBox.Max.Y, 0), outline));
            result.Add(new VertexPositionColor(new Vector3(region.collisionBox.boundingBox.Min.X, region.collisionBox.boundingBox.Max.Y, 0), outline));
            result.Add(new VertexPositionColor(new Vector3(region.collisionBox.boundingBox.Min.X, region.collisionBox.boundingBox.Max.Y, 0), outline));
            result.Add(new VertexPositionColor(new Vector3(region.collisionBox.boundingBox.Min.X, region.collisionBox.boundingBox.Min.Y, 0), outline));

            if (region.shape == RegionShape.Poly)
            {
                for (int j = 0; j < region.collisionBox.points.Count(); j++)
                {
                    Vector3 p1 = region.collisionBox.points[j];
                    Vector3 p2 = region.collisionBox.points[(j + 1) % region.collisionBox.points.Count()];
                    result.Add(new VertexPositionColor(p1, normals));
                    result.Add(new VertexPositionColor(p2, normals));
                }
            }

            region.debugFrame = result.ToArray();
        }

        /// <summary>
        /// Returns the text of the first child named exactly "skrypt" that has text, upper-cased,
        /// so the upper-case command names match the case-sensitive checks. Empty "skrypt" children
        /// are skipped. null means there is no script.
        /// </summary>
        public static string findScript(System.Xml.XmlNode node)
        {
            foreach (System.Xml.XmlNode child in node.ChildNodes)
            {
                if ("skrypt".CompareTo(child.Name) == 0)
                {
                    if (child.InnerText != null && child.InnerText.Length > 0)
                    {
                        return child.InnerText.ToUpper();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A missing id attribute gives -1. A value that is not an integer makes int.Parse throw.
        /// </summary>
        public static int findId(System.Xml.XmlNode node)
        {
            if (node.Attributes.GetNamedItem("id") != null)
            {
                string value = node.Attributes.GetNamedItem("id").Value;
                if (value != null)
                {
                    return int.Parse(value);
                }
            }
            return -1;
        }
    }
}
