/*
 * Resolves collisions between 2D regions and measures how far an object sits above the ground
 * beneath it. Each check shifts A's local bounding box by A.world - B.world plus A's intended
 * translation, which places it in B's local frame beside B's unmoved box; only intersecting boxes
 * go on to finer tests. Ground checks use B's box top or a slope line through one of B's points.
 * The other checks run a separating-axis test over B's axes, with A's projection stretched by the
 * translation, and return the shortest push-out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Oozi.Model
{
    public class CollisionChecker
    {
        private static float kat = (float) Math.Atan(0.5f);
        /// <summary>
        /// Gradient of every slope line: y changes by 0.5 per unit of x.
        /// </summary>
        private static float katDlaSloopa = 0.5f;
        /// <summary>
        /// Vertical depth beyond which a box region is treated as a wall hit instead of ground.
        /// </summary>
        private static float sciana = 30f;//sciana jest rozmyta ale calkiem ok


        public static CollisionResponse? sprawdzKolizjeTylkoZiemia(IRegion obiektA, IRegion obiektB, Vector3 przesuniecieObiektuA)
        {
            // A.world - B.world converts A's local box into B's local coordinates, so both boxes
            // can be compared without moving B.
            Vector3 pozycjaBwzgledemA = obiektA.world - obiektB.world;
            var boundingBoxA = Utils.moveBoundingBox(
                obiektA.collisionBox.boundingBox,
                pozycjaBwzgledemA+przesuniecieObiektuA
                );
            var boundingBoxB = obiektB.collisionBox.boundingBox;
            
            if (boundingBoxA.Intersects(boundingBoxB))
            {
                return sprawdzKolizjeTylkoZiemia(obiektA, boundingBoxA,obiektB, boundingBoxB, przesuniecieObiektuA);
            }
            return null;
        }


        /// <summary>
        /// Expects both boxes in one shared frame, as the overload above supplies. For box regions,
        /// y is B's top minus A's bottom, and x stays 0 unless A is moving sideways and overlaps B
        /// by more than sciana.
        /// </summary>
        public static CollisionResponse? sprawdzKolizjeTylkoZiemia(IRegion regionA, BoundingBox boxA, IRegion regionB, BoundingBox boxB, Vector3 translationA)
        {
            CollisionResponse response = new CollisionResponse();
            if (regionB.shape == RegionShape.Box)
            {
                float brzegBoxB = boxB.Min.Y;
                float maxBoxA = boxA.Max.Y;
                // Example: B.Min.Y 100 and A.Max.Y 130 give y = -30, which is not below -30, so x
                // stays 0 and only y is corrected.
                float y = brzegBoxB-maxBoxA;
                float x = 0f;
                if(translationA.X > 0f && y < -sciana){
                    // When moving right, x puts A's right edge one unit left of B's left edge. y
                    // is folded by % 50, which in C# keeps the dividend's sign, so -80 becomes
                    // -30.
                    x = boxB.Min.X - boxA.Max.X-1;
                    y = y % 50;
                }
                if (translationA.X < 0f && y < - sciana)
                {
                    // Moving left mirrors the case above, placing A's left edge one unit right of
                    // B's right edge. With zero horizontal translation neither branch runs.
                    x = boxB.Max.X - boxA.Min.X+1;
                    y = y % 50;
                }
                response.x = x;
                response.y = y;
                response.region =regionB;
                return response;
            }

            float odleglosc = 0f;

            float x2 = 0f;

            // Non-box regions are treated as slopes through points[sloopPointIndex]. Direction -1
            // uses gradient -0.5 sampled at A's right edge; any other direction uses +0.5 sampled
            // at A's left edge.
            if (regionB.collisionBox.sloopDirection == -1)
            {
                //slope -1,  -1
                //  ! ziemia wypukla!
                if (boxA.Max.X > boxB.Max.X)
                {
                    // Once A's right edge passes B's right edge, no ground is reported from this
                    // slope.
                    return null;
                }

                float xdlaSloopa = boxA.Max.X;
                float ydlaSloopa = boxA.Max.Y;
                var songPoint = regionB.collisionBox.points[regionB.collisionBox.sloopPointIndex];

                // Example: slope point (0,100) and A.Max.X 20 give a line y of 90; with A.Max.Y 95
                // the result is -5.
                float y2dlaSloopa = -katDlaSloopa * (xdlaSloopa - songPoint.X) + songPoint.Y;
                float odlegloscDomagana = y2dlaSloopa - ydlaSloopa;
                odleglosc = odlegloscDomagana ;
            }
            else
            {
                //slope 1
                //  ! ziemia wklesla !
                if (boxA.Min.X < boxB.Min.X)
                {
                    // If A's left edge lies before B's left edge, the result is null, mirroring
                    // the direction -1 check.
                    return null;
                }

                float xdlaSloopa = boxA.Min.X;
                float ydlaSloopa = boxA.Max.Y;
                var songPoint = regionB.collisionBox.points[regionB.collisionBox.sloopPointIndex];
                float y2dlaSloopa = katDlaSloopa * (xdlaSloopa - songPoint.X) + songPoint.Y;
                float odlegloscDomagana = y2dlaSloopa - ydlaSloopa;
                odleglosc = odlegloscDomagana;
            }

            response.x = x2;
            response.y = odleglosc;
            response.region = regionB;
            
            return response;
        }


        /// <summary>
        /// Separating-axis test that returns the minimal push-out along one of B's axes, or null
        /// when the boxes miss or any axis separates A's swept projection from B's.
        /// </summary>
        public static CollisionResponse? sprawdzKolizjeTylkoPowietrze(IRegion obiektA, IRegion obiektB, Vector3 przesuniecieObiektuA)
        {
            Vector3 pozycjaBwzgledemA = obiektA.world - obiektB.world;
            var boundingBoxA = Utils.moveBoundingBox(
                obiektA.collisionBox.boundingBox,
                pozycjaBwzgledemA + przesuniecieObiektuA
                );
            var boundingBoxB = obiektB.collisionBox.boundingBox;
            bool czyKolizji = true;
            bool poprostuKolizja = false;
            if (boundingBoxA.Intersects(boundingBoxB))
            {
                CollisionResponse response = new CollisionResponse();
                Vector2 prostapostawowa = Vector2.Zero;
                Vector2 prostapostawowaBestShot = Vector2.Zero;

                float minimalnaPenetracja = float.PositiveInfinity;
                penetracje.Clear();
                // Only B's axes are tested, not A's, so the result depends on which region is
                // passed as B.
                for (int i = 0; i < obiektB.collisionBox.axies.Length; i++)
                {
                    prostapostawowa = obiektB.collisionBox.axies[i];
                    float minA = 0, minB = 0, maxA = 0, maxB = 0;
                    rzutowanieNaProsta(prostapostawowa, obiektA, ref minA, ref maxA);
                    rzutowanieNaProsta(prostapostawowa, obiektB, ref minB, ref maxB);
                    // czyKolizji records separation before the translation is applied; the
                    // decision below uses the swept interval instead.
                    if (IntervalDistance(minA, maxA, minB, maxB) > 0)
                    {
                        czyKolizji = false;
                    }
                    //uwzglednic przesuw
                    float rzutPrzesuniecia = Vector2.Dot(prostapostawowa, new Vector2(przesuniecieObiektuA.X, przesuniecieObiektuA.Y));
                    // Stretching A's interval toward the move makes this a swept test: a projected
                    // move of -7 lowers minA by 7, and +7 raises maxA by 7.
                    if (rzutPrzesuniecia < 0)
                    {
                        minA += rzutPrzesuniecia;
                    }
                    else
                    {
                        maxA += rzutPrzesuniecia;
                    }

                    // A negative value is the overlap depth. Zero or positive means a separating
                    // axis, which ends the loop with poprostuKolizja false, so one separating axis
                    // is enough to return null.
                    float wielkoscPenetracji = IntervalDistance(minA, maxA, minB, maxB);
                    if (wielkoscPenetracji < 0)
                    {
                        poprostuKolizja = true;
                    }
                    else
                    {
                        poprostuKolizja = false;
                        break;
                    }
                    if (!czyKolizji && !poprostuKolizja)
                    {
                        break;
                    }
                    wielkoscPenetracji = Math.Abs(wielkoscPenetracji);
                    penetracje.Add(wielkoscPenetracji);
                    // The axis with the least overlap gives the shortest push-out. It is flipped
                    // when needed so that it points from B's center toward A's center.
                    if (wielkoscPenetracji < minimalnaPenetracja)
                    {
                        minimalnaPenetracja = wielkoscPenetracji;
                        prostapostawowaBestShot = prostapostawowa;
                        Vector2 vectorroznicypolozenia = Utils.convertToVector2((pozycjaBwzgledemA + obiektA.collisionBox.center) - obiektB.collisionBox.center);
                        if (Vector2.Dot(vectorroznicypolozenia, prostapostawowaBestShot) < 0)
                        {
                            prostapostawowaBestShot = -prostapostawowaBestShot;
                        }

                    }

                }

                if (poprostuKolizja)
                {
                    // A diagonal best axis gets a vertical push only, of length depth·√2: a depth
                    // of 10 gives y ≈ -14.14 and x = 0.
                    if (prostapostawowaBestShot.X != 0f && prostapostawowaBestShot.Y != 0f)
                    {
                        response.x = 0f;
                        response.y = -(float)Math.Sqrt(2*minimalnaPenetracja * minimalnaPenetracja);
                        
                    }
                    else
                    {
                        // An axis-aligned best axis returns axis times depth; for example, axis
                        // (0,-1) and depth 5 give (0,-5).
                        response.x = (prostapostawowaBestShot * minimalnaPenetracja).X;
                        response.y = (prostapostawowaBestShot * minimalnaPenetracja).Y;
                    }
                    response.region = obiektB;
                    return response;
                }
            }
            return null;
        }

        /// <summary>
        /// Separating-axis test for a moving physics object against one region, reporting through
        /// the caller's lists instead of a return value. On overlap, collisions and vectors each
        /// receive the push-out; grounds receives regions that may support A.
        /// </summary>
        public static void sprawdzDokladneKolizji(IPhysics regionA, IRegion regionB, Vector3 translationA, List<CollisionResponse> collisions, List<CollisionResponse> grounds, List<Vector2> vectors)
        {
            Vector3 pozycjaBwzgledemA = regionA.world - regionB.world;
            var boundingBoxA = Utils.moveBoundingBox(
                regionA.collisionBox.boundingBox,
                pozycjaBwzgledemA + translationA
                );
            var boundingBoxB = regionB.collisionBox.boundingBox;
            bool czyKolizji = true;
            bool poprostuKolizja = false;
            // useRegionForCollicion drops regions A should pass through. A dropped region falls
            // into the else branch below, where it can still count as ground.
            if (boundingBoxA.Intersects(boundingBoxB) && useRegionForCollicion(regionB, boundingBoxA, regionA))
            {

                CollisionResponse response = new CollisionResponse();
                response.boxA = boundingBoxA;
                response.boxB = boundingBoxB;
                response.region = regionB;
                // Poly regions with intersecting boxes are recorded as ground before the axis
                // test, so they appear in grounds even when the test then finds no overlap.
                if (regionB.shape == RegionShape.Poly)
                {
                    grounds.Add(response);
                }
                Vector2 prostapostawowa = Vector2.Zero;
                Vector2 prostapostawowaBestShot = Vector2.Zero;

                float minimalnaPenetracja = float.PositiveInfinity;

                for (int i = 0; i < regionB.collisionBox.axies.Length; i++)
                {
                    prostapostawowa = regionB.collisionBox.axies[i];
                    float minA = 0, minB = 0, maxA = 0, maxB = 0;

                    rzutowanieNaProsta(prostapostawowa, regionA, ref minA, ref maxA);
                    rzutowanieNaProsta(prostapostawowa, regionB, ref minB, ref maxB);
                    if (IntervalDistance(minA, maxA, minB, maxB) > 0)
                    {
                        czyKolizji = false;
                    }
                    //uwzglednic przesuniecia
                    float rzutPrzesuniecia = Vector2.Dot(prostapostawowa, new Vector2(translationA.X, translationA.Y));
                    if (rzutPrzesuniecia < 0)
                    {
                        minA += rzutPrzesuniecia;
                    }
                    else
                    {
                        maxA += rzutPrzesuniecia;
                    }

                    float wielkoscPenetracji = IntervalDistance(minA, maxA, minB, maxB);
                    if (wielkoscPenetracji < 0)
                    {
                        poprostuKolizja = true;
                    }
                    else
                    {
                        poprostuKolizja = false;
                        break;
                    }
                    if (!czyKolizji && !poprostuKolizja)
                    {
                        break;
                    }

                    // While A moves up, a straight-up axis is still tested for separation but
                    // never chosen as the push-out axis; the same holds for a straight-right axis
                    // while A moves right.
                    if (translationA.Y < 0 && prostapostawowa.Y < 0 && prostapostawowa.X == 0)
                    {
                        continue;
                    }
                    if (translationA.X > 0 && prostapostawowa.X > 0 && prostapostawowa.Y == 0)
                    {
                        continue;
                    }

                    wielkoscPenetracji = Math.Abs(wielkoscPenetracji);

                    if (wielkoscPenetracji < minimalnaPenetracja)
                    {
                        minimalnaPenetracja = wielkoscPenetracji;
                        prostapostawowaBestShot = prostapostawowa;
                        Vector2 vectorroznicypolozenia = Utils.convertToVector2((pozycjaBwzgledemA + regionA.collisionBox.center) - regionB.collisionBox.center);
                        if (Vector2.Dot(vectorroznicypolozenia, prostapostawowaBestShot) < 0)
                        {
                            prostapostawowaBestShot = -prostapostawowaBestShot;
                        }

                    }
                }

                if (poprostuKolizja)
                {
                    if (prostapostawowaBestShot.X != 0f && prostapostawowaBestShot.Y != 0f)
                    {
                        response.x = 0f;
                        response.y = -(float)Math.Sqrt(2 * minimalnaPenetracja * minimalnaPenetracja);
                    }
                    else
                    {
                        response.x = (prostapostawowaBestShot * minimalnaPenetracja).X;
                        response.y = (prostapostawowaBestShot * minimalnaPenetracja).Y;
                    }
                    // The push-out is kept on the response and also appended to vectors alongside
                    // the entry in collisions.
                    response.response = new Vector2(response.x, response.y);
                    collisions.Add(response);
                    vectors.Add(response.response);
                    return;
                }
            }
            else
            {
                // Reached when the boxes miss or the region is filtered out. A region lying below
                // A is still recorded as ground, with no push-out.
                if (isBelowe(boundingBoxB, boundingBoxA))
                {
                    CollisionResponse response = new CollisionResponse();
                    response.boxA = boundingBoxA;
                    response.boxB = boundingBoxB;
                    response.region = regionB;
                    grounds.Add(response);
                    return;
                }

            }
        }

        static List<float> penetracje = new List<float>(10);
        /// <summary>
        /// Gap between two intervals; a negative value is an overlap of that length. Example: A
        /// [0,10] and B [6,20] give 6 - 10 = -4, while A [0,5] and B [8,9] give 3.
        /// </summary>
        private static float IntervalDistance(float minA, float maxA, float minB, float maxB)
        {
            if (minA < minB)
            {
                return minB - maxA;
            }
            else
            {
                return minA - maxB;
            }

        }

        /// <summary>
        /// Projects each collision point, offset by the region's world position, onto the axis and
        /// keeps the smallest and largest dot products. Point 0 seeds both bounds, so points must
        /// not be empty.
        /// </summary>
        private static void rzutowanieNaProsta(Vector2 prostProstpadlaDoKrawedzi, IRegion polygon, ref float min, ref float max)
        {

            float d = Vector2.Dot(prostProstpadlaDoKrawedzi, Utils.convertToVector2(polygon.collisionBox.points[0] + polygon.world));
            min = d;
            max = d;
            for (int i = 1; i < polygon.collisionBox.points.Count(); i++)
            {
                d = Vector2.Dot(Utils.convertToVector2(polygon.collisionBox.points[i] + polygon.world), prostProstpadlaDoKrawedzi);
                if (d < min)
                {
                    min = d;
                }
                else
                {
                    if (d > max)
                    {
                        max = d;
                    }
                }

            }
        }


        /// <summary>
        /// True when B's top edge has a larger Y than A's bottom edge and the two overlap
        /// horizontally: B covers A's left edge, covers A's right edge, or lies strictly inside A's
        /// span. Example: A spanning x 10..30 and B spanning 0..15 match by the first test.
        /// </summary>
        private static bool isBelowe(BoundingBox regionB, BoundingBox regionA)
        {
            if (regionB.Min.Y > regionA.Max.Y &&
                (regionB.Min.X <= regionA.Min.X && regionB.Max.X >= regionA.Min.X
                ||
                 regionB.Min.X <= regionA.Max.X && regionB.Max.X >= regionA.Max.X
                ||
                 regionB.Min.X > regionA.Min.X && regionB.Max.X < regionA.Max.X
                ))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same distance as sprawdzKolizjeTylkoZiemia but without the wall and edge cases. Box
        /// regions give B's top minus A's bottom; slopes give the line's y at A's right or left
        /// edge minus A.Max.Y.
        /// </summary>
        public static float calculateDistanceToGround(IRegion regionA, BoundingBox boxA, IRegion regionB, BoundingBox boxB, Vector3 translationA)
        {
            if (regionB.shape == RegionShape.Box)
            {
                return boxB.Min.Y - boxA.Max.Y;
            }

            if (regionB.collisionBox.sloopDirection == -1)
            {
                var songPointIndex = regionB.collisionBox.points[regionB.collisionBox.sloopPointIndex];
                float odlegloscOdSPointa = -katDlaSloopa * (boxA.Max.X - songPointIndex.X) + songPointIndex.Y;
                return odlegloscOdSPointa - boxA.Max.Y;
            }
            else
            {
                var xdlaSloopa = boxA.Min.X;
                var ydlaSloopa = boxA.Max.Y;
                var songPoint = regionB.collisionBox.points[regionB.collisionBox.sloopPointIndex];
                float y2dlaSloopa = katDlaSloopa * (xdlaSloopa - songPoint.X) + songPoint.Y;
                float odlegloscDomagana = y2dlaSloopa - ydlaSloopa;
                return odlegloscDomagana;
            }

        }
        

        /// <summary>
        /// Solid regions always count. TopSolid ones count only while forceJump is below
        /// forceGravity and A's bottom is less than 25 past B's top: with B's top at 100, a bottom
        /// of 120 is accepted and 130 is rejected. Every other collision type is ignored.
        /// </summary>
        private static bool useRegionForCollicion(IRegion regionB, BoundingBox boxA, IPhysics regionA)
        {
            if (CollisionType.Solid == regionB.collisionType)
            {
                return true;
            }

            if (CollisionType.TopSolid == regionB.collisionType)
            {
                if (regionA.forceJump < regionA.forceGravity &&//opadam 
                    (regionB.collisionBox.boundingBox.Min - boxA.Max).Y > -25f)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
