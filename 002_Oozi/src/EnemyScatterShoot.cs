/*
 * Drives an enemy that plays a fire animation on a cooldown and, partway through that animation,
 * launches a fan of up to four pooled bullets. It then handles player hits and stomps one of two
 * ways, chosen by the isFireMonster flag. LoadContentForEnemy builds the bullet pool once. Update
 * counts shootCooldown down, switches from idle to fire, and relaunches any dead bullets once the
 * fire animation passes 1.8. The shootCooldown and bulletsFired fields carry the firing cycle from
 * one frame to the next, and reset zeroes the cooldown.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Oozi.Model;
using IndieEngine;

namespace Oozi
{
    public class EnemyScatterShoot : Enemy
    {
        /// <summary>
        /// Pool of four bullets filled in LoadContentForEnemy; Update relaunches these entries and
        /// never creates new ones.
        /// </summary>
        List<MachineBullet> bullets = new List<MachineBullet>();
        AnimationDefinition idle;
        AnimationDefinition fire;
        AnimationDefinition hit;
        AnimationDefinition stomp;
        bool isFireMonster;
        /// <summary>
        /// Decreases by timeUnit on every Update, so starting at 0 lets the first volley begin on
        /// the first update with a positive timeUnit.
        /// </summary>
        float shootCooldown = 0;
        float bulletSpeed = 0;
        /// <summary>
        /// Makes sure bullets are released at most once per fire animation; it is cleared each time
        /// a new fire animation starts.
        /// </summary>
        bool bulletsFired = false;

        public EnemyScatterShoot(ModelGameObject gameObject, bool isFireMonster)
            : base(gameObject)
        {
            this.isFireMonster = isFireMonster;
           
        }

        public override void LoadContentForEnemy()
        {
            idle = loadAnimation("idle");
            fire = loadAnimation("fire");
            hit = loadAnimation("hit");
            stomp = loadAnimation("stomp");

            startAnimation = idle;

            onStompParticle = null;

            deathAnimation = stomp;

            // Four bullets, one for each fan angle chosen by index 0 to 3 in Update.
            for(int i=0; i < 4; i++)
            {
                // Names other than the two checked keep -1 and the particle settings that
                // CreateBullet gives them.
                int machineId = -1;
                if (this.name.Equals("W2_RockMonster_04"))
                {
                    machineId = 1150;
                }
                else if (this.name.Equals("W2_FireMonster_03"))
                {
                    machineId = 1154;
                }

                MachineBullet b = MachineBullet.CreateBullet(level, gameObject, machineId);

                bullets.Add(b);

                if (this.name.Equals("W2_RockMonster_04"))
                {
                    b.startParticle = null;
                    b.deathParticle = "greenAmmoRemove";
                    b.flightParticle = "greenAmmoFall";
                    b.startSound = null;
                }
                if (this.name.Equals("W2_FireMonster_03"))
                {
                    b.startParticle = null;
                    b.deathParticle = "fireAmmoRemove";
                    b.flightParticle = "fireAmmoFall";
                    b.startSound = null;
                }
            }

            distanceBasedActivation = 1000;

            // Reads BULLET_SPEED from the object's script, with 1000 passed as the fallback
            // argument.
            bulletSpeed = Utils.findFloatValue(script, "BULLET_SPEED",1000);
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime, float timeUnit)
        {
            base.Update(gameTime, timeUnit);

            shootCooldown -= timeUnit;

            // Firing starts only from idle, so a hit or stomp animation delays the volley until
            // idle returns; the cooldown then restarts at 5.
            if (shootCooldown < 0 && animation == idle)
            {
                animation = fire;
                nextAnimation = idle;
                shootCooldown = 5;
                bulletsFired = false;
            }

            // Bullets are released only once the fire animation passes 1.8, not at its start.
            if ((animation == fire && animationTime > 1.8f) && bulletsFired==false)
            {

                int i = 0;
                int listSize = bullets.Count;
                while(i < listSize)
                {
                    MachineBullet b = bullets[i];
                  
                    // Only bullets marked dead are relaunched; a bullet still in flight keeps its
                    // path, and that volley has fewer than four shots.
                    if(b.dead)
                    {
                        b.stage = 1;
                        b.dead = false;
                        b.movementTime = 0;

                        float angleStep = 0.1f;

                        // The angles are (0.5 + 0.1k)π for k = -1.5, -0.5, 0.5 and 1.5, which
                        // gives 0.35π, 0.45π, 0.55π and 0.65π: a fan spaced 0.1π and symmetric
                        // around 0.5π.
                        Vector2 f = CommonTools.fromAngle((0.5f + angleStep * -1.5f) * (float)Math.PI);
                        if(i==1)
                        {
                            f = CommonTools.fromAngle((0.5f + angleStep * -0.5f) * (float)Math.PI);
                        }
                        if(i==2)
                        {
                            f = CommonTools.fromAngle((0.5f + angleStep * 0.5f) * (float)Math.PI);
                        }
                        if(i==3)
                        {
                            f = CommonTools.fromAngle((0.5f + angleStep * 1.5f) * (float)Math.PI);
                        }
                        // Negates the Y component of the direction before it is scaled by
                        // bulletSpeed.
                        f *= new Vector2(1, -1);

                        b.velocity = f * bulletSpeed;

                        // Puts the bullet's collision-box center on the enemy's collision-box
                        // center.
                        b.world = world + collisionBox.center - b.collisionBox.center;
                        
                        // A constant +Y acceleration of 2000 bends each shot's path after launch.
                        b.acceleration = new Vector2(0, 2000);
                        level.playSound("IceAmmo_Start", b.world);
                    }
                    bulletsFired = true;
                    i++;
                }
               
            }
         
            updateProtectionTime();

            if (!isFireMonster)
            {
                this.onStomp(level, stomp);

                // Comparing the animation before and after onHitBounce plays the sound only on the
                // frame the hit animation begins, not on every frame of it.
                var lastHit = animation;

                this.onHitBounce(level, hit, idle);
                if (lastHit != hit && animation == hit)
                {
                    Level.Get.playSound("RockMonster_noHit", WorldCenter);
                }
            }
            else
            {
                // A fire monster takes damage from both hits and stomps, and returns to idle
                // afterwards.
                this.onHitDamage(level, hit, idle);
                this.onStompDamage(level, stomp, idle);
            }
            
            // The override below is empty, so player-contact handling runs only through this
            // direct base call at the end of Update.
            base.collisionWithPlayerHandler(level);
        }
        public override void collisionWithPlayerHandler(Level level)
        {

        }

        public override void reset()
        {
            base.reset();
            // A zero cooldown makes the enemy fire again as soon as it is idle after a reset.
            shootCooldown = 0;
        }
    }
}
