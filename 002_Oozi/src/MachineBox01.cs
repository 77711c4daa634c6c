/*
 * A box that stays put until triggered, then works through stages 1 to 5: idle, tipping with the
 * idleToFall animation, falling, playing the landing animation, and resting. While idle, and again
 * once landed, it registers a top-solid collision region with the level; while falling it kills
 * the player it overlaps. reset() returns it to its loaded position and stage 1.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Oozi.Model;

namespace Oozi
{
    public class MachineBox01 : MachineBoxBase, IPhysics
    {
        AnimationDefinition idle;
        AnimationDefinition idleToFall;
        AnimationDefinition fall;
        AnimationDefinition fallToLand;
        AnimationDefinition land;

        /// <summary>
        /// Single region reused throughout: reset() re-registers it beside the idle box, execute()
        /// unregisters it, and stage 3 registers it at the landed position.
        /// </summary>
        Region collision;

        /// <summary>
        /// Read from the FALL_RIGHT script action; picks the sideways push while tipping and the
        /// idle region's offset.
        /// </summary>
        public bool fallRight;

        /// <summary>
        /// Stage 1 to 5; only stages 2, 3 and 4 do work in the update switch.
        /// </summary>
        int stage = 1;

        Vector3 basePosition;

        public MachineBox01(ModelGameObject gameObject)
            : base(gameObject)
        {
            Utils.changeCollisionBox(this, gameObject.size);
        }

        public override void LoadContentForMachine()
        {
            idle = loadAnimation("Idle");
            idleToFall = loadAnimation("Idle_to_Fall");
            fall = loadAnimation("Fall");
            fallToLand = loadAnimation("Fall_to_Land");
            land = loadAnimation("Land");

            animation = idle;
            vertexs = animation.GetVerticesForFrame(0);
            texture = animation.texture;

            collision = new Region();
            collision.type = RegionType.Collision;
            collision.shape = RegionShape.Box;

            FORCE_GRAVITY = 400;
            forceGravity = FORCE_GRAVITY;

            // Captured before reset() so every reset returns the box to where it was when content
            // was loaded.
            basePosition = world;

            string[] result = Utils.findAction(script, "FALL_RIGHT");
            // Only a first argument equal to true, in any letter case, sets fallRight; a missing
            // action leaves it unchanged.
            if (result != null && result[0].Equals("true", StringComparison.InvariantCultureIgnoreCase))
                fallRight = true;          
            reset();
        }


        public override void UpdateForMachine()
        {
            // Region collisions are skipped only when the box is floating and in stage 5, e.g.
            // after EnterWater has landed it.
            if ( !isFloating || stage != 5)
                level.collisionManager.obslugaKolizjiZRegionami(this);
            

            base.UpdateForMachine();

            switch (stage)
            {
                case 2:

                    level.collisionManager.obslugaKolizjiZiemiaPowietrze(this);
                    // While tipping, any collision response shifts the box 350 × timeUnit along X,
                    // toward +X when fallRight is set and toward −X otherwise.
                    if (forceCollision != Vector2.Zero)
                    {
                        world = world - new Vector3(350 * timeUnit * (fallRight ? -1 : 1),0,0);
                    }
                    if (isAnimationEnd())
                    {
                        animation = fall;
                        stage = 3;
                    }

                    // Falling physics start 0.18 into the tipping animation, before it ends, so
                    // the drop overlaps the tip.
                    if (animationTime > 0.18f)
                        handleFall();

                    break;
                case 3:
                    handleFall();
                    checkPlayerKill();
 
                    // Any vertical collision response ends the fall: gravity stops, the landing
                    // animation starts and the region is registered at the box's landed position.
                    if (forceCollision.Y != 0)
                    {
                        forceGravity = 0;
                        stage = 4;
                        animation = fallToLand;
                        TheGame.Get.ParticleManager.TriggerParticle("boxLand", world + collisionBox.center * new Vector3(1, 1.5f, 1));
                        level.playSound("Player_Stomp_Land", world);
                        collision.world = world;
                        collision.collisionBox = collisionBox;
                        level.collisionManager.addCollision(collision);
                    }
                    break;

                case 4:
                    if (isAnimationEnd())
                    {
                        landed();
                    }
                    break;
            }
        }

        void landed()
        {
            stage = 5;
            animation = land;
        }

        void handleFall()
        {
            if (animationTime > 1.73f)
            {
                forceJump = 0;
            }

            Fall(timeUnit);
            // The vertical step is fall velocity times timeUnit, e.g. 200 with timeUnit 0.016
            // moves 3.2.
            translation = new Vector2(0, fallVelocity) * timeUnit;
            level.collisionManager.obslugaKolizjiZiemiaPowietrze(this);
            world += new Vector3(translation + forceCollision, 0);
            if (forceCollision.Y < 0)
            {
                forceGravity = 0;
            }
        }


        public override void handleRegionTrigger(IRegion region)
        {
            if (animation == idle)
            {
                animation = idleToFall;
                stage = 2;

            }
            
        }

        public override void execute(IRegion source, IRegion executedBy)
        {
            if (animation == idle)
            {
                animation = idleToFall;
                stage = 2;
                // The idle region is unregistered as tipping starts; stage 3 adds it back on
                // landing.
                level.collisionManager.removeCollision(collision);
                collision.collisionType = CollisionType.TopSolid;
            }
        }

        public override void reset()
        {
            base.reset();
            forceGravity = FORCE_GRAVITY;
            animation = idle;
            stage = 1;
            world = basePosition;

            collision.collisionBox = collisionBox;
            level.collisionManager.removeCollision(collision);
            collision.world = basePosition - new Vector3(0, 200, 0);

            // The idle region sits offset from the box by −0.25 or 0.7 of the box centre's X and
            // −14 in Y, e.g. centre X 40 gives −10 or 28.
            collision.world = world + new Vector3(collisionBox.center.X*(fallRight?-0.25f:0.7f),-14,0);
            collision.collisionBox = collisionBox;
            collision.collisionType = CollisionType.TopSolid;
            level.collisionManager.addCollision(collision);
        }

        public void checkPlayerKill()
        {
            // The player's offset from the box moves the player's box into the box's frame, e.g.
            // player at (110, 50) and box at (100, 0) shift it by (10, 50).
            Vector3 posun = level.player.world - world;

            BoundingBox boundingBox = gameObject.collisionBox.boundingBox;
            bool res = Utils.moveBoundingBox(level.player.collisionBox.boundingBox, posun).Intersects(boundingBox);

            // Only a player not already dying or dead is crushed; the region's type then changes
            // from TopSolid to Unknown.
            if (res && !level.player.die && !level.player.dead)
            {
                level.player.deadState.CrushedByBox = true;
                level.player.deadState.execute(level.player.getPlayerState());

                collision.collisionType = CollisionType.Unknown;
            }
        }

        #region Implamentacja IPhysics
        public Vector2 velocity { get; set; }

        public Vector2 forceCollision { get; set; }

        public Vector2 translation { get; set; }

        public float forceJump { get; set; }

        public float forceDoubleJump { get; set; }

        public float forceGravity { get; set; }

        public bool enabled { get; set; }

        public void collisionWithRegion(IRegion region, Vector2 response)
        {

        }

        public override void EnterWater()
        {
            base.EnterWater();
            // Water ends the fall at once, jumping straight to stage 5 with the land animation.
            landed();
        }
        #endregion
    }
}
