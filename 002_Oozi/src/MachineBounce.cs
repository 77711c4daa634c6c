/*
 * Runs a bounce pad that launches the player when their box overlaps it, with a stronger launch
 * when the player arrives stomping. A frozen pad starts in an ice animation; a stomp breaks the
 * ice with a low bounce, after which the pad works normally. Bounce strengths come from the
 * object's script, with built-in defaults. reset restores the starting ice or idle animation.
 */
using System;
using Oozi.Model;
using Microsoft.Xna.Framework;

namespace Oozi
{
    public class MachineBounce : Machine, IOnEnter, ILoadContent, IReset
    {
        private AnimationDefinition idle;
        private AnimationDefinition action;
        private AnimationDefinition ice;
        private AnimationDefinition iceToIdle;
        private AnimationDefinition actionStomp;
        /// <summary>
        /// Always reports Unknown and ignores assignments.
        /// </summary>
        public override CollisionType collisionType { get{return CollisionType.Unknown;} set{} }

        /// <summary>
        /// Default strengths, used when the script has no LOW_BOUNCE or HIGH_BOUNCE value.
        /// </summary>
        float lowBounce = 1100f;
        float highBounce = 2250f;

        bool isFrozen;
        public MachineBounce(ModelGameObject gameObject, bool isFrozen)
            : base(gameObject)
        {
            this.isFrozen = isFrozen;
        }

        override public void LoadContentForMachine()
        {
            idle = loadAnimation("Idle");
            action = loadAnimation("Action");
            actionStomp = loadAnimation("ActionStomp");
            // Ice animations are loaded only for frozen pads. Otherwise ice stays null and never
            // matches the current animation.
            if (isFrozen)
            {
                ice = loadAnimation("Ice");
                iceToIdle = loadAnimation("Ice_To_Idle");
            }
            
            lowBounce = Utils.findFloatValue(script, "LOW_BOUNCE", lowBounce);
            highBounce = Utils.findFloatValue(script, "HIGH_BOUNCE", highBounce);
            
            InitAnimation();
        }

        private void InitAnimation()
        {            
            if (isFrozen)
            {
                animation = ice;
            }
            else
            {
                animation = idle;
            }   
        }

        private float afterStompParticlesTime;
        private float idleParticleTime;
        
        override public void UpdateForMachine()
        {
            if (animation == iceToIdle && isAnimationEnd())
            {
                animation = idle;
            }

            // Action animations return to idle when done, and bounces start only from idle, so the
            // player cannot be relaunched while one is playing.
            if (animation == action || animation == actionStomp)
            {
                if (isAnimationFinished())
                {
                    animation = idle;
                }
            }

            if (animation == idle)
            {
                // Idle particles fire every 0.2 s.
                idleParticleTime -= timeUnit;
                if (idleParticleTime < 0)
                {
                    TheGame.Get.ParticleManager.TriggerParticle("w2platformJumpIdle", world + collisionBox.center);
                    idleParticleTime = 0.2f;
                }
            }

            // Overlap test: the player's box is shifted by the player's offset from the pad and
            // tested against the pad's box, whose minimum-Y edge is moved 20 units inward. A dying
            // or dead player never counts.
            var diff = level.player.world - (world + new Vector3(0, 0, 0));
            BoundingBox b = gameObject.collisionBox.boundingBox;
            b.Min = b.Min + new Vector3(0, 20, 0);
            // A stomp in progress and one that has just finished both count.
            var bat = level.player.isStomping() || level.player.WasStomping;

            bool bite = Utils.moveBoundingBox(level.player.collisionBox.boundingBox, diff).Intersects(b) && !level.player.die && !level.player.dead;

            if (bite)
            {
                // On ice, only a stomp does anything. The thaw switches the animation away from
                // idle, so the idle branch below cannot fire in the same update.
                if ((animation == ice) && bat)
                {
                    animation = iceToIdle;
                    Level.Get.player.makeBounce(lowBounce);
                    TheGame.Get.ParticleManager.TriggerParticle("platformJumpIceRemove", this.world + this.collisionBox.center);
                    level.playSound("IceAmmo_Remove", world);
                }

                if (animation == idle)
                {
                    if (bat)
                    {
                        level.player.makeBounce(highBounce);
                        animation = actionStomp;

                        TheGame.Get.ParticleManager.TriggerParticle("w2platformJumpStomp", this.world + this.collisionBox.center);

                        // Keeps the player's stomp particles running for 0.6 s after a stomp
                        // bounce.
                        afterStompParticlesTime = 0.6f;

                        level.playSound("Bubble_Jump", world);
                    }
                    else
                    {
                        level.player.makeBounce(lowBounce);
                        animation = action;

                        TheGame.Get.ParticleManager.TriggerParticle("w2platformJumpStart", this.world + this.collisionBox.center);

                        level.playSound("Bubble_Jump", world);
                    }
                }
            }

            if (afterStompParticlesTime > 0)
            {
                afterStompParticlesTime -= timeUnit;
                TheGame.Get.ParticleManager.TriggerPlayerParticle("playerPlatformJumpW02", Vector2.Zero);
            }
        }

        // IOnEnter
        public void onEnter(IRegion iregion)
        {
        }

        // IReset
        override public void reset()
        {
            // Restores the starting animation, chosen the same way as InitAnimation, and stops any
            // after-stomp particles.
            base.reset();

            if (isFrozen)
            {
                animation = ice;
            }
            else
            {
                animation = idle;
            }   

            afterStompParticlesTime = 0;
        }
    }
}
