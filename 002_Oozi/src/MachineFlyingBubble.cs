/*
 * Runs an air bubble in one of two modes, chosen by moveDirection. A bubble with no direction
 * stays put and emits idle particles every 0.1 s. When an airborne player touches it, it pops,
 * bounces the player and reappears after respawnTime. A bubble with a direction moves each frame
 * and, after half a second, checks ground and air collisions. Any collision response pops it, and
 * it is marked dead once the hide animation finishes. spawn and active start the show and hide
 * animations from outside.
 */
using IndieEngine;
using Oozi.Model;
using Microsoft.Xna.Framework;

namespace Oozi
{
    public class MachineFlyingBubble : Machine, IOnEnter, IReset, IPhysics
    {
        public AnimationDefinition idle;
        public AnimationDefinition idleToHide;
        AnimationDefinition hide;
        public AnimationDefinition hideToIdle;
        float respawnTime;
        bool makeBounceNextFrame;
        bool makeBounce;

        public float bounceForce;

        public Vector2 velocity { get; set; }
        public Vector2 forceCollision { get; set; }
        public Vector2 translation { get; set; }
        public float forceJump { get; set; }
        public float forceDoubleJump { get; set; }
        public float forceGravity { get; set; }
        public bool enabled { get; set; }
        public Vector2 moveDirection;
        float movementTime;
        float particleTime;

        /// <summary>
        /// Returns Unknown and ignores any assigned value, so this bubble never takes part in regular
        /// collision handling.
        /// </summary>
        public override CollisionType collisionType
        {
            get
            {
                return CollisionType.Unknown;
            }
            set
            {
            }
        }

        public void collisionWithRegion(IRegion region, Vector2 response)
        {
        }

        public MachineFlyingBubble(ModelGameObject gameObject)
            : base(gameObject)
        {

        }

        public override void LoadContentForMachine()
        {
            idle = loadAnimation("Idle");
            idleToHide = loadAnimation("Hide");
            // The hide animation is set to play once, because the moving branch waits for it to
            // finish before marking the bubble dead.
            idleToHide.isLooped = false;
            hideToIdle = loadAnimation("Show");

            // Script values default to a 3-second respawn and a bounce force of 1450.
            respawnTime = Utils.findFloatValue(script, "RESPAWN_TIME", 3.0f);
            bounceForce = Utils.findFloatValue(script, "BOUNCE_FORCE", 1450f);
            animation = idle;
        }

        public override void UpdateForMachine()
        {
            if (moveDirection != Vector2.Zero)
            {
                if (animation == idle)
                {
                    // The particle timer counts down and re-arms at 0.1 s, giving roughly ten
                    // trail particles per second while the bubble moves in the idle animation.
                    particleTime -= timeUnit;
                    if (animation == idle && particleTime < 0)
                    {
                        TheGame.Get.ParticleManager.TriggerParticle("W4_BubbleAir_Move",
                        world + collisionBox.center + new Vector3(0, -16, 0));
                        particleTime = 0.1f;
                    }
                }

                if (animation == hideToIdle || animation == idle)
                {
                    // The move for this frame scales the direction by the frame time.
                    translation = moveDirection * timeUnit;
                    // Cleared every frame so a value left from an earlier frame cannot trigger the
                    // pop below.
                    forceCollision = Vector2.Zero;

                    movementTime += timeUnit;
                    // Collisions are ignored for the first half second after spawn, because spawn
                    // resets movementTime.
                    if (movementTime > 0.5f)
                        level.collisionManager.obslugaKolizjiZiemiaPowietrze(this);

                    world += new Vector3(translation + forceCollision, 0);
                    // Any non-zero collision response pops the bubble: it starts the hide
                    // animation and plays the removal particle and sound.
                    if (forceCollision != Vector2.Zero)
                    {
                        animation = idleToHide;
                        TheGame.Get.ParticleManager.TriggerParticle("W4_BubbleAir_Remove",
                            world + collisionBox.center + new Vector3(0, 0, 0));

                        Level.Get.playSound("W4_Bubble_Remove", WorldCenter);
                    }
                }

                if (animation == idleToHide && isAnimationFinished())
                {
                    dead = true;
                }
            }
            else
            {
                particleTime -= timeUnit;
                if (animation == idle && particleTime < 0)
                {
                    TheGame.Get.ParticleManager.TriggerParticle("W4_BubbleAir_Idle",
                            world + collisionBox.center + new Vector3(0, 0, 0));
                    particleTime = 0.1f;
                }
            }

            // Only a stationary bubble respawns, after staying in the hide animation longer than
            // respawnTime. A moving one is marked dead instead.
            if (animation == idleToHide && animationTime > respawnTime && moveDirection == Vector2.Zero)
            {
                TheGame.Get.ParticleManager.TriggerParticle("waterBubbleShow", world + collisionBox.center);

                animation = hideToIdle;
            }
            else if (animation == hideToIdle && isAnimationEnd())
            {
                animation = idle;
            }

            // The bubble reacts only to an airborne player, so walking into it on the ground does
            // nothing.
            if (animation == idle && isCollisionWithPlayer() && !level.player.isOnGround())
            {
                animation = idleToHide;

                // The bubble still pops for a stomping or dead player, but only a live,
                // non-stomping player gets bounced.
                if (!level.player.isStomping() && !level.player.die)
                {
                    Level.Get.player.makeBounce(bounceForce);
                    level.player.ignoreWaterTime = 0.1f;
                }
                
                Level.Get.playSound("W4_Bubble_Remove", WorldCenter);

                

                TheGame.Get.ParticleManager.TriggerParticle("waterBubbleHide", world + collisionBox.center);
            }
        }

        public void onEnter(IRegion intruder)
        {
        }

        /// <summary>
        /// Pops the bubble from outside, but only while it is idle.
        /// </summary>
        public void active() { if (animation == idle) animation = idleToHide; }

        /// <summary>
        /// Starts the show animation and restarts the collision delay timer for a newly spawned
        /// bubble.
        /// </summary>
        public void spawn() { animation = hideToIdle;
        movementTime = 0;
        }

        public override void reset()
        {
            base.reset();
            // Whatever state it was in, reset returns the bubble to the idle animation.
            if (animation != idle)
                animation = idle;
        }
    }
}
