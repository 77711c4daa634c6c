/*
 * Drives a falling hazard that drops for a fixed time without ground collision, then lands and
 * rolls sideways until a region, water or protection ends it. UpdateForEnemy runs once per update
 * as a state machine over seven animations: startToFall leads to fall, landing moves fall through
 * fallToMove to move, and fallToEnd or moveToEnd finish by setting dead. The lifeTime, inAirTime,
 * forceGravity and _protectionTime fields are shared by the update, collisionWithRegion,
 * EnterWater and reset. reset leaves the ball dead and undrawn, with its timers and gravity
 * cleared.
 */
using System;
using System.Linq;
using Oozi.Model;
using Microsoft.Xna.Framework;
using IndieEngine;

namespace Oozi
{
    public class EnemyRadioactiveBall : Enemy
    {
        /// <summary>
        /// Seconds spent in fall, fallToMove or move. It stays 0 during startToFall, so the start
        /// particle in UpdateForEnemy fires on each update until the fall begins.
        /// </summary>
        private float lifeTime;

        private float spawnParticleTime;

        /// <summary>
        /// Set to 1 during the scripted drop so the landing check in UpdateForEnemy is armed.
        /// During move it counts seconds without collision force and drops to 0 on contact.
        /// </summary>
        float inAirTime;

        AnimationDefinition fallToEnd;
        AnimationDefinition fall;
        AnimationDefinition fallToMove;
        AnimationDefinition move;
        AnimationDefinition moveToEnd;
        AnimationDefinition moveToFall;
        AnimationDefinition startToFall;
        

        public EnemyRadioactiveBall(ModelGameObject gameObject)
            : base(gameObject)
        {

        }

        override public void LoadContentForEnemy()
        {
            startToFall = loadAnimation("start_To_Fall");
            startAnimation = startToFall;
            fall = loadAnimation("fall");
            fallToMove = loadAnimation("fall_To_Move");
            fallToEnd = loadAnimation("fall_To_End");
            move = loadAnimation("move");
            moveToEnd = loadAnimation("move_To_End");
            moveToFall = loadAnimation("move_To_Fall");
            startToFall = loadAnimation("start_To_Fall");

            MOVE_SPEED = 200f;
        }

        override public void UpdateForEnemy()
        {
            DrawEnabled = true;
            if (lifeTime == 0)
            {
                TheGame.Get.ParticleManager.TriggerParticle("radioactiveBallStart", world + collisionBox.center);
            }
            MOVE_SPEED = 200f;
            if (animation == fall || animation == fallToMove || animation == move)
            {
                lifeTime += timeUnit;
                // For the first 0.4 s the ball is moved by hand with ground collision off, so it
                // passes through geometry. Gravity grows by FORCE_GRAVITY per second and is
                // applied straight to world. Starting from reset's 0 and 900, forceGravity reaches
                // about 360 after 0.4 s.
                if (lifeTime < 0.4)
                {
                    forceGravity += FORCE_GRAVITY*timeUnit;
                    velocity = new Vector2(0, 0);
                    DrawEnabled = true;
                    GroundCollisionEnabled = false;
                    GravityEnabled = true;
                    world += (new Vector2(0, forceGravity)).toVector3() * timeUnit;
                    inAirTime = 1;
                }
                else
                {
                    // After the drop, the base ground movement and region handlers take over.
                    // forceGravity is kept at 100 or more here and is capped at 750 at the end of
                    // the update.
                    GravityEnabled = true;
                    GroundCollisionEnabled = true;
                    groundMoveHandler(level);
                    regionCollisionHandler(level);
                    forceGravity = Math.Max(forceGravity, 100);
                }
            }


            if(animation == startToFall && isAnimationFinished())
            {
                animation = fall;
            }

            // Fall particles start only after 0.12 s of the fall animation.
            if (animation == fall && animationTime> 0.12f)
            {
                TheGame.Get.ParticleManager.TriggerParticle("radioactiveBallFall", world + collisionBox.center);
            }

            if ( animation == fallToMove || animation == move)
            {
                TheGame.Get.ParticleManager.TriggerParticle("radioactiveBallMove", world + collisionBox.center);
            }

            updateProtectionTime();

            spawnParticleTime -= timeUnit;
            // The end animations are the only place this method sets dead.
            if (animation == fallToEnd || animation == moveToEnd)
            {
                if (isAnimationFinished())
                {
                    dead = true; 
                }
            }

            // This uses inAirTime from the previous update, because it is refreshed further down.
            // With no collision force, horizontal speed decays by 10% per update; for example, 200
            // becomes 162 after two updates. On contact, speed is set back to MOVE_SPEED, and a
            // ball still in fall switches to fallToMove.
            if (inAirTime > 0.2f)
            {
                if (forceCollision == Vector2.Zero)
                {
                    velocity = new Vector2(velocity.X * 0.9f, velocity.Y);
                }
                else
                {
                    velocity = new Vector2(MOVE_SPEED, 0);
                    if (animation == fall)
                    {
                        animation = fallToMove;
                        TheGame.Get.ParticleManager.TriggerParticle("radioactiveBallLand", world + collisionBox.center);
                        level.playSound("W3_RadioactiveBall_Land", WorldCenter);
                    }
                }
            }


            // Protection sends any live state to moveToEnd. The end transitions set
            // _protectionTime themselves, and the animation checks stop this from firing again for
            // them.
            if (isProtected() && animation != fallToEnd && animation != moveToEnd)
            {
                animation = moveToEnd;
                TheGame.Get.ParticleManager.TriggerParticle("radioactiveBallRemove", world + collisionBox.center);
            }
            
            if (animation == fallToMove && isAnimationFinished())
            {
                animation = move;
            }

            // This only runs in move. While collision force is zero the air timer grows, so after
            // more than 0.2 s off the ground the damping above applies. Touching ground resets the
            // timer to 0, so the block above is skipped and the last velocity is kept.
            if (animation == move)
            {
                if (forceCollision == Vector2.Zero)
                {
                    inAirTime += timeUnit;
                }
                else
                {
                    inAirTime = 0;
                }
            }

            
            if (forceGravity > 750)
            {
                forceGravity = 750;
            }
        }

