/*
 * An enemy that fades in without gravity for its first second, then rolls on the ground under
 * gravity until a remove region marks it dead. The world number picks the variant. World 1 uses
 * hedgehog spawn and remove effects. World 2 swaps in a larger collision box, uses a different
 * spawn offset, emits idle particles and a continuous rolling sound, and after two seconds sets
 * speed by forceCollision. reset leaves it dead, undrawn and with lifeTime zero, so whatever
 * revives it gets the one-time spawn step on the next update.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using IndieEngine;
using Oozi.Model;

namespace Oozi
{
    public class EnemyRolling : Enemy
    {
        /// <summary>
        /// Seconds since the last reset, summed from timeUnit after the spawn checks, so it is
        /// exactly 0 only on the first update.
        /// </summary>
        private float lifeTime;
        /// <summary>
        /// Countdown re-armed to 0.05 s, giving about twenty idle particles per second in world 2.
        /// </summary>
        private float spawnParticleTime;
        private String startAnimationName;

        public EnemyRolling(ModelGameObject gameObject, String startAnimationName)
            : base(gameObject)
        {
            this.startAnimationName = startAnimationName;
        }

        public override void LoadContentForEnemy()
        {

            startAnimation = loadAnimation(startAnimationName);

            if (level.WorldNumber == 2)
                Utils.changeCollisionBox(this, new Vector3[] { new Vector3(20, 20, 0), new Vector3(180, 180, 0) });

        }
        public override void UpdateForEnemy()
        {




            if (lifeTime < 1)
            {
                velocity = new Vector2(MOVE_SPEED, 0);
                // An exact comparison works because reset writes 0 and the increment comes later
                // in the same update.
                if (lifeTime == 0)
                {
                    if (level.WorldNumber == 1)
                    {
                        // The spawn offset moves world once, by an amount that depends on facing
                        // direction.
                        world = world + new Vector3(direction == Direction.Left ? 10 : -90, -60f, 0);
                        TheGame.Get.ParticleManager.TriggerParticle(direction == Direction.Left ? "enemySpawnLeft" : "enemySpawnRight", world + collisionBox.center);
                        Level.Get.playSound("Hedgehog_Spawn", WorldCenter);
                    }
                    if (level.WorldNumber == 2)
                    {
                        world = world + new Vector3(direction == Direction.Left ? 10 : -190, -79, 0);
                        TheGame.Get.ParticleManager.TriggerParticle(direction == Direction.Left ? "rollingStoneSpawnLeft" : "rollingStoneSpawnRight", world + collisionBox.center);
                    }
                }
                DrawEnabled = true;
                

                GroundCollisionEnabled = false;
                GravityEnabled = false;
                // Fades in over half a second: at lifeTime 0.25 this gives 0.5, and from 0.5
                // onward it stays 1.
                Transparency = Math.Min(lifeTime * 2, 1);
            }
            else
            {
                
                GravityEnabled = true;
                GroundCollisionEnabled = true;
            }
            lifeTime += timeUnit;

          
            groundMoveHandler(level);
            updateProtectionTime();
            regionCollisionHandler(level);

            spawnParticleTime -= timeUnit;
            if (spawnParticleTime < 0)
            {
                spawnParticleTime = 0.05f;
                if (level.WorldNumber == 2)
                    TheGame.Get.ParticleManager.TriggerParticle("rollingStoneIdle", world + collisionBox.center + new Vector3(0,60,0));
            }
            if (level.WorldNumber == 2)
                level.playContinuousSound("RollingStone_Move2", world + collisionBox.center);

            // After two seconds in world 2, with no collision force it keeps its vertical speed
            // and moves at 50. Otherwise it moves at MOVE_SPEED and its vertical speed is zeroed.
            if (level.WorldNumber == 2 && lifeTime > 2)
            {
                if (forceCollision == Vector2.Zero)
                    velocity = new Vector2(50, velocity.Y);
                else
                    velocity = new Vector2(MOVE_SPEED, 0);
            }

        }


        public override void collisionWithRegion(IRegion region, Vector2 response)
        {
            // Setting dead frees the enemy; the spawn region revives only dead pool members.
            if (RegionType.RemoveEnemyRegion == region.type)
            {
                dead = true;
                if (level.WorldNumber == 1)
                {
                    TheGame.Get.ParticleManager.TriggerParticle("hedgehogRemove", world + collisionBox.center);
                    Level.Get.playSound("Hedgehog_Remove", WorldCenter);
                }
                if (level.WorldNumber == 2)
                {

                    TheGame.Get.ParticleManager.TriggerParticle("rollingStoneRemove", world + collisionBox.center);
                    // Next(2) yields 0 or 1, so each removal sound is picked with equal odds.
                    level.playSound(CommonTools.Random.Next(2) == 0 ? "RollingStone_Remove" : "RollingStone_Remove2", world + collisionBox.center);
                }
            }

        }

        /// <summary>
        /// Replaces the base collision handling with obslugaKolizjiZiemiaPowietrze alone, timed by
        /// the profiler under this label.
        /// </summary>
        public override void obslugaKolizji()
        {
            Profiler.start("EnemyRolling.obslugaKolizjiZiemiaPowietrze");
            level.collisionManager.obslugaKolizjiZiemiaPowietrze(this);
            Profiler.end("EnemyRolling.obslugaKolizjiZiemiaPowietrze");
        }
        public override void reset()
        {
            base.reset();
            // Set after base.reset so the enemy stays inactive until a spawner clears dead.
            dead = true;
            visible = true;
            lifeTime = 0;
            DrawEnabled = false;
            
        }
    }
}
