/*
 * Implements a pooled projectile that owners keep dead until launch, then activate by setting
 * stage 1, clearing dead and giving it an acceleration. Each update it clears the collision
 * response, plays start effects while movementTime is still zero, and resolves region collisions
 * unless in stage 3. It then runs the stage machine: stage 1 integrates motion, collides with
 * ground and damages the player; stage 2 waits for the animation to end; stage 3 is inert. A
 * non-bouncing bullet leaves stage 1 on terrain contact, a player hit or falling past the level,
 * while a bouncing one reflects. reset returns it to the dead, motionless stage 0.
 */
using System;
using Oozi.Model;
using Microsoft.Xna.Framework;
using IndieEngine;
using Microsoft.Xna.Framework.Input;

namespace Oozi
{
    class MachineBullet : Machine, IPhysics, IRegion, IBox
    {

        /// <summary>
        /// Seconds of flight accumulated by Fall; zero marks a bullet that has not yet moved.
        /// </summary>
        public float movementTime;
        public Vector2 acceleration;
        /// <summary>
        /// 0 idle, 1 falling, 2 showing the impact, 3 done.
        /// </summary>
        public int stage = 0;

        private Region collision;
        private AnimationDefinition idle;

        public String deathParticle, flightParticle, startParticle;
        public Vector3 deathParticleOffset;

        public String startSound, removeSound;
        /// <summary>
        /// When false, touching the player still damages it but does not end the flight.
        /// </summary>
        public bool removeOnPlayerHit = true;
        private bool playerHit;

        private float particleCooldown;

        public Boolean isBouncing = false;

        public MachineBullet(ModelGameObject gameObject) : base(gameObject) { }

        public override void LoadContentForMachine()
        {
            base.LoadContentForMachine();

            // Solid box region sharing this object's collisionBox; it is removed from the
            // collision manager on each falling update.
            collision = new Region();
            collision.type = RegionType.Collision;
            collision.shape = RegionShape.Box;
            collision.collisionBox = collisionBox;
            FORCE_GRAVITY = 400f;
            forceGravity = FORCE_GRAVITY;
            // Vertices and texture come from frame 0 of the animation current after the base load,
            // before idle is loaded.
            this.vertexs = animation.GetVerticesForFrame(0);
            this.texture = animation.texture;
            idle = loadAnimation("Idle");

            // load basic particles
            deathParticle = "icicleRemove";
            // Death effects spawn 40 units along Y from the box center by default; CreateBullet
            // zeroes this offset.
            deathParticleOffset = new Vector3(0, 40, 0);
            startParticle = "icicleStart";
            flightParticle = "icicleFall";

            startSound = "IceAmmo_Start";
            removeSound = "IceAmmo_Remove";
            UpdateAlways = true;
        }

        public static MachineBullet CreateBullet(Level level, ModelGameObject ownerGameObject, int definitionID)
        {
            ModelGameObject bulletModelGameobject = new ModelGameObject();
            // An owner with id 5 gives the bullet id -10005.
            bulletModelGameobject.id = -(10000 + ownerGameObject.id);
            bulletModelGameobject.definitionId = definitionID;
            bulletModelGameobject.world = ownerGameObject.world + new Vector3(64, 18, 0f);
            bulletModelGameobject.type = RegionType.Object;
            MachineBullet bullet = new MachineBullet(bulletModelGameobject);
            bullet.LoadContent(level);
            // Starts dead and already in the machine layer, waiting for its owner to launch it.
            bullet.dead = true;
            bullet.deathParticleOffset = Vector3.Zero;
            level.machineLayer.add(bullet);
            return bullet;
        }
		
