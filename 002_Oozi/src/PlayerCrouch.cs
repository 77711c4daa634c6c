/*
 * Runs the player's crouch state. Entering it sets DisableMovementLeftRight. Each update stops
 * horizontal motion unless the player is on a slippery area, then picks the next state in priority
 * order: hit, fall, jump when bouncing, staying put while crouch is held, and idle otherwise.
 */
using Oozi.Model;
using Microsoft.Xna.Framework.Input;
using IndieEngine;
using Microsoft.Xna.Framework;

namespace Oozi
{
    public class PlayerCrouch:PlayerBasicStates
    {
        AnimationDefinition idle;

        public PlayerCrouch(Player player)
            : base(player,PlayerState.Crouch)
        {
        }

        protected override void LoadContentForState()
        {
            idle = loadPreviouseAnimation(PlayerState.Idle);
        }

        protected override void initialize(PlayerState previouseState)
        {
            // Coming from Idle keeps the idle animation; coming from any other state plays the
            // crouch animation once, because dontRepeat is set.
            switch (previouseState)
            {
                case PlayerState.Idle:
                    animation = idle;
                    break;
                default:
                    animation = stateAnimation;
                    dontRepeat = true;
                    break;
            }
            player.DisableMovementLeftRight = true;

        }

        protected override void UpdateState(float timeUnit)
        {
            // On slippery ground the horizontal velocity is kept, so the player goes on sliding
            // while crouched.
            if (!player.isSlipperyArea && player.velocity.X != 0)
            {
                player.velocity = new Vector2(0, player.velocity.Y);
            }
            if(isHit())
            {
                player.hitState.execute(state);
            }
            else if(isFall())
            {
                player.fallState.execute(state);
            }
            else if (isBouncing())
            {
                player.jumpState.execute(state);
            }
            else if (isCrouch())
            {
            }
            else 
            {
                // Reached only once crouch is released and none of the earlier conditions hold.
                player.idleState.execute(state);
            }
        }
    }
}
