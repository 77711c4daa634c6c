/*
 * Resolves collisions between polygonal regions for moving objects. The main test projects both
 * shapes onto the normal of every edge, extends the moving shape's interval by its displacement,
 * and returns the flags and the smallest push-out vector in a ResultatKolizji. The two sampling
 * variants instead bisect the requested move against axis-aligned bounding boxes, returning a
 * correction vector. The remaining helpers measure the vertical gap below an object, build polygon
 * edges and check relative position. All tests first shift A's bounding box into B's local space,
 * and only then do any finer work.
 */
using System;
using System.Linq;
using Oozi.Model;
using Microsoft.Xna.Framework;

namespace Oozi
{
    public class CollisionUtils
    {
        /// <summary>
        /// Tests region A, moved by przesuniecieObiektuA, against a static region B, and returns
        /// whether they overlap now and after the move, plus the push-out vector. When the moved
        /// bounding boxes do not meet, the result is returned exactly as constructed.
        /// </summary>
        public static ResultatKolizji sprawdzKolizje(IRegion obiektA, IRegion obiektB, Vector2 przesuniecieObiektuA)
        {
            // Offset of A from B. It moves A's box into B's local frame for the bounding-box test,
            // and it is used again later to build the centre-to-centre vector.
            Vector3 diffPos = obiektA.world - obiektB.world;
            ResultatKolizji wynikKolizji = new ResultatKolizji();
            if (Utils.moveBoundingBox(obiektA.collisionBox.boundingBox, diffPos + new Vector3(przesuniecieObiektuA, 0)).Intersects(obiektB.collisionBox.boundingBox))
            {
                // domyslnie sa kolizja
                wynikKolizji.czyObrysBedzieWKolizjiPoPrzesunieciu = true;
                // Both flags start true, and any single axis with a positive gap clears them: one
                // separating axis is enough to rule out a collision.
                wynikKolizji.czyObecnieJestWKolizji = true;

                wynikKolizji.czyBedzieWKolizjiPoPrzesunieciu = true;

                // Edges are indexed by point count, so each collisionBox must hold one edge per
                // point, as evaluateEdges produces.
                int liczbaKrawedziObiektuA = obiektA.collisionBox.points.Count();
                int liczbaKrawedziObiektuB = obiektB.collisionBox.points.Count();

                // Tracks the smallest absolute interval distance seen on any axis, together with
                // the axis where it occurred.
                float najdluzszaKrzatka = float.PositiveInfinity;
                Vector2 wektorNajdluzszejKrzatki = new Vector2();

                for (int iterator = 0; iterator < liczbaKrawedziObiektuA + liczbaKrawedziObiektuB; iterator++)
                {
                    Vector2 krawedz;
                    if (iterator < liczbaKrawedziObiektuA)
                        krawedz = Utils.convertToVector2(obiektA.collisionBox.edges[iterator]);
                    else
                        krawedz = Utils.convertToVector2(obiektB.collisionBox.edges[iterator - liczbaKrawedziObiektuA]);

                    // The candidate separating axis is the normal of the current edge, taken from
                    // A's edges first and then from B's.
                    Vector2 prostPROSTOPADLADOKRAWEDZI = Utils.getNormal(krawedz);

                    float minA = 0, minB = 0, maxA = 0, maxB = 0;
                    rzutowanieNaProsta(prostPROSTOPADLADOKRAWEDZI, obiektA, out minA, out maxA);
                    rzutowanieNaProsta(prostPROSTOPADLADOKRAWEDZI, obiektB, out minB, out maxB);

                    

                    // A positive value means the two projections do not touch on this axis, so the
                    // shapes are not overlapping at their current positions.
                    if (IntervalDistance(minA, maxA, minB, maxB) > 0)
                    {
                        wynikKolizji.czyObecnieJestWKolizji = false;
                    }

                    // dla calego obiektu
                    float dot = Vector2.Dot(prostPROSTOPADLADOKRAWEDZI, przesuniecieObiektuA);
                    // Widens A's interval toward the side it moves to, so it covers every position
                    // along the move. For example, [0,5] with a dot of -3 becomes [-3,5], and with
                    // a dot of +3 it becomes [0,8].
                    if (dot < 0)
                        minA += dot;
                    else
                        maxA += dot;

                   

                   
                   

                    float intervalDistance = IntervalDistance(minA, maxA, minB, maxB);
                    if (intervalDistance > 0)
                    {
                        wynikKolizji.czyBedzieWKolizjiPoPrzesunieciu = false;
                    }
                    // jezeli nie nastapi kolizja, to wyjdz czym predzej
                    if (!wynikKolizji.czyObecnieJestWKolizji && !wynikKolizji.czyBedzieWKolizjiPoPrzesunieciu)
                    {
                        // Once neither the current nor the swept test can hold, the remaining axes
                        // cannot change the result.
                        break;
                    }
                    
                    // The absolute value lets an overlap depth (a negative distance) compete with
                    // the other axes as a plain size.
                    intervalDistance = Math.Abs(intervalDistance);
                    if (intervalDistance < najdluzszaKrzatka)
                    {
                        najdluzszaKrzatka = intervalDistance;
                        wektorNajdluzszejKrzatki = prostPROSTOPADLADOKRAWEDZI;



                        // d runs from B's centre to A's centre in world terms. Flipping the axis
                        // when it points the other way makes the push move A away from B.
                        Vector2 d = Utils.convertToVector2(diffPos + obiektA.collisionBox.center - obiektB.collisionBox.center);
                        if (Vector2.Dot(d, wektorNajdluzszejKrzatki) < 0)
                            wektorNajdluzszejKrzatki = -wektorNajdluzszejKrzatki;
                    }
                }

                // The push vector is filled in only when the swept test still collides.
                if (wynikKolizji.czyBedzieWKolizjiPoPrzesunieciu)
                {
                    wynikKolizji.minimalnyWektorWypchniecieObiektuZKolizji = wektorNajdluzszejKrzatki * najdluzszaKrzatka;
                }
            }
            return wynikKolizji;
        }

