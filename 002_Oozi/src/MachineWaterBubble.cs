/*
 * Runs a bubble the player bounces off. It cycles from idle to idleToHide when touched, stays in
 * hide for a configured time, then goes through hideToIdle back to idle. onEnter starts the cycle
 * and removes the bubble from the collision manager. UpdateForMachine steps through the animation
 * states, registers collision again on the return to idle, and applies a delayed bounce through
 * two flags. reset returns a bubble that isn't idle to idle and registers it again.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using IndieEngine;
using Oozi.Model;
using ProjectMercury.Renderers;
using ProjectMercury;

namespace Oozi
{
    public class MachineWaterBubble : Machine, IOnEnter, ILoadContent, IReset
    {
        AnimationDefinition idle;
        AnimationDefinition idleToHide;
        AnimationDefinition hide;
        AnimationDefinition hideToIdle;

        bool makeBounceNextFrame;
        bool makeBounce;

        public override CollisionType collisionType
        {
            get
            {
                // The type is always Solid, so any contact reaches onEnter; assignments are ignored.
                return CollisionType.Solid;
            }
            set
            {
            }
        }

        public MachineWaterBubble(ModelGameObject gameObject)
            : base(gameObject)
        {
        }

        public override void LoadContentForMachine()
        {
            idle = loadAnimation("Idle");
            idleToHide = loadAnimation("Idle_To_Hide");
            hide = loadAnimation("Hide");
            hideToIdle = loadAnimation("Hide_To_Idle");

            animation = idle;

            // Registration lets the collision manager call onEnter; it is removed while the bubble
            // is hidden.
            level.collisionManager.addCollision(this);
        }

        public override void UpdateForMachine()
        {

            // makeBounce is checked before makeBounceNextFrame, so a flag set in onEnter becomes
            // makeBounce on the next update, and makeBounce(1600) runs on the update after that.
            if (makeBounce)
            {
                makeBounce = false;
                Level.Get.player.makeBounce(1600);
            }

            if (makeBounceNextFrame)
            {
                makeBounceNextFrame = false;
                makeBounce = true;
            }

            if (animation == idleToHide && isAnimationEnd())
            {
                animation = hide;
            }
            else if (animation == hide && animationTime > Configuration.MACHINE_WATER_BUBBLE_RESPAWN_TIME)
            {
                // After MACHINE_WATER_BUBBLE_RESPAWN_TIME in hide, a particle fires at the box
                // center and the bubble starts returning.
                TheGame.Get.ParticleManager.TriggerParticle("waterBubbleShow",world+collisionBox.center);
                animation = hideToIdle;
            }
            else if (animation == hideToIdle && isAnimationEnd())
            {
                animation = idle;


                // Collision is restored only here, once the bubble is fully idle, so nothing can
                // trigger it during hideToIdle.
                level.collisionManager.addCollision(this);
            }
        }

        public void onEnter(IRegion intruder)
        {
            // Only an idle bubble reacts, so contacts during the rest of the cycle are ignored.
            if (intruder is Player && animation == idle)
            {
                animation = idleToHide;
                if (intruder is Player)
                {
                    // A stomping player gets no bounce but still pops the bubble; ignoreWaterTime
                    // is set to 0.1 only alongside the bounce.
                    if (!level.player.isStomping())
                    {
                        makeBounceNextFrame = true;
                        level.player.ignoreWaterTime = 0.1f;
                    }
                    level.collisionManager.removeCollision(this);

                    level.playSound("Bubble_Jump", world);

                    TheGame.Get.ParticleManager.TriggerParticle("waterBubbleHide", world + collisionBox.center);
                }
            }
        }

        /// <summary>
        /// Starts the hide sequence only from idle. Unlike onEnter, it does not remove collision,
        /// bounce the player, or play sound or particles.
        /// </summary>
        public void active()
        {
            if (animation == idle)
            {
                animation = idleToHide;
            }
        }

        public override void reset()
        {
            base.reset();
            // An idle bubble is left alone, so its collision is not added a second time.
            if (animation != idle)
            {
                animation = idle;
                level.collisionManager.addCollision(this);
            }
        }
    }


   
}