        /// <summary>
        /// Turn and removal regions end the ball only from fall or move. In startToFall or
        /// fallToMove the region is ignored.
        /// </summary>
        public override void collisionWithRegion(IRegion region, Vector2 response)
        {
            if (RegionType.EnemyTurn == region.type || region.type == RegionType.RemoveEnemyRegion)
            {
                if (animation == fall)
                {
                    animation = fallToEnd;
                    _protectionTime = 5;
                    TheGame.Get.ParticleManager.TriggerParticle("radioactiveBallRemove", world + collisionBox.center);
                    level.playSound("W3_RadioactiveBall_Land", WorldCenter);
                }
                if (animation == move)
                {
                    animation = moveToEnd;
                    _protectionTime = 5;
                    TheGame.Get.ParticleManager.TriggerParticle("radioactiveBallRemove", world + collisionBox.center);
                }
            }
        }

        /// <summary>
        /// Wraps the ground/air collision call in a matching profiler start/end pair.
        /// </summary>
        public override void obslugaKolizji()
        {
            IndieEngine.Profiler.start("EnemyRolling.obslugaKolizjiZiemiaPowietrze");
            level.collisionManager.obslugaKolizjiZiemiaPowietrze(this);
            IndieEngine.Profiler.end("EnemyRolling.obslugaKolizjiZiemiaPowietrze");
        }

        /// <summary>
        /// Water ends the ball from any state except fallToEnd, including one already in moveToEnd.
        /// </summary>
        public override void EnterWater() {
            base.EnterWater();
            if (animation != fallToEnd)
            {
                animation = fallToEnd;
                TheGame.Get.ParticleManager.TriggerParticle("radioactiveBallRemove", world + collisionBox.center);
                _protectionTime = 5;
                TheGame.Get.ParticleManager.TriggerParticle("acidIn", world + collisionBox.center);
                level.playSound("W3_RadioactiveBall_Land", WorldCenter);
            }
        }

        /// <summary>
        /// Leaves the ball dead and undrawn, with timers, velocity, gravity and protection cleared
        /// and FORCE_GRAVITY set to 900 for the next drop.
        /// </summary>
        override public void reset()
        {
            base.reset();
            dead = true;
            visible = true;
            lifeTime = 0;
            DrawEnabled = false;
            velocity = Vector2.Zero;
            forceGravity = 0;
            FORCE_GRAVITY = 900;
            _protectionTime = 0;
        }
    }
}
