/*
 * Implements the mid-air turn. initialize records the entry state and the facing at entry; while
 * the turn animation runs, the player's direction is held at that stored facing. correction flips
 * the facing to the opposite side and clears the store, and it runs before most exits to another
 * state. UpdateState checks hit, double jump, landing, then in-air movement while the animation
 * lasts; after it ends the player moves on to fall, jump, double jump, bounce or idle.
 */
using Microsoft.Xna.Framework;

using Oozi.Model;
using IndieEngine;

namespace Oozi
{
    public class PlayerTurnAir : PlayerBasicStates
    {
        private AnimationDefinition turn;
        private AnimationDefinition doubleJump;
        private AnimationDefinition fall;
        private AnimationDefinition jump;
        private AnimationDefinition takeFall;
        private AnimationDefinition turnTakeAir;

        /// <summary>
        /// Entry state; double jumps that start from a Jump or DoubleJump entry skip correction.
        /// </summary>
        private PlayerState previouseState;
        /// <summary>
        /// Facing stored at entry; None means correction has already run, so it flips at most once
        /// per entry.
        /// </summary>
        private Direction directionTurn = Direction.None;

        public PlayerTurnAir(Player player) : base(player, PlayerState.TurnAir) { }

        protected override void LoadContentForState()
        {
            turn = stateAnimation;

            doubleJump = loadPreviouseAnimation(PlayerState.DoubleJump);
            fall = loadPreviouseAnimation(PlayerState.Fall);
            jump = loadPreviouseAnimation(PlayerState.Jump);

            if (player.GotGlove())
            {
                takeFall = player.loadAnimation("TakeFall_To_TurnTakeAir");
                turnTakeAir = player.loadAnimation("TurnTakeAir");
            }
        }

        protected override void initialize(PlayerState previouseState)
        {
            this.previouseState = previouseState;

            switch (previouseState)
            {
                case PlayerState.DoubleJump:
                    animation = doubleJump;
                    break;
                case PlayerState.Fall:
                    if (player.IsCarryingItem)
                        animation = takeFall;
                    else
                        animation = fall;
                    break;
                case PlayerState.Jump:
                    animation = jump;
                    break;
                case PlayerState.Bounce:
                    animation = jump;
                    break;
                default:
                    animation = stateAnimation;
                    dontRepeat = true;
                    break;
            }

            directionTurn = player.direction;
        }

        protected override void UpdateState(float timeUnit)
        {
            // Releasing jump during the turn sets readyForDoubleJump.
            if (!player.InputJump)
            {
                player.readyForDoubleJump = true;
            }

            // While carrying, the carry version of the turn replaces the plain turn animation.
            if (animation == stateAnimation && player.IsCarryingItem)
                animation = turnTakeAir;        
      
            if (isHit())
            {
                correction();
                player.hitState.execute(this.state);
            }
            else if (isDoubleJump() && previouseState == PlayerState.Jump)
            {
                player.doubleJumpState.execute(this.state);
            }
            else if (isDoubleJump() && previouseState == PlayerState.DoubleJump)
            {
                player.doubleJumpState.execute(this.state);
            }
            else if (isDoubleJump())
            {
                correction();
                player.doubleJumpState.execute(this.state);
            }
            else if (player.isOnGround())
            {
                if (isRun())
                {
                    player.OnLand();
                    correction();
                    player.runState.execute(this.state);
                }
                else
                {
                    player.OnLand();
                    correction();
                    player.idleState.execute(this.state);
                }
            }
            else if (!isAnimationEnd())
            {
                player.handleAirMoving();

                if (player.madeDoubleJump)
                {
                    player.handleDoubleJump();
                }
                else if (player.madeJump)
                {
                    player.handleJump();
                }
                else if (isBouncing())
                {
                    correction();
                    player.bounceState.execute(this.state);
                }

                // The stored facing is reapplied after handleAirMoving, so any facing change it
                // makes is overridden while the turn lasts.
                if (directionTurn != Direction.None)
                {
                    player.direction = directionTurn; 
                }
            }
            else
            {
                if (isFall())
                {
                    correction();
                    player.fallState.execute(this.state);
                }
                else if (isJumping())
                {
                    correction();
                    // Jump or double jump is resumed only when no bounce force is pending;
                    // otherwise a bounce is checked.
                    if (player.madeDoubleJump && player.forceBounce == 0)
                    {
                        player.doubleJumpState.execute(this.state);
                    }
                    else if (player.madeJump && player.forceBounce == 0)
                    {
                        player.jumpState.execute(this.state);
                    }
                    else if (isBouncing())
                    {
                        correction();
                        this.player.bounceState.execute(this.state);
                    }
                }
                else
                {
                    correction();
                    player.idleState.execute(this.state);
                }
            }
        }

        /// <summary>
        /// e.g. entering while facing Left stores Left; correction sets Right and stores None, so a
        /// second call changes nothing.
        /// </summary>
        private void correction()
        {
            if (directionTurn != Direction.None)
            {
                player.direction = (directionTurn == Direction.Left) ? Direction.Right : Direction.Left;
                directionTurn = Direction.None;
            }
        }
    }
}
