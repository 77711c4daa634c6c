/*
 * An EnemyStunPunch variant that switches between a plain move state and a spiked move2 state on a
 * timer that only runs while it moves. In move2 it moves at 1.5 times its normal speed and damages
 * the player on contact through the base handler. A stomp that starts from move2 or move2ToMove2
 * damages the player. Stunning is only possible in the plain move states, and recovering from a
 * stun always leads into move2 with a full timer. Its own collisionWithPlayerHandler override is
 * empty, so contact damage only comes from the explicit base call in Update.
 */
using IndieEngine;
using IndieEngine.Components;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Oozi.Model;
using Microsoft.Xna.Framework.Input;

namespace Oozi
{
    public class EnemyStunPunchSpike : EnemyStunPunch
    {
        /// <summary>
        /// Measured in the same units as timeUnit, which Update subtracts from spikesToggleTime.
        /// </summary>
        private const float spikesToggleFullTime = 5.0f;
        protected AnimationDefinition move2, hitStomp2;
        protected AnimationDefinition moveToMove2;
        protected AnimationDefinition move2ToMove;
        protected AnimationDefinition stunToMove2, move2ToMove2;

        private float spikesToggleTime = 0; //count to five seconds and then toggle
        /// <summary>
        /// Captured from MOVE_SPEED at load. Both setSpeed and reset use it as the base speed.
        /// </summary>
        private float normalMovementSpeed;

        public override void LoadContentForEnemy()
        {
            fly = loadAnimation("fly");
            flyHit = loadAnimation("flyHit");
            hit = loadAnimation("hit");
            move = loadAnimation("move");
            stomp = loadAnimation("hitStomp");
            stun = loadAnimation("stun");
            stunToFly = loadAnimation("stun_To_Fly");
            // stunHit and stunStomp reuse the same hitStomp clip as stomp.
            stunHit = loadAnimation("hitStomp");
            stunStomp = loadAnimation("hitStomp");

            move2 = loadAnimation("move2");
            hitStomp2 = loadAnimation("hitStomp2");
            moveToMove2 = loadAnimation("move_To_Move2");
            move2ToMove = loadAnimation("move2_To_Move");
            stunToMove2 = loadAnimation("stun_to_move2");
            moveToStun = loadAnimation("move_To_Stun");
            move2ToMove2 = loadAnimation("move2_To_Move2");

            crash = loadAnimation("crash");

            startAnimation = move;
            deathParticle = null;
            onStompParticle = null;
            punchParticle = "iceMonsterPunch";
            flyParticle = "iceMonsterFly";
            hitParticle = "iceMonsterHit";
            deathAnimation = crash;

            // This must be taken before setSpeed changes MOVE_SPEED, or the multiplier would
            // compound.
            normalMovementSpeed = MOVE_SPEED;
        }

        public EnemyStunPunchSpike(ModelGameObject gameObject)
            : base(gameObject)
        {

        }

        protected override bool IsMoving()
        {
            return base.IsMoving() || animation == move2 || animation == moveToMove2 || animation == move2ToMove || animation == move2ToMove2;
        }

        protected override bool IsStunnable()
        {
            // move2 and the stun-related clips are left out, so the spiked state cannot be
            // stunned.
            return animation == move || animation == moveToMove2 || animation == move2ToMove || animation == move2ToMove2;
        }

        protected override void StunFinished()
        {
            // The enemy leaves the stun through stunToMove2 and then into move2, with a full timer
            // and the high speed.
            animation = stunToMove2;
            nextAnimation = move2;
            spikesToggleTime = spikesToggleFullTime;
            setSpeed(true);
        }

        public override void collisionWithPlayerHandler(Level level)
        {
        }

        private void setSpeed(bool high)
        {
            // For example, a normal speed of 100 gives 150 when high. Velocity is reset to that
            // speed on the X axis.
            MOVE_SPEED = high ? normalMovementSpeed * 1.5f : normalMovementSpeed;
            velocity = new Vector2(MOVE_SPEED, 0);
        }

        public override void Update(GameTime gameTime, float timeUnit)
        {
            // The base update runs first, so the logic below sees the animation the base chose for
            // this frame.
            base.Update(gameTime, timeUnit);

            if (IsMoving())
            {
                // The timer only counts down while moving, so time spent stunned does not bring
                // the next toggle closer.
                spikesToggleTime -= timeUnit;
                if (spikesToggleTime < 0)
                {
                    // If the timer runs out during a transition clip, it stays negative. The
                    // toggle then happens on the first update back in move or move2.
                    if (animation == move)
                    {
                        animation = moveToMove2;
                        nextAnimation = move2;
                        spikesToggleTime = spikesToggleFullTime;
                    }
                    else if (animation == move2)
                    {
                        animation = move2ToMove;
                        nextAnimation = move;
                        spikesToggleTime = spikesToggleFullTime;
                    }
                }
                // The high speed applies only in move2. Transition clips, including move2ToMove2,
                // run at normal speed.
                setSpeed(animation == move2);

                // Something to do with transition animations
                if (animation == move2ToMove2 && isAnimationFinished())
                {
                    animation = move2;
                }

                //attack on player without stun
                if (animation == move2) base.collisionWithPlayerHandler(level);
                // Contact in move2 plays move2ToMove2, which the check above returns to move2 once
                // the clip finishes.
                if (animation == move2 && isCollisionWithPlayer(level) && !dead && !die)
                {
                    animation = move2ToMove2;
                }

                // The animation is saved before onStomp to tell whether the stomp started from the
                // spiked state, in which case the player is damaged too.
                AnimationDefinition animationBeforeStomp = animation;
                onStomp(level, stomp);
                if (animation == stomp
                    && (animationBeforeStomp == move2 || animationBeforeStomp == move2ToMove2))
                    level.player.makeDamage(this);
            }
        }
        public override void reset()
        {
            // The timer is restored and the speed goes back to normal. Velocity is left for
            // setSpeed to set on the next moving update.
            base.reset();
            spikesToggleTime = spikesToggleFullTime;
            MOVE_SPEED = normalMovementSpeed;
        }
    }
}
