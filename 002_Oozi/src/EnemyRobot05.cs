/*
 * Runs an immortal robot that either follows a scripted sequence or, when it has none, repeats a
 * vertical drop and return by itself. With no sequence engine, UpdateForEnemy steps through a
 * chain of animation states: idle waits, falls along +Y to a set offset, jumps back to its
 * starting height, and returns to idle. reset seeds the wait timer with a script offset so several
 * robots can start out of step.
 */
using Microsoft.Xna.Framework;

using Oozi.Model;

namespace Oozi
{
    public class EnemyRobot05 : EnemyWasp02
    {
        private Vector3 targetOffset;
        private Vector3 initialWorld;

        private float timeToWait;
        private float waitTime;
        private float timeOffset;

        private bool goingBack;
        private bool flyingUp;

        private AnimationDefinition idle;
        private AnimationDefinition fall;
        private AnimationDefinition jump;

        private AnimationDefinition idleToFall;
        private AnimationDefinition fallToJump;
        private AnimationDefinition jumpToIdle;

        public EnemyRobot05(ModelGameObject gameObject)
            : base(gameObject)
        {
        }

        public override void LoadContentForEnemy()
        {
            // The base class's fly, hit and stomp slots all point to the idle animation, so hits
            // and stomps do not show a separate reaction.
            fly = loadAnimation("Idle");
            hit = loadAnimation("Idle");
            stomp = loadAnimation("Idle");

            idle = loadAnimation("Idle");
            idleToFall = loadAnimation("idle_to_fall");
            fall = loadAnimation("fall");
            fallToJump = loadAnimation("fall_to_jump");
            jump = loadAnimation("jump");
            jumpToIdle = loadAnimation("jump_to_idle");

            // init is called after fly is loaded, so startAnimation gets the idle animation.
            init();

            isImmortal = true;
            flyParticleOffset = Microsoft.Xna.Framework.Vector3.Zero;
            // The position at load time is the top of the movement. The fall is measured from it
            // and the jump returns to it.
            initialWorld = world;

            // OFFSET_Y sets how far the robot falls (default 300). TIME_TO_WAIT sets the pause at
            // the top (default 2). TIME_OFFSET is the head start given on reset.
            targetOffset.Y = Utils.findFloatValue(script, "OFFSET_Y", 300f);
            timeToWait = Utils.findFloatValue(script, "TIME_TO_WAIT", 2f);
            timeOffset = Utils.findFloatValue(script, "TIME_OFFSET", 0f);

            flyingUp = targetOffset.Y < 0;

            // The idle particle is set only when a sequence engine drives the robot. The base
            // class emits it only during move or circle steps.
            if (engine != null)
            {
                flyParticle = "robot05Idle";
                flyParticleOffset = Microsoft.Xna.Framework.Vector3.Zero;
            }

            flySound = "PlatformMove_Idle";
        }

        public override void UpdateForEnemy()
        {
            base.UpdateForEnemy();

            // The built-in fall-and-jump cycle runs only when the script supplies no sequence.
            if (engine == null)
            {
                if (animation == idle)
                {
                    // Because reset sets waitTime to TIME_OFFSET, the first wait is shorter. For
                    // example, with TIME_TO_WAIT 2 and TIME_OFFSET 1.5, the first fall starts
                    // after 0.5.
                    waitTime += timeUnit;

                    if (waitTime > timeToWait)
                    {
                        animation = idleToFall;
                    }
                }

                if (animation == idleToFall && isAnimationFinished())
                {
                    animation = fall;
                }

                if (animation == fall)
                {
                    // The robot falls at 500 units per time unit. With the default offset of 300,
                    // that takes about 0.6.
                    world += new Microsoft.Xna.Framework.Vector3(0f, 500f, 0f) * timeUnit;

                    if (world.Y > initialWorld.Y + targetOffset.Y)
                    {
                        animation = fallToJump;
                    }

                    TheGame.Get.ParticleManager.TriggerParticle("robot05Fall", WorldCenter);
                }

                if (animation == fallToJump && isAnimationFinished())
                {
                    animation = jump;
                }

                if (animation == jump)
                {
                    // The jump rises at the same 500 rate until the robot is back above its
                    // starting Y.
                    world += new Microsoft.Xna.Framework.Vector3(0f, -500f, 0f) * timeUnit;

                    if (world.Y < initialWorld.Y)
                    {
                        animation = jumpToIdle;
                    }
                }

                if (animation == jumpToIdle && isAnimationFinished())
                {
                    animation = idle;
                    // The wait restarts from 0, so only the first cycle after reset uses
                    // TIME_OFFSET.
                    waitTime = 0;
                }
            }
        }

        public override void reset()
        {
            base.reset();

            waitTime = timeOffset;
        }
    }
}
