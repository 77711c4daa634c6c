/*
 * Checks the model library's pure parts without running the game. Regions are built either from
 * editor XML through RegionFactory or directly from a point string through Utils.initialize. The
 * boxes that result are then fed to CollisionChecker's ground, air and exact passes, whose answers
 * are compared with hand-computed numbers. TileManager lookups are checked on their own.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Microsoft.Xna.Framework;
using Oozi;
using Oozi.Model;
using Xunit;

namespace Oozi.Tests
{
    /// <summary>
    /// The model library's jobs as the game uses them: regions built from editor XML, their
    /// collision boxes, collision answers and tile lookups.
    /// </summary>
    public class ModelTests
    {
        /// <summary>
        /// Parses the XML and returns its root element, which is the node the factory reads;
        /// malformed text makes LoadXml throw before any factory code runs.
        /// </summary>
        static XmlNode Node(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.DocumentElement;
        }

        /// <summary>
        /// Builds a region without the factory: the shape is fixed to Box first, and the parsed
        /// points then set the world position and the collision box. Callers may change shape
        /// afterwards, as the slope test does.
        /// </summary>
        static Region Box(string points, CollisionType collisionType = CollisionType.Solid)
        {
            Region region = new Region { shape = RegionShape.Box, collisionType = collisionType };
            Utils.initialize(region, Utils.parseStringToVector3(points));
            return region;
        }

        /// <summary>
        /// A minimal IPhysics body for the exact-collision pass. It is always enabled and ignores
        /// collisionWithRegion, so the checker's answers are seen only through the lists passed in.
        /// </summary>
        class Body : Region, IPhysics
        {
            public Vector2 velocity { get; set; }
            public Vector2 forceCollision { get; set; }
            public Vector2 translation { get; set; }
            public float forceJump { get; set; }
            public float forceDoubleJump { get; set; }
            public float forceGravity { get; set; }
            public float FORCE_GRAVITY { get; set; }
            public bool enabled { get { return true; } }
            public void collisionWithRegion(IRegion region, Vector2 response) { }
        }

        [Fact]
        public void RegionFactoryPicksTheRegionClassFromTheEditorNode()
        {
            IRegion floor = RegionFactory.create(Node("<region id=\"7\" collisionType=\"Solid\" type=\"Box\" points=\"0,500;1000,600\"/>"));
            Assert.IsType<Region>(floor);
            Assert.Equal(RegionType.Collision, floor.type);
            Assert.Equal(CollisionType.Solid, floor.collisionType);
            Assert.Equal(7, floor.id);

            // The lowercase collisionType still selects the trigger class, and the expected script
            // is the skrypt text uppercased.
            IRegion checkpoint = RegionFactory.create(Node("<region id=\"8\" collisionType=\"checkpoint\" type=\"Box\" points=\"0,0;10,10\"><skrypt>trigger=11</skrypt></region>"));
            Assert.IsType<RegionTriggerOnEnter>(checkpoint);
            Assert.Equal("TRIGGER=11", checkpoint.script);

            // With no id attribute the region gets -1, and GroundRegion maps to the TopSolid
            // collision type.
            IRegion ground = RegionFactory.create(Node("<region collisionType=\"GroundRegion\" type=\"Poly\" points=\"0,0;10,0;10,10\"/>"));
            Assert.IsType<RegionTriggerOnStomp>(ground);
            Assert.Equal(CollisionType.TopSolid, ground.collisionType);
            Assert.Equal(RegionShape.Poly, ground.shape);
            Assert.Equal(-1, ground.id);
        }

        [Fact]
        public void RegionFactoryRejectsAnUnknownKindAndAMissingAttribute()
        {
            Assert.Throws<ArgumentException>(() => RegionFactory.create(Node("<region collisionType=\"Lava\" type=\"Box\" points=\"0,0;1,1\"/>")));
            // Without points the factory fails with a NullReferenceException instead of an
            // argument check.
            Assert.Throws<NullReferenceException>(() => RegionFactory.create(Node("<region collisionType=\"Solid\" type=\"Box\"/>")));
        }

        [Fact]
        public void UtilsBuildsALocalCollisionBoxFromTwoCorners()
        {
            // The first corner becomes the world position and the points are stored relative to
            // it, so 300,600 becomes 200,100. Edges run from each point to the next, and each axis
            // is the unit normal of its edge.
            Region region = Box("100,500;300,600");
            Assert.Equal(new Vector3(100, 500, 0), region.world);
            Assert.Equal(new[] { Vector3.Zero, new Vector3(200, 0, 0), new Vector3(200, 100, 0), new Vector3(0, 100, 0) }, region.collisionBox.points);
            Assert.Equal(new[] { new Vector3(200, 0, 0), new Vector3(0, 100, 0), new Vector3(-200, 0, 0), new Vector3(0, -100, 0) }, region.collisionBox.edges);
            Assert.Equal(new[] { new Vector2(0, -1), new Vector2(1, 0), new Vector2(0, 1), new Vector2(-1, 0) }, region.collisionBox.axies);
            Assert.Equal(new Vector3(100, 50, 0), region.collisionBox.center);
            Assert.Equal(new BoundingBox(Vector3.Zero, new Vector3(200, 100, 0)), region.collisionBox.boundingBox);
        }

        [Fact]
        public void UtilsFindsTheSlopeOfAPolygon()
        {
            // Three points give a triangle whose top falls from left to right, so direction is -1.
            // The rising triangle below gives +1.
            Region slope = Box("0,100;200,0;200,100");
            Assert.Equal(0, slope.collisionBox.sloopPointIndex);
            Assert.Equal(-1, slope.collisionBox.sloopDirection);
            Assert.Equal(4, slope.collisionBox.axies.Length);
            Region rising = Box("0,0;200,100;0,100");
            Assert.Equal(1, rising.collisionBox.sloopDirection);
        }

        [Fact]
        public void CollisionCheckerMeasuresTheGroundUnderABox()
        {
            Region floor = Box("0,500;1000,600");
            // The box's bottom at 505 sinks 5 into the floor's top at 500, so the answer is y =
            // -5.
            Region feet = Box("100,405;150,505");
            CollisionResponse? standing = CollisionChecker.sprawdzKolizjeTylkoZiemia(feet, floor, Vector3.Zero);
            Assert.Equal(-5f, standing.Value.y);
            Assert.Equal(0f, standing.Value.x);

            // Sinking deeper than the wall threshold while moving right pushes back to the left edge.
            Region wall = Box("200,300;400,600");
            Region runner = Box("150,400;210,500");
            // The runner's right side at 210 is 10 into the wall at 200, and with a rightward move
            // of 5 the expected push is 16 to the left.
            CollisionResponse? blocked = CollisionChecker.sprawdzKolizjeTylkoZiemia(runner, wall, new Vector3(5, 0, 0));
            Assert.Equal(-16f, blocked.Value.x);

            // This box ends at y = 400, above the floor's top at 500, so there is no contact and
            // no answer.
            Assert.Null(CollisionChecker.sprawdzKolizjeTylkoZiemia(Box("100,300;150,400"), floor, Vector3.Zero));
        }

        [Fact]
        public void CollisionCheckerMeasuresTheGroundOnASlope()
        {
            Region slope = Box("0,100;200,0;200,100");
            slope.shape = RegionShape.Poly;
            // Falling slope: surface at the box's right edge x = 100 lies at y = 50.
            Region feet = Box("60,0;100,60");
            Assert.Equal(-10f, CollisionChecker.sprawdzKolizjeTylkoZiemia(feet, slope, Vector3.Zero).Value.y);
            // This box starts at 180 and reaches past the slope's right end at 200; the test
            // expects no answer for it.
            Assert.Null(CollisionChecker.sprawdzKolizjeTylkoZiemia(Box("180,0;220,60"), slope, Vector3.Zero));
        }

        [Fact]
        public void CollisionCheckerPushesAnOverlappingBoxOutAlongTheShallowestAxis()
        {
            Region floor = Box("0,500;1000,600");
            // The box overlaps the floor by 25 in x (975..1000) and by 50 in y (520..570), so it
            // is pushed out along x by +25.
            CollisionResponse? side = CollisionChecker.sprawdzKolizjeTylkoPowietrze(Box("975,520;1025,570"), floor, Vector3.Zero);
            Assert.Equal(25f, side.Value.x);
            Assert.Equal(0f, side.Value.y);
            Assert.Null(CollisionChecker.sprawdzKolizjeTylkoPowietrze(Box("0,300;50,350"), floor, Vector3.Zero));
        }

        [Fact]
        public void OneWayPlatformsHoldOnlyAFallingBody()
        {
            Region platform = Box("0,500;1000,520", CollisionType.TopSolid);
            Body body = new Body { forceJump = 0, forceGravity = 10 };
            Utils.initialize(body, Utils.parseStringToVector3("100,410;150,505"));
            List<CollisionResponse> collisions = new List<CollisionResponse>();
            // The body's bottom at 505 is below the platform's top at 500. With no jump force and
            // a downward move it gets exactly one response, which pushes it up.
            CollisionChecker.sprawdzDokladneKolizji(body, platform, new Vector3(0, 5, 0), collisions, new List<CollisionResponse>(), new List<Vector2>());
            Assert.Single(collisions);
            Assert.True(collisions[0].y < 0);

            // With a jump force set and an upward move, the same overlap gives no response.
            body.forceJump = 20;
            collisions.Clear();
            CollisionChecker.sprawdzDokladneKolizji(body, platform, new Vector3(0, -5, 0), collisions, new List<CollisionResponse>(), new List<Vector2>());
            Assert.Empty(collisions);
        }

        [Fact]
        public void TileManagerResolvesATileId()
        {
            TileManager tiles = new TileManager();
            TileDefinition grass = new TileDefinition { id = 5, partId = "3|x", isInitialized = true };
            grass.tileImagePart.image = 2;
            tiles.tiles.Add(5, grass);
            Assert.Equal(2, tiles.findTileDefinition(5).getTexture());
            // An unknown id returns a definition with id 0 instead of null.
            Assert.Equal(0, tiles.findTileDefinition(6).id);

            // A tile whose image has no texture entry stays unloaded.
            tiles.tiles.Add(9, new TileDefinition { id = 9, partId = "4|y" });
            // This definition was never marked initialized, so it reports texture 0.
            Assert.Equal(0, tiles.findTileDefinition(9).getTexture());
        }
    }
}
