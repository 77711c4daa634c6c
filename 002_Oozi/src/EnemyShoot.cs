/*
 * Drives a stationary shooting enemy whose animations, bullet kind, bullet speed, firing rhythm
 * and damage handling are picked by its definition id. LoadContentForEnemy loads the animations,
 * fills a pool of five bullets and reads the cooldown list from the object's script. Update counts
 * a cooldown down by timeUnit, switches from idle to a fire animation when it drops below zero,
 * and once animationTime passes 0.3 revives one dead pooled bullet and places it in the machine
 * layer. Cooldowns cycle through the parsed list, and reset rewinds both the cooldown and the list
 * index.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Oozi.Model;

using IndieEngine;

namespace Oozi
{
    public class EnemyShoot: Enemy
    {
        /// <summary>
        /// Definition ids that select per-variant animations, bullet kinds, spawn offsets and which
        /// damage handlers run; FireMonster_3D_ID only changes the bullet spawn height.
        /// </summary>
        private const int FireMonster_04_ID = 691;
        private const int FireMonster_3D_ID = 693;
        private const int RadioactiveMonster_03_ID = 705;
        private const int BiohazardMonster_04_ID = 701;
 
        private AnimationDefinition idle;
        private AnimationDefinition fire;
        private AnimationDefinition hit;
        /// <summary>
        /// hit and stomp are loaded only in the fallback branch of LoadContentForEnemy, so they
        /// stay null for the other three ids.
        /// </summary>
        private AnimationDefinition stomp;
        /// <summary>
        /// Loaded only for the FireMonster_04 and RadioactiveMonster_03 ids.
        /// </summary>
        private AnimationDefinition fireHigh;
        /// <summary>
        /// Counts down by timeUnit each Update; a shot starts once it is below zero while idle, and
        /// it is then refilled from sequence.
        /// </summary>
        private float shootCooldown;
        /// <summary>
        /// Limits each fire animation to one launch; it is cleared when a fire animation starts and
        /// set when the launch point is reached.
        /// </summary>
        private bool bulletLaunched;
        private float bulletSpeed;
        /// <summary>
        /// Index of the next cooldown in sequence; it wraps around with a modulo.
        /// </summary>
        private int currentSequenceItem;
        
        /// <summary>
        /// Pool created once at load; a bullet is reused only while its dead flag is set, so at
        /// most five are in flight and a shot with no free bullet launches nothing.
        /// </summary>
        private List<MachineBullet> bullets = new List<MachineBullet>();
        /// <summary>
        /// Cooldowns between shots: the SEQ values from the script divided by 1000, or a single
        /// default value.
        /// </summary>
        private List<float> sequence = new List<float>();
        
        public override void LoadContentForEnemy()
        {
            // BiohazardMonster_04 gets no hit or dead animation; the
            // FireMonster_04/RadioactiveMonster_03 pair gets low and high shots plus bullet
            // immunity; every other id gets the full set.
            if (gameObject.definitionId == BiohazardMonster_04_ID)
            {
                idle = loadAnimation("move");
                fire = loadAnimation("fire");
            }
            else if (gameObject.definitionId == FireMonster_04_ID || gameObject.definitionId == RadioactiveMonster_03_ID)
            {
                idle = loadAnimation("idle");
                fire = loadAnimation("ShootLow");
                fireHigh = loadAnimation("ShootHigh");
                isImmuneToBullets = true;
            }
            else
            {
                idle = loadAnimation("idle");
                fire = loadAnimation("fire");
                hit = loadAnimation("hit");
                stomp = loadAnimation("dead");
            }

            startAnimation = idle;

            deathParticle = null;
            onStompParticle = null;

            // For variants that did not load stomp, this leaves deathAnimation null.
            deathAnimation = stomp;

            // The bullet kind is chosen by the object name for the fire bullet and by definition
            // id for the radioactive one; every other shooter gets the ice kind.
            for (int i = 0; i < 5; i++)
            {
                if (name.Equals("W2_FireMonster_04"))
                {
                    MachineBullet bullet = MachineBullet.CreateBullet(level, gameObject, 1154);
                    bullets.Add(bullet);
                    bullet.deathParticle = "fireAmmoRemove";
                    bullet.flightParticle = "fireAmmoFall";
                    bullet.startParticle = null;
                }
                else if (gameObject.definitionId == RadioactiveMonster_03_ID || gameObject.definitionId == BiohazardMonster_04_ID)
                {
                    MachineBullet bullet = MachineBullet.CreateBullet(level, gameObject, 876);
                    bullets.Add(bullet);
                    bullet.deathParticle = "radioactiveBallRemove";
                    bullet.flightParticle = "radioactiveBallFall";
                    bullet.startParticle = "radioactiveBallStart";
                }
                else
                {
                    MachineBullet bullet = MachineBullet.CreateBullet(level, gameObject, 1135);
                    bullets.Add(bullet);
                    bullet.deathParticle = "iceAmmoRemove";
                    bullet.flightParticle = "iceAmmoIdle";
                    bullet.startParticle = "iceAmmoStart";
                }
            }

            distanceBasedActivation = 3000f;

            // A BULLET_SPEED entry in the script overrides the default of 700.
            bulletSpeed = Utils.findFloatValue(script, "BULLET_SPEED", 700f);
            if(gameObject.definitionId == BiohazardMonster_04_ID)
            {
                // The biohazard variant reads the same key again with a default of 350, so an
                // explicit script value still wins.
                bulletSpeed = Utils.findFloatValue(script, "BULLET_SPEED", 350f);
                
            }
            if (script != null)
            {
                // Entries are separated by ';' and SEQ= holds comma-separated integers, e.g.
                // SEQ=1500,500 gives cooldowns 1.5 and 0.5 that Update alternates between; a
                // non-integer item makes int.Parse throw.
                foreach (string prop in gameObject.script.Split(';'))
                {
                    if (prop.StartsWith("SEQ="))
                    {
                        foreach (string item in prop.Substring("SEQ=".Length).Split(','))
                        {
                            sequence.Add((int.Parse(item, System.Globalization.CultureInfo.InvariantCulture) / 1000.0f));
                        }
                    }
                }
            }

            // Without a SEQ entry shots repeat every 2, or every 4 for the biohazard variant,
            // which also keeps sequence non-empty for the modulo in Update.
            if (sequence.Count == 0)
            {
                if (gameObject.definitionId != BiohazardMonster_04_ID)
                {
                    sequence.Add(2f);
                }
                else
                {
                    sequence.Add(4f);
                }
            }
            
            score = 0;
        }

        public EnemyShoot(ModelGameObject gameObject): base(gameObject)
        {

        }
        bool wasFiredLow;
        public override void Update(GameTime gameTime, float timeUnit)
        {
            base.Update(gameTime, timeUnit);

            // decrease cool time for shoot
            shootCooldown -= timeUnit;

            // The cooldown only keeps running while the player's X offset is under 200 and its Y
            // offset lies between 0 and 500, e.g. offsets (150, 300) let it run; anywhere else it
            // is pinned at 0.5, so no shot can start.
            if (gameObject.definitionId == BiohazardMonster_04_ID)
            {          
                // stop shooting while player is far
                Vector3 lenghtOfVectorPlayerAndEnemy = level.player.world+level.player.collisionBox.center/2 - (world+collisionBox.center/2);
                if (Math.Abs(lenghtOfVectorPlayerAndEnemy.X) < 200f && lenghtOfVectorPlayerAndEnemy.Y > 0 && lenghtOfVectorPlayerAndEnemy.Y < 500)
                {
                }
                else
                {
                    shootCooldown = 0.5f;
                }
            }
            
            // restart fire animation
            if (shootCooldown < 0 && animation == idle)
            {
                if(gameObject.definitionId != FireMonster_04_ID)
                {
                    animation = fire;
                }
                else
                {
                    wasFiredLow = false;
                    if(wasFiredLow)
                        animation = fireHigh;
                    else
                        animation = fire;
                }
                    
                // Idle is queued to follow the fire animation, and the shot-start branch above
                // only triggers while idle is playing.
                nextAnimation = idle;

                // Refills the cooldown and advances cyclically, e.g. with three entries the index
                // goes 0, 1, 2, 0.
                shootCooldown = sequence[currentSequenceItem];
                currentSequenceItem = (currentSequenceItem + 1) % sequence.Count;

                bulletLaunched = false;
            }

            if (animation == fire || animation == fireHigh)
            {
                // lunch bullet
                if (animationTime > 0.3f && !bulletLaunched)
                {
                    // This is set before the pool is searched, so a fire animation with no free
                    // bullet does not retry later in the same animation.
                    bulletLaunched = true;

                    foreach (MachineBullet bullet in bullets)
                    {
                        // Only the first dead bullet is revived; the break below keeps it to one
                        // bullet per shot.
                        if (bullet.dead)
                        {
                            // Stage, dead flag and flight time are reset so the reused bullet
                            // starts a fresh flight.
                            bullet.stage = 1;
                            bullet.dead = false;
                            bullet.movementTime = 0;

                            // Horizontal shot along the facing: the direction factor times
                            // bulletSpeed.
                            bullet.velocity = new Vector2(getDirectionFactor() * bulletSpeed, 0);
                            if(gameObject.definitionId == BiohazardMonster_04_ID)
                            {
                                // Biohazard aims at the player: with its centre at (0,0) and the
                                // player at (100,0), the enemy-minus-player vector (-100,0)
                                // normalizes to (-1,0), and scaling by 350 then negating gives
                                // (350,0).
                                bullet.velocity = -((world + collisionBox.center - (level.player.world + level.player.collisionBox.center)).NormalizedSafeCopy() * bulletSpeed).toVector2();
                            }

                            level.machineLayer.remove(bullet);
                            // Centres the bullet on the enemy's collision box by subtracting the
                            // bullet's own box centre.
                            bullet.world = world + collisionBox.center - bullet.collisionBox.center;

                            if (gameObject.definitionId == FireMonster_3D_ID)
                            {
                                bullet.world += new Vector3(0, 8, 0);
                            }
                            if (gameObject.definitionId == RadioactiveMonster_03_ID)
                            {
                                bullet.world += new Vector3(0, 28, 0);
                            }

                            if (gameObject.definitionId == FireMonster_04_ID)
                            {
                                // Y offsets: a low shot spawns 28 from the centre, and a high shot
                                // spawns 28 - 60 = -32.
                                bullet.world += new Vector3(getDirectionFactor() * 30, 28, 0);
                                if(animation == fireHigh)
                                    bullet.world += new Vector3(0, -60, 0);
                                if (direction == Direction.Right)
                                    bullet.world += new Vector3(-50, 0, 0);
                            }

                            level.machineLayer.add(bullet);

                            break;
                        }
                    }
                }
            }

            updateProtectionTime();
            
            // The animation is captured before onStomp so that a switch into stomp during this
            // frame can be detected and turned into player damage.
            AnimationDefinition prev = animation;
            if (gameObject.definitionId != FireMonster_04_ID && gameObject.definitionId != RadioactiveMonster_03_ID && gameObject.definitionId != BiohazardMonster_04_ID)
                onStomp(level, stomp);

            if (prev != stomp && animation == stomp)
            {
                level.player.makeDamage(this);
            }

            // Biohazard skips hit handling and the player-collision check; the other variants call
            // the base handler directly, because the override below has an empty body.
            if (gameObject.definitionId != BiohazardMonster_04_ID)
            {
                onHitDamage(level, hit, idle);

                // from enemy class
                base.collisionWithPlayerHandler(level);
            }
        }

        /// <summary>
        /// Empty, so a call through the virtual method does nothing; Update calls the base version
        /// itself for the variants that need it.
        /// </summary>
        public override void collisionWithPlayerHandler(Level level)
        {
        }

        public override void reset()
        {
            base.reset();

            // A zero cooldown lets the first shot after reset start as soon as the next Update
            // takes it below zero; the position is then set to the start point offset by -15 on Y.
            shootCooldown = 0;
            currentSequenceItem = 0;

            world = startPosition + new Vector3(0, -15, 0);
        }
    }
}