        public override void Update(Microsoft.Xna.Framework.GameTime gameTime, float timeUnit)
        {
            base.Update(gameTime, timeUnit);

            // Cleared every update so the stage checks see only this frame's ground response.
            forceCollision = Vector2.Zero;

            // Start effects fire on each update while movementTime is still 0, which ends after
            // the first Fall call with a positive timeUnit.
            if (movementTime == 0)
            {
                if (startParticle != null)
                {
                    TheGame.Get.ParticleManager.TriggerParticle(startParticle, world +collisionBox.center);
                }
                if (startSound != null)
                {
                    level.playSound(startSound, world);
                }
                playerHit = false;
            }

            if (stage == 1) // falling
            {
                level.collisionManager.removeCollision(collision);
            }

            if (stage != 3)
            {
                level.collisionManager.obslugaKolizjiZRegionami(this);
            }

            base.UpdateForMachine();

            switch (stage)
            {
                case 1: // falling
                    handleFall();

                    // A non-bouncing bullet ends on any ground response, on a player hit when
                    // removeOnPlayerHit is set, or once Y passes the second level-size entry's Y
                    // plus 200, so beyond 2200 for a height of 2000. Gravity stops and the impact
                    // stage begins.
                    if ((!isBouncing && (forceCollision != Vector2.Zero || (((playerHit) && removeOnPlayerHit) || world.Y > level.getLevelSize()[1].Y + 200))))
                    {
                        forceGravity = 0;
                        stage = 2;
                        collision.world = world;
                        Kill(deathParticle);
                    }
                    if (isBouncing)
                    {
                        if (forceCollision != Vector2.Zero)
                        {
                            // Reflects along the dominant axis of the response: (5, -2) flips the
                            // X velocity, (1, -4) flips the Y velocity.
                            if (Math.Abs(forceCollision.X) > Math.Abs(forceCollision.Y))
                                velocity *= new Vector2(-1, 1);
                            else
                                velocity *= new Vector2(1, -1);
                            Level.Get.playSound("CannonAmmo_Remove", WorldCenter);
                        }
                        // Bouncing bullets are killed here but stay in stage 1.
                        if (playerHit && removeOnPlayerHit)
                        {
                            Kill(deathParticle);
                        }
                    }
                    break;
                case 2: // displaying collision begining 
                    if (isAnimationEnd())
                    {
                        landed();
                    }
                    break;
                case 3: // after collision disappeared
                    break;
            }

        }

        public void Kill(String particle)
        {
            // The dead flag guards the effects, so repeated calls trigger the particle and sound
            // once.
            if (!dead) // dead==removed
            {
                dead = true;
                TheGame.Get.ParticleManager.TriggerParticle(particle, world + collisionBox.center + this.deathParticleOffset);
                level.playSound(removeSound, world);
            }
        }

        /// <summary>
        /// Euler step with Y speed capped at 1800: at the 2000 acceleration MachineFall uses, a
        /// bullet starting from rest reaches the cap after 0.9 s.
        /// </summary>
        protected void Fall(float time)
        {
            velocity += acceleration * time;
            movementTime += time;
            if (velocity.Y > 1800f)
            {
                velocity = new Vector2(velocity.X, 1800f);
            }
        }

        private void handleFall()
        {
            Fall(timeUnit);
            translation = velocity * timeUnit;


            // Ground collision is skipped for the first 0.35 s of flight, so terrain overlapping
            // the launch point gives no response then.
            if (movementTime > 0.35f)
            {
            level.collisionManager.obslugaKolizjiZiemiaPowietrze(this);
            }
            world += new Vector3(translation + forceCollision, 0f);

            // A negative Y response stops gravity for the rest of this flight; reset restores it.
            if (forceCollision.Y < 0)
            {
                forceGravity = 0;
            }

			// Any overlap marks the hit and ends the flight, but damage needs a living player who
			// is not in PlayerHide.
			if(isCollisionWithPlayer())
				playerHit = true;
            if ((this.isCollisionWithPlayer() && !this.level.player.die && (!this.level.player.dead && !(this.level.player.currentState is PlayerHide))))
            {
                this.level.player.makeDamage(this);
                playerHit = true;
            }

            particleCooldown -= timeUnit;
            if (particleCooldown < 0)
            {
                // Resetting to 0 instead of adding a delay means the flight particle fires on
                // every update with a positive timeUnit.
                particleCooldown = 0;
                TheGame.Get.ParticleManager.TriggerParticle(flightParticle, world + this.collisionBox.center); //flight particle
            }
        }

        private void landed()
        {
            if (stage != 3)
            {
                stage = 3;
            }
        }

        public override void reset()
        {
            // Repositions the solid region on the current world and restores gravity, leaving the
            // bullet dead in stage 0 until launched again.
            base.reset();
            forceGravity = FORCE_GRAVITY;
            animation = idle;
            stage = 0;
            dead = true;

            movementTime = 0;
            playerHit = false;
            velocity = Vector2.Zero;
            acceleration = Vector2.Zero;
            collision.world = world;
            collision.collisionBox = collisionBox;
            collision.collisionType = CollisionType.Solid;
        }
        /// <summary>
        /// Region collision callback; it does nothing, and bullet motion relies on forceCollision
        /// instead.
        /// </summary>
        public void collisionWithRegion(IRegion region, Vector2 response)
        {

        }

        #region IPhysics Members

        /// <summary>
        /// Physics state exposed through IPhysics; velocity, forceCollision and translation drive
        /// handleFall.
        /// </summary>
        public Vector2 velocity { get; set; }
        public Vector2 forceCollision { get; set; }
        public Vector2 translation { get; set; }
        public float forceJump { get; set; }
        public float forceDoubleJump { get; set; }
        public float forceGravity { get; set; }
        public bool enabled { get; set; }

        #endregion



    }
}