        /// <summary>
        /// Returns the gap between intervals [minA,maxA] and [minB,maxB], or a negative value when
        /// they overlap. For example, A=[0,2] and B=[3,8] give 1, while A=[0,5] and B=[3,8] give
        /// 3-5=-2.
        /// </summary>
        private static float IntervalDistance(float minA, float maxA, float minB, float maxB)
        {
            if (minA < minB)
                return minB - maxA;
            else
                return minA - maxB;
        }

        /// <summary>
        /// Projects every point of the polygon, in world coordinates, onto the axis and keeps the
        /// smallest and largest results. Point 0 seeds both bounds before the loop.
        /// </summary>
        private static void rzutowanieNaProsta(Vector2 prostaProstpadlaDoKrawedzi, IRegion polygon, out float min, out float max)
        {
            float a;
            // pierwszy punkt wektora
            a = Vector2.Dot(prostaProstpadlaDoKrawedzi, 
                Utils.convertToVector2(polygon.collisionBox.points[0] + polygon.world));
            
            min = a;
            max = a;

            for (int i = 0; i < polygon.collisionBox.points.Count(); i++)
            {
                a = Vector2.Dot(Utils.convertToVector2(polygon.collisionBox.points[i] + polygon.world), prostaProstpadlaDoKrawedzi);
                if (a < min) min = a;
                else if (a > max) max = a;
            }
        }

        /// <summary>
        /// Returns the vertical distance from A's bottom edge, shifted horizontally by
        /// translation.X, down to the top of B; translation.Y is not used. obiektB must be a
        /// Region, or the cast throws InvalidCastException.
        /// </summary>
        public static float odlegloscDoObiektuPodObiektemA(IRegion obiektA, IRegion obiektB, Vector2 translation)
        {
            // A Poly (slope) region is treated as a sloped line through its two lowest-Y points.
            // The gap is measured at both horizontal edges of A's box, and the smaller Y is kept.
            if (((Region)obiektB).shape == RegionShape.Poly)
            {
                // These are the left and right world X of A's box after the horizontal move. The
                // slope line is sampled at both of them.
                float xPositionA = obiektA.collisionBox.boundingBox.Min.X + translation.X + obiektA.world.X;
                float xPositionB = obiektA.collisionBox.boundingBox.Max.X + translation.X + obiektA.world.X;

                Vector3[] bottomPoints = znajdz2NajwyzszePunkty(obiektB.collisionBox.points);

                // This is the slope of the line through the two chosen points. Those points must
                // differ in X, or the division yields an infinite or undefined value.
                float a = (bottomPoints[1].Y - bottomPoints[0].Y) / (bottomPoints[1].X - bottomPoints[0].X);

                float yAPosition = punktPrzeciecia(a, bottomPoints[0] + obiektB.world, xPositionA);
                float yBPosition = punktPrzeciecia(a, bottomPoints[0] + obiektB.world, xPositionB);

                // The smaller Y of the two samples is used, and A's world bottom is subtracted. A
                // positive result means a gap between A and the slope.
                float distance = (yAPosition < yBPosition ? yAPosition : yBPosition) - (obiektA.world.Y + obiektA.collisionBox.boundingBox.Max.Y);
                return distance;
            }

            // For a box region, the result is B's world top minus A's world bottom. For example,
            // 200 - 180 = 20 leaves a 20-unit gap.
            return (obiektB.collisionBox.boundingBox.Min.Y + obiektB.world.Y) -
                (obiektA.collisionBox.boundingBox.Max.Y + obiektA.world.Y);
        }

