/*
 * Runs a ceiling trap that drops a pooled projectile when the player passes through its trigger
 * window. Definitions 1008 to 1010 are top traps that reuse an EnemyBullet and rearm themselves.
 * All others drop a MachineBullet item and stay spent until reset. The stage field steps from
 * armed (0) through wind-up (1) to released (2), and the trap itself hurts the player on contact
 * only before release.
 */
using System;
using Microsoft.Xna.Framework;
using Oozi.Model;
using IndieEngine;

namespace Oozi
{
    public class MachineFall : Machine
    {
        private AnimationDefinition idle, fall, idleToFall, fallToIdle;

        private Vector3 basePosition;
        private int stage;

        public const int TopTrap01ID = 1008;
        public const int TopTrap02ID = 1009;
        public const int TopTrap03ID = 1010;
        

        /// <summary>
        /// Selects the top-trap variant, which decides the animations loaded and the projectile
        /// used.
        /// </summary>
        private bool IsTopTrap
        {
            get
            {
                return gameObject.definitionId == TopTrap01ID 
                    || gameObject.definitionId == TopTrap02ID 
                    || gameObject.definitionId == TopTrap03ID;
            }
        }

        private MachineBullet fallingItem;
        private EnemyBullet fallingEnemy;

        public MachineFall(ModelGameObject gameObject)
            : base(gameObject)
        {

        }
        public override void LoadContentForMachine()
        {
            if (!IsTopTrap)
            {
                idle = loadAnimation("Idle");
                idleToFall = loadAnimation("Idle_To_Drop");
                fall = loadAnimation("Drop");
                fallToIdle = loadAnimation("Drop_To_Idle");

                animation = idle;

                ModelGameObject fallingGameObject = new ModelGameObject();
                // Built like MachineBullet.CreateBullet, but the item keeps its default death
                // offset instead of zero.
                fallingGameObject.id = -(10000 + gameObject.id);
                fallingGameObject.definitionId = 1134;
                fallingGameObject.world = gameObject.world + new Vector3(64, 18, 0f);
                fallingGameObject.type = RegionType.Object;
                fallingItem = new MachineBullet(fallingGameObject);
                fallingItem.LoadContent(level);
                fallingItem.dead = true;
                level.machineLayer.add(fallingItem);
            }
            else
            {
                idle = loadAnimation("Idle");
                // Top traps use a looped Null clip while triggered and load no drop clip, so fall
                // stays unset.
                idleToFall = loadAnimation("Null"); idleToFall.isLooped = true;
                fallToIdle = loadAnimation("null_to_idle");

                animation = idle;

                fallingEnemy = EnemyBullet.CreateBullet(level, gameObject, 1322);
                fallingEnemy.startParticle = "W4_TopTrap_Ammo_Start";
                fallingEnemy.flightParticle = "W4_TopTrap_Ammo_Fall";
                fallingEnemy.deathParticle = "W4_TopTrap_Ammo_Remove";
                fallingEnemy.startSound = "W4_TopTrap_Start";
                fallingEnemy.removeSound = "W4_TopTrap_Remove";
            }
            basePosition = world;
            // reset places the pooled projectile on this trap.
            reset();
        }

        public override void UpdateForMachine()
        {
            if (stage == 0 && animation == idle)
            {
                // Trigger window: under 100 apart in X and the player 0 to 500 greater in Y,
                // measured between half-centers.
                Vector3 vectorToPlayer = level.player.world + level.player.collisionBox.center / 2f - (world + collisionBox.center / 2f);
                if (Math.Abs(vectorToPlayer.X) < 100
                    && vectorToPlayer.Y > 0f && vectorToPlayer.Y < 500f)
                {
                    stage = 1;
                    animation = idleToFall;
                }
            }
            if (stage == 1)
            {
                // A normal trap waits 0.35 s into the wind-up clip. A top trap releases in the
                // same update it triggers, since stage 1 is checked right after being set.
                if (animationTime > 0.35f || IsTopTrap)
                {
                    if (!IsTopTrap)
                    {
                        animation = fall;
                    }
                    stage = 2;

                    if (!IsTopTrap)
                    {
                        fallingItem.stage = 1;
                        fallingItem.dead = false;
                        fallingItem.acceleration = new Vector2(0, 2000f);
                    }
                    else
                    {
                        // The enemy is reset and moved back to the trap before each drop, so one
                        // instance serves every cycle.
                        fallingEnemy.reset();
                        fallingEnemy.world = world;
                        fallingEnemy.dead = false;
                        fallingEnemy.acceleration = new Vector2(0, 2000f);
                    }
                }
            }
            // Only top traps rearm: 3 s into the Null clip they play the return clip, then idle,
            // and move the projectile back.
            if (IsTopTrap && stage == 2 && animationTime > 3f)
            {
                animation = fallToIdle;
                nextAnimation = idle;
                animationTime = 0f;
                fallingEnemy.world = world;
                stage = 0;
            }
            // Contact damage applies only while armed or winding up.
            if (stage == 0 || stage == 1)
            {
                if (isCollisionWithPlayer() && !level.player.die && !level.player.dead)
                {
                    level.player.makeDamage(this);
                }
            }

        }

        public override void reset()
        {
            base.reset();
            // The null checks cover whichever projectile this variant does not create.
            if (fallingItem != null)
                fallingItem.world = world;
            if (fallingEnemy != null)
                fallingEnemy.world = world;
            stage = 0;
            animation = idle;
        }
    }

}
