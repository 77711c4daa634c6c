/*
 * An enemy that patrols the ground and stops to fire pooled bullets once it sees the player.
 * execute sets canSeePlayer when the player lies ahead in the facing direction, and Update clears
 * it near its end, so a sighting lasts one update unless execute reports it again. The animation
 * field serves as the state: move, move_To_Fire, stand and fire while the player is seen; stand,
 * stand_To_Move and move when not; stun states come from hits and stomps.
 */
#region

using System.Collections.Generic;
using IndieEngine;
using Microsoft.Xna.Framework;
using Oozi.Model;

#endregion

namespace Oozi
{
    public class EnemyShootOnSight : Enemy
    {
        private AnimationDefinition move, moveToFire, fire, stand, standToMove, stunHit, stunStomp, stun, stunToMove;

        private float shootCooldown;
        /// <summary>
        /// Latches once a bullet leaves during the current fire or move_To_Fire animation, and is
        /// cleared whenever one of those animations starts.
        /// </summary>
        private bool bulletLaunched;
        private bool canSeePlayer = false;
        private float bulletSpeed;


        public override void LoadContentForEnemy()
        {
            move = loadAnimation("move");
            moveToFire = loadAnimation("move_To_Fire");
            fire = loadAnimation("fire");
            stand = loadAnimation("stand");
            standToMove = loadAnimation("stand_To_Move");
            stunHit = loadAnimation("stunHit");
            stunStomp = loadAnimation("stunStomp");
            stun = loadAnimation("stun");
            stunToMove = loadAnimation("stun_To_Move");
            stunToMove.isLooped = false;

            standToMove.isLooped = false;

            moveToFire.isLooped = false;

            startAnimation = move;
            hitParticle = null;
            onStompParticle = null;
            deathAnimation = stunStomp;

            // Pool of five bullets built up front, created dead; each shot revives the first dead
            // one in list order, so later ones are only spares.
            for (var i = 0; i < 5; i++)
            {
                var bullet = EnemyBullet.CreateBullet(level, gameObject, 1214);

                bullets.Add(bullet);

                bullet.deathParticle="energyBall02Remove";
                bullet.flightParticle = "energyBall02Idle";
                bullet.startParticle = "energyBall02Start";
                bullet.removeSound = "CannonAmmo_Remove";
            }

            distanceBasedActivation = 3000;
            bulletSpeed = Utils.findFloatValue(script, "BULLET_SPEED", 700);
            MOVE_SPEED = 200;
            
        }

        private List<EnemyBullet> bullets = new List<EnemyBullet>();

        public EnemyShootOnSight(ModelGameObject gameObject) : base(gameObject)
        {
        }


        public override void Update(GameTime gameTime, float timeUnit)
        {
            base.Update(gameTime, timeUnit);

            // A shot happens during fire, or from 0.2 into move_To_Fire, but at most once per
            // animation because of the latch.
            if (animation == fire || (animation == moveToFire && animationTime >= 0.2f))
            {
                if (!bulletLaunched)
                {
                    bulletLaunched = true;

                    // The break below means only the first idle bullet is launched each cycle;
                    // bullets still in flight from an earlier shot are skipped.
                    foreach (var bullet in bullets)
                    {
                        if (!bullet.dead)
                        {
                            continue;
                        }

                        bullet.reset();
                       
                        bullet.dead = false;

                        // The spawn point is 40 units ahead along getDirectionFactor and 3 units
                        // up, e.g. (40, 3, 0) when the factor is 1; the horizontal velocity of 300
                        // uses the same factor.
                        var offset = new Vector3(40*getDirectionFactor(), 3, 0);

                        bullet.world = world + offset;

                        bullet.direction = direction;

                        level.addEnemyToEnemyLayer(bullet);

                        bullet.velocity = new Vector2(300*getDirectionFactor(), 0);

                        level.playSound("W3_Robot_Shoot", WorldCenter);
                        break;
                    }
                }
            }

            if (animation == moveToFire && isAnimationFinished())
            {
                animation = stand;
            }

            if (!canSeePlayer)
            {


                if (animation == fire && isAnimationFinished())
                {
                    animation = stand;
                }


                if (animation == stand && animationTime > 2)
                {
                    animation = standToMove;
                }


                // Ground movement and region checks run only in the move animation, so the enemy
                // stays in place while standing, firing or stunned.
                if (animation == move)
                {
                    groundMoveHandler(level);
                    regionCollisionHandler(level);
                }
            }
            else
            {
                if (animation == move)
                {
                    // A sighting while moving starts move_To_Fire and re-arms the latch, so that
                    // animation fires once it reaches 0.2.
                    animation = moveToFire;
                    bulletLaunched = false;
                }

                if (animation == fire && isAnimationFinished())
                {
                    animation = stand;
                }

                // While the player is seen, stand and fire alternate: each stand longer than 2
                // units of animationTime starts another fire with a fresh latch.
                if (animation == stand && animationTime > 2)
                {
                    animation = fire;
                    bulletLaunched = false;
                }
            }


            if (animation == standToMove && isAnimationFinished())
            {
                animation = move;
            }

            if (animation == stunToMove && isAnimationFinished())
            {
                animation = move;
            }


            updateProtectionTime();

            {
                // The animation is recorded before the hit and stomp checks, so the sound and
                // particle play only on the update where one of them switches to stun.
                var lastAnimation = animation;

                onHitBounce(level, stun, stunToMove);

                onStomp(level, stunStomp);


                if (lastAnimation != animation && animation == stun)
                {
                    level.playSound("W3_Robot_noHit", WorldCenter);
                    TheGame.Get.ParticleManager.TriggerParticle("enemyHit",
                        level.player.WorldCenter + new Vector3(0, 40, 0));
                }
                canSeePlayer = false;
                

                // The player-collision check runs here, after hits and stomps, through the base
                // handler; the override below is empty, so calls made through it do nothing.
                base.collisionWithPlayerHandler(level);
            }
        }


        public override void collisionWithPlayerHandler(Level level)
        {


        }

        public override void reset()
        {
            base.reset();

            shootCooldown = 0;
            // Reset places the enemy 15 units below its start position in Y and puts it back in
            // the move animation.
            world = startPosition + new Vector3(0, -15, 0);
            animation = move;

            
        }

        public override void execute(IRegion source, IRegion executedBy)
        {
            base.execute(source, executedBy);

            // The player counts as seen when left of world.X while facing left, or past the
            // collision box's right edge while facing right, with no height or distance check;
            // e.g. world.X 100, box max X 60, facing right: player X 170 is seen, 150 is not.
            if ((level.player.world.X < world.X && direction == Direction.Left) ||
                (level.player.world.X > world.X + collisionBox.boundingBox.Max.X && direction == Direction.Right))
            {
                canSeePlayer = true;
            }
        }
    }
}