        /// <summary>
        /// Evaluates the line y = a·(x − px) + py. For example, a=-0.5 through (0,100) at x=20
        /// gives 90.
        /// </summary>
        private static float punktPrzeciecia(float a, Vector3 punktNalezacDoProstej, float x)
        {
            return (a * (x - punktNalezacDoProstej.X) + punktNalezacDoProstej.Y);
        }

        /// <summary>
        /// Same selection as the Vector3 overload below, for Vector2 points.
        /// </summary>
        private static Vector2[] znajdz2NajwyzszePunkty(Vector2[] points)
        {
            Vector2[] returnValue = new Vector2[2];
            returnValue[0] = points[0];
            returnValue[1] = points[1];
            for (int i = 1; i < points.Length; i++)
            {
                if (returnValue[0].Y > points[i].Y)
                {
                    returnValue[1] = returnValue[0];
                    returnValue[0] = points[i];
                }
                else if (returnValue[1].Y > points[i].Y)
                {
                    returnValue[1] = points[i];
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Returns two points with the smallest Y values, with the smallest in slot 0. The array
        /// needs at least two points, since points[1] is read directly.
        /// </summary>
        private static Vector3[] znajdz2NajwyzszePunkty(Vector3[] points)
        {
            Vector3[] returnValue = new Vector3[2];
            returnValue[0] = points[0];
            returnValue[1] = points[1];
            for (int i = 1; i < points.Length; i++)
            {
                if (returnValue[0].Y > points[i].Y)
                {
                    returnValue[1] = returnValue[0];
                    returnValue[0] = points[i];
                }
                else if (returnValue[1].Y > points[i].Y)
                {
                    returnValue[1] = points[i];
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Bisects the requested move against B's bounding box to find how far A can go. It starts
        /// at half the move and, on each step, halves the step, backs off when the box intersects
        /// and advances when it is free.
        /// </summary>
        public static Vector2 sprawdzKolizjeProbkowanie(IRegion obiektA, IRegion obiektB, Vector2 przesuniecieObiektuA)
        {
            Vector3 diffPos = obiektA.world - obiektB.world;
            Vector2 wynikKolizji = przesuniecieObiektuA;

            if (Utils.moveBoundingBox(obiektA.collisionBox.boundingBox, diffPos + new Vector3(przesuniecieObiektuA, 0)).Intersects(obiektB.collisionBox.boundingBox))
            {
                // jezeli bedzie wchodzil w kolizje wez dane wektorowe objektu i podziel je na kolizje od prawej do lewej
                Vector2 p = przesuniecieObiektuA / 2f;
                // lastP holds the previous step size. Because p is halved right after, lastP is
                // always twice p.
                Vector2 lastP = przesuniecieObiektuA;
                wynikKolizji = przesuniecieObiektuA - p;
                while (true)
                {
                    lastP = p;
                    p /= 2f;
                    // breakujj
                    if (Math.Abs(p.X) < 0.01f && Math.Abs(p.Y) < 0.01f)
                        break;

                    // The box is tested at the current candidate offset. Intersecting means too
                    // far, so the candidate backs off by one step.
                    if (Utils.moveBoundingBox(obiektA.collisionBox.boundingBox, diffPos + new Vector3(wynikKolizji, 0)).Intersects(obiektB.collisionBox.boundingBox))
                        wynikKolizji -= p;
                    else
                    {
                        // diff always equals p here, so this break fires once the step drops below
                        // 0.1 on both axes while the box is free.
                        Vector2 diff = (lastP - p);
                        if (Math.Abs(diff.X) < 0.1f && Math.Abs(diff.Y) < 0.1f)
                            break;
                        wynikKolizji += p;
                    }
                }
            }

            // Subtracting the requested move turns the found offset into a correction for the
            // caller to add. Without a broad-phase hit, it is just getIntVector(move) minus move.
            return Utils.getIntVector(wynikKolizji) - przesuniecieObiektuA;
        }

        /// <summary>
        /// Same bisection as sprawdzKolizjeProbkowanie, but the X and Y of the move are searched
        /// separately. Each axis is tested with the other set to zero.
        /// </summary>
        public static Vector2 sprawdzKolizjeProbkowanieXY(IRegion obiektA, IRegion obiektB, Vector2 przesuniecieObiektuA)
        {
            Vector3 diffPos = obiektA.world - obiektB.world;
            Vector2 wynikKolizji = przesuniecieObiektuA;

            if (Utils.moveBoundingBox(obiektA.collisionBox.boundingBox, diffPos + new Vector3(przesuniecieObiektuA, 0)).Intersects(obiektB.collisionBox.boundingBox))
            {
                // jezeli bedzie wchodzil w kolizje wez dane wektorowe objektu i podziel je na kolizje od prawej do lewej
                float x = przesuniecieObiektuA.X / 2f;
                wynikKolizji = new Vector2(przesuniecieObiektuA.X - x, 0);
                while (true)
                {
                    x /= 2f;
                    // breakujj
                    if (Math.Abs(x) < 0.01f)
                        break;

                    if (Utils.moveBoundingBox(obiektA.collisionBox.boundingBox, diffPos + new Vector3(wynikKolizji, 0)).Intersects(obiektB.collisionBox.boundingBox))
                        wynikKolizji -= new Vector2(x, 0);
                    else
                    {
                        wynikKolizji += new Vector2(x, 0);
                    }
                }


                // The X result is saved, and the Y search that follows runs with X at zero rather
                // than at the X just found.
                x = wynikKolizji.X;
                float y = przesuniecieObiektuA.Y / 2f;

                wynikKolizji = new Vector2(0, przesuniecieObiektuA.Y - y);
                while (true)
                {
                    // Unlike the X loop, this one checks the step before halving it. The last test
                    // therefore uses a step just under 0.02, not under 0.01.
                    if (Math.Abs(y) < 0.01f)
                        break;

                    y /= 2f;

                    if (Utils.moveBoundingBox(obiektA.collisionBox.boundingBox, diffPos + new Vector3(wynikKolizji, 0)).Intersects(obiektB.collisionBox.boundingBox))
                        wynikKolizji -= new Vector2(0, y);
                    else
                    {
                        // This branch adds the step, moving back toward the requested move.
                        wynikKolizji += new Vector2(0, y);
                    }
                }
                y = wynikKolizji.Y;

                // Each axis result is rounded to the nearest whole unit before the correction is
                // computed.
                wynikKolizji = new Vector2((float)Math.Round((float)x, 0), (float)Math.Round((float)y, 0));
            }

            return Utils.getIntVector(wynikKolizji) - przesuniecieObiektuA;
        }

        /// <summary>
        /// Builds one edge per point as the next point minus the current one, wrapping the last
        /// edge back to point 0. For example, (0,0),(1,0),(1,1),(0,1) gives
        /// (1,0),(0,1),(-1,0),(0,-1). An empty input returns an empty array.
        /// </summary>
        public static Vector2[] evaluateEdges(Vector2[] points)
        {
            Vector2[] result = new Vector2[points.Count()];
            int result_iterator = 0;
            for (int i = 0; i < points.Count(); i++)
            {
                Vector2 currentVertex = points[i];
                Vector2 nextVertex;
                if (i + 1 >= points.Count())
                    nextVertex = points[0];
                else
                    nextVertex = points[i + 1];

                result[result_iterator++] = nextVertex - currentVertex;
            }
            return result;
        }

        /// <summary>
        /// Same swept separating-axis test as sprawdzKolizje, but the push-out vector is adapted
        /// for standing on ground, and a very small push is discarded.
        /// </summary>
        public static ResultatKolizji sprawdzKolizjeZiemia(IRegion obiektA, IRegion obiektB, Vector2 przesuniecieObiektuA)
        {
            Vector3 diffPos = obiektA.world - obiektB.world;
            ResultatKolizji wynikKolizji = new ResultatKolizji();
            if (Utils.moveBoundingBox(obiektA.collisionBox.boundingBox, diffPos + new Vector3(przesuniecieObiektuA, 0)).Intersects(obiektB.collisionBox.boundingBox))
            {
                // domyslnie sa kolizja
                wynikKolizji.czyObrysBedzieWKolizjiPoPrzesunieciu = true;
                wynikKolizji.czyObecnieJestWKolizji = true;

                wynikKolizji.czyBedzieWKolizjiPoPrzesunieciu = true;

                int liczbaKrawedziObiektuA = obiektA.collisionBox.points.Count();
                int liczbaKrawedziObiektuB = obiektB.collisionBox.points.Count();

                float najdluzszaKrzatka = float.PositiveInfinity;
                Vector2 wektorNajdluzszejKrzatki = new Vector2();

                for (int iterator = 0; iterator < liczbaKrawedziObiektuA + liczbaKrawedziObiektuB; iterator++)
                {
                    Vector2 krawedz;
                    if (iterator < liczbaKrawedziObiektuA)
                        krawedz = Utils.convertToVector2(obiektA.collisionBox.edges[iterator]);
                    else
                        krawedz = Utils.convertToVector2(obiektB.collisionBox.edges[iterator - liczbaKrawedziObiektuA]);

                    Vector2 prostPROSTOPADLADOKRAWEDZI = Utils.getNormal(krawedz);

                    float minA = 0, minB = 0, maxA = 0, maxB = 0;
                    rzutowanieNaProsta(prostPROSTOPADLADOKRAWEDZI, obiektA, out minA, out maxA);
                    rzutowanieNaProsta(prostPROSTOPADLADOKRAWEDZI, obiektB, out minB, out maxB);

                    if (IntervalDistance(minA, maxA, minB, maxB) > 0)
                    {
                        wynikKolizji.czyObecnieJestWKolizji = false;
                    }

                    // dla calego obiektu
                    float dot = Vector2.Dot(prostPROSTOPADLADOKRAWEDZI, przesuniecieObiektuA);
                    if (dot < 0)
                        minA += dot;
                    else
                        maxA += dot;

                    float intervalDistance = IntervalDistance(minA, maxA, minB, maxB);
                    if (intervalDistance > 0)
                    {
                        wynikKolizji.czyBedzieWKolizjiPoPrzesunieciu = false;
                    }

                    // jezeli nie nastapi kolizja, to wyjdz czym predzej
                    if (!wynikKolizji.czyObecnieJestWKolizji && !wynikKolizji.czyBedzieWKolizjiPoPrzesunieciu)
                    {
                        break;
                    }

                    intervalDistance = Math.Abs(intervalDistance);
                    if (intervalDistance < najdluzszaKrzatka)
                    {
                        najdluzszaKrzatka = intervalDistance;
                        wektorNajdluzszejKrzatki = prostPROSTOPADLADOKRAWEDZI;

                        Vector2 d = Utils.convertToVector2(diffPos + obiektA.collisionBox.center - obiektB.collisionBox.center);
                        if (Vector2.Dot(d, wektorNajdluzszejKrzatki) < 0)
                            wektorNajdluzszejKrzatki = -wektorNajdluzszejKrzatki;
                    }
                }

                if (wynikKolizji.czyBedzieWKolizjiPoPrzesunieciu)
                {
                    // When the chosen axis is diagonal, the push becomes purely vertical toward
                    // negative Y. Its length is the overlap divided by cos(atan(0.5)), so A is
                    // lifted straight rather than slid sideways.
                    if (wektorNajdluzszejKrzatki.X != 0 && wektorNajdluzszejKrzatki.Y != 0)
                    {
                        double alfa = Math.Atan(0.5);
                        wynikKolizji.minimalnyWektorWypchniecieObiektuZKolizji = new Vector2(0, (float)(-najdluzszaKrzatka / Math.Cos(alfa)));
                    }
                    else
                    {
                        wynikKolizji.minimalnyWektorWypchniecieObiektuZKolizji = wektorNajdluzszejKrzatki * najdluzszaKrzatka;
                    }
                }
            }

            // A push toward negative Y smaller than 0.01 is rounded to two decimals, and the
            // will-collide flag is cleared. This runs even when the boxes never met.
            if (wynikKolizji.minimalnyWektorWypchniecieObiektuZKolizji.Y < 0 && wynikKolizji.minimalnyWektorWypchniecieObiektuZKolizji.Y > -0.01f)
            {
                wynikKolizji.minimalnyWektorWypchniecieObiektuZKolizji.Y = (float)Math.Round(wynikKolizji.minimalnyWektorWypchniecieObiektuZKolizji.Y, 2);
                wynikKolizji.czyBedzieWKolizjiPoPrzesunieciu = false;
            }

            return wynikKolizji;
        }

        /// <summary>
        /// True when bottomItem lies less than xSpace away horizontally and between 0 and height
        /// below topItem (greater Y). For example, top (0,0) and bottom (10,50) with xSpace 20 and
        /// height 100 give true.
        /// </summary>
        public static bool isUnder(Vector3 topItem, Vector3 bottomItem, float xSpace, float height)
        {
            Vector3 delta = bottomItem - topItem;
            return Math.Abs(delta.X) < xSpace && delta.Y > 0 && delta.Y < height;
        }
    }
}
