/*
 * An enemy that waits on the ground, then hops in an arc and reverses direction after each
 * landing. Script values set the arc (OFFSET_X, HEIGHT), the wait (IDLE_TIME) and a head start on
 * the first wait (TIME_OFFSET). The current animation serves as the state: idle and fallToIdle
 * wait, idleToJump launches, and jump, jumpToFall and fall move the enemy under 0.6 of the
 * configured gravity. In fall it checks for ground to land.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Oozi.Model;
using Microsoft.Xna.Framework.Content;
using IndieEngine;

namespace Oozi
{
    public class EnemyJumping : Enemy
    {
        AnimationDefinition idle;
        AnimationDefinition idleToJump;
        AnimationDefinition jump;
        AnimationDefinition jumpToFall;
        AnimationDefinition fall;
        AnimationDefinition fallToIdle;

        float timeOnGround = 0;
        float idleTime = 0;
        float timeOffset = 0;

        Vector2 gravityVector = new Vector2(0, Configuration.FORCE_GRAVITY*0.6f);
        Vector2 jumpVelocity = new Vector2();

        bool jumpLeft = false;

        public EnemyJumping(ModelGameObject gameObject) : base(gameObject) { }

        public override void LoadContentForEnemy()
        {
            idle = loadAnimation("Idle");
            idleToJump = loadAnimation("Idle_To_Jump");
            jump = loadAnimation("Jump");
            jumpToFall = loadAnimation("Jump_To_Fall");
            fall = loadAnimation("Fall");
            fallToIdle = loadAnimation("Fall_To_Idle");

            float jumpX = Utils.findFloatValue(script, "OFFSET_X", 0);
            float jumpY = Utils.findFloatValue(script, "HEIGHT", 300);
            idleTime = Utils.findFloatValue(script, "IDLE_TIME", 2);

            // Rise time follows from h = g·t²/2, so t = √(2h/g). The starting vertical speed -t·g
            // reaches zero at the apex, and OFFSET_X is spread over the rise and the fall (2t).
            // Example: g 1000 and HEIGHT 300 give t ≈ 0.775 s and vy ≈ -775, and OFFSET_X 200
            // gives vx ≈ 129.
            float jumpTime = (float)Math.Sqrt(2 * jumpY / gravityVector.Y);
            jumpVelocity = new Vector2(jumpX / (jumpTime * 2), -jumpTime * gravityVector.Y);

            timeOffset = Utils.findFloatValue(script, "TIME_OFFSET", 0);

            startAnimation = idle;

            reset();
        }

        public override void UpdateForEnemy()
        {
            regionCollisionHandler(level);
            updateProtectionTime();

            if (animation == idle || animation == fallToIdle)
            {
                groundMoveHandler(level);

                if (forceCollision != Vector2.Zero)
                {
                    // The wait only advances while something is pushing the enemy, i.e. while it
                    // stands on ground.
                    timeOnGround += timeUnit;
                    if (timeOnGround > idleTime)
                    {
                        timeOnGround = 0;
                        animation = idleToJump;
                    }
                }
            }
            if (animation == idleToJump && isAnimationFinished())
            {
                // Mirrors only the X component, so left and right jumps share the same arc.
                velocity = jumpVelocity * new Vector2(jumpLeft ? -1 : 1, 1);
                animation = jump;
                Level.Get.playSound("W4_JumpEnemy_Jump", WorldCenter);
            }

            if (animation == jump || animation == fall || animation == jumpToFall)
            {
                world += (velocity * timeUnit).toVector3();
                velocity += timeUnit * gravityVector;
                TheGame.Get.ParticleManager.TriggerParticle("W4_Enemy_06_Jump", WorldCenter);
            }
            // A positive Y velocity means the arc has passed its apex, because the launch speed is
            // negative and gravity is positive.
            if (animation == jump && velocity.Y > 0)
            {
                animation = jumpToFall;
                nextAnimation = fall;
            }
            if (animation == fall)
            {
                obslugaKolizji();
                if (forceCollision != Vector2.Zero)
                {
                    velocity = Vector2.Zero;
                    // The collision push is applied to the position directly to settle the enemy
                    // on the ground before the landing animation.
                    world += forceCollision.toVector3();
                    animation = fallToIdle;
                    nextAnimation = idle;
                    jumpLeft = !jumpLeft;

                    TheGame.Get.ParticleManager.TriggerParticle("W4_Enemy_06_Land", WorldCenter + new Vector3(0, 35, 0));
                    Level.Get.playSound("W4_JumpEnemy_Land", WorldCenter);
                }
            }
        }

        public override void reset()
        {
            base.reset();
            animation = idle;
            jumpLeft = false;
            velocity = Vector2.Zero;
            // Starting the counter at TIME_OFFSET puts enemies out of phase: with IDLE_TIME 2 and
            // TIME_OFFSET 1.5 the first jump comes after 0.5 s of grounded time.
            // LoadContentForEnemy reads timeOffset before calling this, which keeps the order
            // correct.
            timeOnGround = timeOffset;
        }
    }
}
