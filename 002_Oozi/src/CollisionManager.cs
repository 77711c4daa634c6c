/*
 * Resolves collisions for one level by indexing its collision-layer and region-layer items in two
 * BoxMap spatial indexes with 300×300 cells, then checking a physics object only against the
 * candidates an index returns. The push-out methods write their result into the object's
 * forceCollision. obslugaKolizjiGracz and obslugaKolizjiGracz1 sum overlap vectors and may snap a
 * grounded object onto the ground beneath it. obslugaKolizjiZiemiaPowietrze runs a ground pass or
 * an air pass depending on the sign of forceCollision.Y. obslugaKolizjiZRegionami, and
 * obslugaKolizjiGracz when asked, report overlapping regions through collisionWithRegion and
 * IOnEnter.onEnter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Oozi.Model;
using IndieEngine;

namespace Oozi
{
    public class CollisionManager
    {
        /// <summary>
        /// Static scratch list shared by every CollisionManager instance and cleared at the start
        /// of each obslugaKolizjiGracz1 call; obliczKorekteWysokosciDoRegionowPodPrzedmiotem
        /// receives it as a parameter of the same name.
        /// </summary>
        private static List<IRegion> regionyKolizjiPodPrzedmiotem = new List<IRegion>(10);
        private Level level;
        /// <summary>
        /// Index of the solid items, used by the push-out passes; boxMapRegion below holds the
        /// region-layer items used only for overlap notifications.
        /// </summary>
        private BoxMap<IRegion> boxMapCollision;
        private BoxMap<IRegion> boxMapRegion;

        /// <summary>
        /// Static, so shared across instances; obslugaKolizjiGracz clears both lists and lets
        /// CollisionChecker.sprawdzDokladneKolizji fill them on every call.
        /// </summary>
        private static List<CollisionResponse> collisionResponses = new List<CollisionResponse>();
        private static List<CollisionResponse> grounds = new List<CollisionResponse>();

        string name = "Collision Manager";

        /// <summary>
        /// Push-out vectors collected by sprawdzDokladneKolizji and summed into forceCollision by
        /// obslugaKolizjiGracz.
        /// </summary>
        List<Vector2> vectors = new List<Vector2>();

        public CollisionManager(Level level)
        {
            this.level = level;
            // Both indexes take their extent from element 1 of getLevelSize().
            boxMapCollision = new BoxMap<IRegion>(level.getLevelSize()[1], new Vector2(300, 300));
            boxMapRegion = new BoxMap<IRegion>(level.getLevelSize()[1], new Vector2(300, 300));

            // Only items present now are indexed; anything added later is found only if it goes
            // through addCollision or one of the add...ToBoxMap methods.
            foreach (var item in level.getLevelDefinition().collisionLayer.items)
            {
                boxMapCollision.add(item);
            }
            foreach (var item in level.getLevelDefinition().regionLayer.items)
            {
                boxMapRegion.add(item);
            }
        }

        /// <summary>
        /// Updates both the layer list and the index, so getStatistic's count and the queries
        /// agree.
        /// </summary>
        public void addCollision(IRegion region)
        {
            level.getLevelDefinition().collisionLayer.items.Add(region);
            boxMapCollision.add(region);
        }

        public void removeCollision(IRegion region)
        {
            level.getLevelDefinition().collisionLayer.items.Remove(region);
            boxMapCollision.remove(region);
        }

        /// <summary>
        /// Touches only the index: the item stays in the collision layer and in getStatistic's
        /// count but is no longer returned by queries until addCollisionToBoxMap puts it back.
        /// </summary>
        public void removeCollisionFromBoxMap(IRegion region)
        {
            boxMapCollision.remove(region);
        }

        public void addCollisionToBoxMap(IRegion region)
        {
            boxMapCollision.add(region);
        }

        public void removeCollisionFromRegionsBoxMap(IRegion region)
        {
            boxMapRegion.remove(region);
        }

        public void addCollisionToRegionsBoxMap(IRegion region)
        {
            boxMapRegion.add(region);
        }

        /// <summary>
        /// True when the region's box starts at a larger Y than the object's box ends and overlaps
        /// it in X. The X test accepts a region that covers the object's left edge, its right edge,
        /// or lies strictly inside it. Example: object X 10..20 and region X 15..40 pass the second
        /// test (15 &lt;= 20 and 40 &gt;= 20).
        /// </summary>
        private bool czyRegionZnajdujeSiePodPrzedmiotem(RegionShape ksztaltRegionu, BoundingBox boundingBoxRegionu, BoundingBox tymczasowyBoundingBoxDlaPrzedmiotu)
        {
            if (boundingBoxRegionu.Min.Y > tymczasowyBoundingBoxDlaPrzedmiotu.Max.Y)
            {
                if (boundingBoxRegionu.Min.X <= tymczasowyBoundingBoxDlaPrzedmiotu.Min.X && boundingBoxRegionu.Max.X >= tymczasowyBoundingBoxDlaPrzedmiotu.Min.X)
                    return true;
                else if (boundingBoxRegionu.Min.X <= tymczasowyBoundingBoxDlaPrzedmiotu.Max.X && boundingBoxRegionu.Max.X >= tymczasowyBoundingBoxDlaPrzedmiotu.Max.X)
                    return true;
                else if (boundingBoxRegionu.Min.X > tymczasowyBoundingBoxDlaPrzedmiotu.Min.X && boundingBoxRegionu.Max.X < tymczasowyBoundingBoxDlaPrzedmiotu.Max.X)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Measures each region's distance from the object at the position translation +
        /// forceCollision and keeps the smallest positive one. With distances 30, 8 and -2 from box
        /// regions the result is 8; if a Poly region measured last gave 5, the result is 5.
        /// </summary>
        private float obliczKorekteWysokosciDoRegionowPodPrzedmiotem(List<IRegion> regionyKolizjiPodPrzedmiotem, IPhysics przedmiot)
        {
            // 100 doubles as "nothing found"; callers act only on results between 0 and 10, so 100
            // never causes a snap.
            float minimalnaKorektaWysokosci = 100;
            float korektaWysokosci = 0;

            Vector2 tymczasowyWektorPozycjiPoPrzesunieciu = przedmiot.translation + przedmiot.forceCollision;

            float minimalnaKorektaWysokosciPochyłuWGóre = 100;

            foreach (IRegion regionKolizji in regionyKolizjiPodPrzedmiotem)
            {
                korektaWysokosci = CollisionUtils.odlegloscDoObiektuPodObiektemA(przedmiot, regionKolizji, tymczasowyWektorPozycjiPoPrzesunieciu);

                if (regionKolizji.shape == RegionShape.Poly)
                {
                    // Upward slopes take priority: the last Poly distance wins when it is
                    // smaller than the general minimum, even if it is zero or negative.
                    minimalnaKorektaWysokosciPochyłuWGóre = korektaWysokosci;
                }

                if (korektaWysokosci < minimalnaKorektaWysokosci && korektaWysokosci>0)
                {
                    minimalnaKorektaWysokosci = korektaWysokosci;
                };
            }

            if (minimalnaKorektaWysokosciPochyłuWGóre < minimalnaKorektaWysokosci)
            {
                return minimalnaKorektaWysokosciPochyłuWGóre;
            }

            return minimalnaKorektaWysokosci;
        }

        /// <summary>
        /// For each live candidate that passes the ground filter, the method adds that region's
        /// push-out vector when the region will overlap after the move. It records the region for
        /// height correction when the region is a Poly whose outline will overlap, or when it lies
        /// under the object. It then sums the vectors into forceCollision and may snap the object
        /// down onto the nearest ground.
        /// </summary>
        public void obslugaKolizjiGracz1(IPhysics przedmiot, float timeUnit)
        {
            List<Vector2> skladoweWektoraDocelowegoPrzedmiotu = new List<Vector2>();

            ResultatKolizji sprawdzenieKolizji;

            float korektaWysokosci = 0;

            regionyKolizjiPodPrzedmiotem.Clear();

            foreach (IRegion region in this.boxMapCollision.findItems(przedmiot))
            {
                if (region.dead)
                    continue;

                // The object's box is moved by the world difference so that it can be compared
                // directly with the region's own box.
                Vector3 tymczasowyWektorPozycjiPoPrzesunieciu = przedmiot.world - region.world;
                BoundingBox tymczasowyBoundingBoxDlaPrzedmiotu = Utils.moveBoundingBox(przedmiot.collisionBox.boundingBox, tymczasowyWektorPozycjiPoPrzesunieciu);

                if (czySprawdzacKolizjeZZiemia(region, tymczasowyBoundingBoxDlaPrzedmiotu, przedmiot))
                {
                    sprawdzenieKolizji = CollisionUtils.sprawdzKolizjeZiemia(przedmiot, region, przedmiot.translation);

                    if (sprawdzenieKolizji.czyBedzieWKolizjiPoPrzesunieciu)
                    {
                        skladoweWektoraDocelowegoPrzedmiotu.Add(sprawdzenieKolizji.minimalnyWektorWypchniecieObiektuZKolizji);
                    }

                    if ((region.shape == RegionShape.Poly && sprawdzenieKolizji.czyObrysBedzieWKolizjiPoPrzesunieciu) || czyRegionZnajdujeSiePodPrzedmiotem(region.shape, region.collisionBox.boundingBox, tymczasowyBoundingBoxDlaPrzedmiotu))
                    {
                        regionyKolizjiPodPrzedmiotem.Add(region);
                    };
                }
            }

            przedmiot.forceCollision = Vector2.Zero;

            foreach (Vector2 wektor in skladoweWektoraDocelowegoPrzedmiotu)
            {
                przedmiot.forceCollision += wektor;
            }

            if (regionyKolizjiPodPrzedmiotem.Count > 0)
            {
                korektaWysokosci = obliczKorekteWysokosciDoRegionowPodPrzedmiotem(regionyKolizjiPodPrzedmiotem, przedmiot);
            }

            // Snaps only across a small gap (strictly between 0 and 10) when there is no vertical
            // push and no jump in progress; larger gaps are left to gravity.
            if (korektaWysokosci > 0 && korektaWysokosci < 10 && przedmiot.forceCollision.Y == 0)
            {
                if (przedmiot.forceJump == 0)
                {
                    // One step of gravity distance, e.g. FORCE_GRAVITY 2000 and timeUnit 0.016
                    // give 0.512. Storing it as negative Y makes obslugaKolizjiZiemiaPowietrze
                    // take the ground pass on the next check.
                    float sila = przedmiot.FORCE_GRAVITY * timeUnit * timeUnit;

                    przedmiot.translation = new Vector2(przedmiot.translation.X, przedmiot.translation.Y + korektaWysokosci);
                    przedmiot.velocity = new Vector2(przedmiot.velocity.X, 0);
                    przedmiot.forceGravity = 0;
                    przedmiot.forceJump = 0;

                    przedmiot.forceCollision = new Vector2(przedmiot.forceCollision.X, -sila);
                }
            }
        }

        /// <summary>
        /// Calls collisionWithRegion with a zero vector, and onEnter for IOnEnter regions, on every
        /// call in which the boxes intersect, not only on the first.
        /// </summary>
        public void obslugaKolizjiZRegionami(IPhysics przedmiot)
        {
            List<IRegion> obszaryZKtorymiMoliBycKolizja = this.boxMapRegion.findItems(przedmiot);

            foreach (IRegion obszarZKtorymMozeByKolizja in obszaryZKtorymiMoliBycKolizja)
            {
                if (obszarZKtorymMozeByKolizja.dead)
                    continue;

                Vector3 tymczasowyWektorPozycjiPoPrzesunieciu = przedmiot.world - obszarZKtorymMozeByKolizja.world;
                BoundingBox tymczasowyBoundingBoxDlaPrzedmiotu = Utils.moveBoundingBox(przedmiot.collisionBox.boundingBox, tymczasowyWektorPozycjiPoPrzesunieciu);

                if (tymczasowyBoundingBoxDlaPrzedmiotu.Intersects(obszarZKtorymMozeByKolizja.collisionBox.boundingBox))
                {
                    przedmiot.collisionWithRegion(obszarZKtorymMozeByKolizja, new Vector2());
                    if (obszarZKtorymMozeByKolizja is IOnEnter)
                    {
                        var item = obszarZKtorymMozeByKolizja as IOnEnter;
                        item.onEnter(przedmiot);
                    }
                }
            }
        }

        /// <summary>
        /// With 42 items in the collision layer this returns "Collision Manager[k42 avg0]".
        /// </summary>
        public string getStatistic() 
        {
            return String.Format("{0}[k{1} avg{2}]", name, level.getLevelDefinition().collisionLayer.items.Count, 0);
        }

        /// <summary>
        /// Collision regions always pass. TopSolid regions pass only while the object is falling
        /// (forceJump &lt; forceGravity) and the region's top is less than 5 units above the
        /// object's bottom. Example: region Min.Y 100 and object Max.Y 103 give -3 and pass; Max.Y
        /// 110 gives -10 and fails, so the object is not pushed up through the platform.
        /// </summary>
        private bool czySprawdzacKolizjeZZiemia(IRegion region, BoundingBox tymczasowyBoundingBoxDlaPrzedmiotu, IPhysics przedmiot)
        {
            return (RegionType.Collision == region.type
                || ((RegionType.TopSolid == region.type) && (przedmiot.forceJump < przedmiot.forceGravity)
                && ((region.collisionBox.boundingBox.Min - tymczasowyBoundingBoxDlaPrzedmiotu.Max).Y) > -5));
        }

        public void obslugaKolizjiZiemiaPowietrze(IPhysics przedmiot)
        {
            // A negative Y push is what the snaps in this class leave behind, so it selects the
            // ground pass.
            if (przedmiot.forceCollision.Y < 0)
            {
                obslugaKolizjiZZiemia(przedmiot);
            }
            else
            {
                obslugaKolizjiWPowietrzu(przedmiot);
            }
        }

        public void obslugaKolizjiZZiemia(IPhysics przedmiot)
        {
            // Queries the index at the object's current translation offset.
            obslugaKolizjiZZiemia(przedmiot, this.boxMapCollision.findItems(przedmiot, new Vector3(przedmiot.translation, 0)));
        }

        /// <summary>
        /// Takes x from the first response whose x is non-zero and takes the smallest y. A 0 is
        /// treated as unset and is replaced by the next value: y values 0, 5, 3 end with korektaY
        /// 3.
        /// </summary>
        public void obslugaKolizjiZZiemia(IPhysics przedmiot, List<IRegion> collisions)
        {
            float czyZnajdujeSieNaziemi = 0;
            float korektaY = 0;
            CollisionResponse? sprawdzenieKolizjiDlaPojedynczegoRegionu = null;

            foreach (IRegion region in collisions)
            {
                if (region.dead)
                    continue;
                sprawdzenieKolizjiDlaPojedynczegoRegionu = CollisionChecker.sprawdzKolizjeTylkoZiemia(przedmiot, region, new Vector3(przedmiot.translation, 0));

                if (sprawdzenieKolizjiDlaPojedynczegoRegionu != null)
                {
                    if (korektaY == 0)
                    {
                        korektaY = sprawdzenieKolizjiDlaPojedynczegoRegionu.Value.y;
                    }

                    if (czyZnajdujeSieNaziemi == 0)
                    {
                        czyZnajdujeSieNaziemi = sprawdzenieKolizjiDlaPojedynczegoRegionu.Value.x;
                    }

                    if (korektaY > sprawdzenieKolizjiDlaPojedynczegoRegionu.Value.y)
                    {
                        korektaY = sprawdzenieKolizjiDlaPojedynczegoRegionu.Value.y;
                    }
                }
            }

            przedmiot.forceCollision = new Vector2(czyZnajdujeSieNaziemi, korektaY);
        }

        /// <summary>
        /// Unlike the ground pass, this adds up x and y across all responses.
        /// </summary>
        public void obslugaKolizjiWPowietrzu(IPhysics przedmiot)
        {
            float czyZnajdujeSieNaziemi = 0;
            float korektaY = 0;
            CollisionResponse? sprawdzenieKolizjiDlaPojedynczegoRegionu = null;

            foreach (IRegion region in this.boxMapCollision.findItems(przedmiot))
            {
                if (region.dead) continue;

                sprawdzenieKolizjiDlaPojedynczegoRegionu = CollisionChecker.sprawdzKolizjeTylkoPowietrze(przedmiot, region, new Vector3(przedmiot.translation, 0));

                if (sprawdzenieKolizjiDlaPojedynczegoRegionu != null)
                {
                    czyZnajdujeSieNaziemi += sprawdzenieKolizjiDlaPojedynczegoRegionu.Value.x;
                    korektaY += sprawdzenieKolizjiDlaPojedynczegoRegionu.Value.y;
                }
            }

            przedmiot.forceCollision = new Vector2(czyZnajdujeSieNaziemi, korektaY);
        }

        /// <summary>
        /// Clears the shared lists, collects exact overlaps at the current translation, sums their
        /// vectors, and optionally notifies the overlapped regions. It then either applies the sum
        /// or, when the object is resting, snaps it to the ground.
        /// </summary>
        public void obslugaKolizjiGracz(IPhysics regionA, float timeUnit, bool checkRegionCollisions)
        {
            collisionResponses.Clear();
            grounds.Clear();
            vectors.Clear();
            Vector2 forceCollision = Vector2.Zero;
            Vector3 translation = new Vector3(regionA.translation, 0);
            foreach (IRegion regionB in boxMapCollision.findItems(regionA, translation))
            {
                if (regionB.dead) continue;

                CollisionChecker.sprawdzDokladneKolizji(regionA, regionB, translation, collisionResponses, grounds, vectors);
            }

            foreach (Vector2 item in vectors)
            {
                forceCollision += item;
            }

            if (checkRegionCollisions)
            {
                foreach (CollisionResponse collisionResponse in collisionResponses)
                {
                    regionA.collisionWithRegion(collisionResponse.region, Vector2.Zero);
                    if (collisionResponse.region is IOnEnter)
                    {
                        var item = collisionResponse.region as IOnEnter;
                        item.onEnter(regionA);

                    }
                }
            }

            // Snaps only when ground was touched, there is no push, no jump, and forceGravity is
            // within 1 of a single step of gravity (timeUnit × FORCE_GRAVITY).
            if (grounds.Count() > 0 && forceCollision == Vector2.Zero && regionA.forceJump == 0 && Math.Abs(regionA.forceGravity - (timeUnit * regionA.FORCE_GRAVITY))<1)
            {
                float correctY = 0;
                CollisionResponse? collisionResponse = null;
                foreach (CollisionResponse collisionResponse2 in grounds)
                {
                    collisionResponse = CollisionChecker.sprawdzKolizjeTylkoZiemia(regionA, collisionResponse2.boxA,
                        collisionResponse2.region, collisionResponse2.boxB, translation);
                    if (collisionResponse != null)
                    {
                        if (correctY == 0)
                        {
                            correctY = collisionResponse.Value.y;
                        }

                        if (correctY > collisionResponse.Value.y)
                        {
                            correctY = collisionResponse.Value.y;
                        }
                    }
                }

                // With correctY 4 the object moves down 6 and keeps forceCollision (0,-2) as its
                // on-ground marker. If every ground check returns null, correctY stays 0 and the
                // object still moves down 2.
                if (correctY < 10)
                {
                    regionA.translation += new Vector2(0, correctY + 2);
                    regionA.forceCollision = new Vector2(0, -2);
                }
                else
                {
                    regionA.forceCollision = Vector2.Zero;
                }
            }
            else
            {
                regionA.forceCollision = forceCollision;
            }
        }
    }
}
