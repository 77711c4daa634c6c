/*
 * Look-up state of the player. It blocks left and right movement on entry, and each update hands
 * control to the hit, bounce or idle state unless looking up continues.
 */
using Oozi.Model;
using IndieEngine;

namespace Oozi
{
    public class PlayerLookUp : Oozi.PlayerBasicStates
    {
        private AnimationDefinition idle;

        public PlayerLookUp(Player player)
            : base(player, Oozi.PlayerState.LookUp)
        {
        }

        protected override void LoadContentForState()
        {
            idle = loadPreviouseAnimation(PlayerState.Idle);
        }

        /// <summary>
        /// Coming from idle it plays the idle animation; from any other state it plays its own
        /// animation once, without looping.
        /// </summary>
        protected override void initialize(Oozi.PlayerState previouseState)
        {
            switch (previouseState)
            {
                case Oozi.PlayerState.Idle:
                    animation = idle;
                    break;
                default:
                    // dont repeat last frame if not idle
                    animation = stateAnimation;
                    dontRepeat = true;
                    break;
            }
            player.DisableMovementLeftRight = true;
        }

        protected override void UpdateState(float timeUnit)
        {
            if (isHit())
            {
                player.hitState.execute(this.state);
            }
            else
            {
                // While looking up is still held, the state stays as it is.
                if (isLookUp())
                {
                }
                else if (isJumping())
                {
                    player.bounceState.execute(this.state);
                }
                else
                {
                    player.idleState.execute(this.state);
                }
            }
        }
    }
}
