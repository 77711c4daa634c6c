/*
 * A turn state for the player: the opening animation depends on the previous state and on whether
 * an item is carried, horizontal speed is zeroed, and the facing is held at its entry value. It
 * leaves for hit, jump, run or idle, and each exit first calls correction() so the player faces
 * the opposite way.
 */
using Microsoft.Xna.Framework;
using Oozi.Model;

namespace Oozi
{
    /// <summary>
    /// Stan: ODWRÓCENIE PO OBROCIE
    /// </summary>
    public class PlayerTurn : PlayerBasicStates
    {
        AnimationDefinition idle;
        AnimationDefinition run;
        AnimationDefinition turn;
        AnimationDefinition slide;
        AnimationDefinition takeTurn;
        AnimationDefinition takeIdleToTurnTake;
        AnimationDefinition takeMoveToTurnTake;

        /// <summary>
        /// False on every entry and set once jump is not pressed or the jump timeout is positive,
        /// so a jump already held on entry does not fire at once.
        /// </summary>
        bool allowJump;

        /// <summary>
        /// Facing at entry, reapplied during the turn; None means correction() has nothing left to
        /// flip.
        /// </summary>
        Direction directionTurn = Direction.None;

        public PlayerTurn(Player player)
            : base(player, PlayerState.Turn)
        {
        }

        protected override void LoadContentForState()
        {
            turn = stateAnimation;

            idle = loadPreviouseAnimation(PlayerState.Idle);
            run = loadPreviouseAnimation(PlayerState.Run);
            slide = loadPreviouseAnimation(PlayerState.Slide);

            // Carrying variants are loaded only if the player has the glove when content loads.
            if (player.GotGlove())
            {
                takeTurn = player.loadAnimation("TurnTake");
                takeIdleToTurnTake = player.loadAnimation("TakeIdle_To_TurnTake");
                takeMoveToTurnTake = player.loadAnimation("TakeMove_To_TurnTake");
            }
        }

        protected override void initialize(PlayerState previouseState)
        {
            allowJump = false;
            // E.g. coming from Run while carrying plays takeMoveToTurnTake; states not listed use
            // the state's own animation, played once.
            switch (previouseState)
            {
                case PlayerState.Run:
                    if (!player.IsCarryingItem)
                        animation = run;
                    else
                        animation = takeMoveToTurnTake;
                    break;
                case PlayerState.Idle:
                    if (!player.IsCarryingItem)
                        animation = idle;
                    else
                        animation = takeIdleToTurnTake;
                    break;
                case PlayerState.Slide:
                    animation = slide;
                    break;
                default:
                    animation = stateAnimation;
                    dontRepeat = true;
                    break;
            }
            if (player.IsCarryingItem)
                takeTurn.isLooped = false;
            directionTurn = player.direction;
            // Vertical speed is kept.
            player.velocity = new Vector2(0, player.velocity.Y);
        }

        protected override void UpdateState(float timeUnit)
        {
            // When carrying, the state's own animation is replaced by the carrying turn on the
            // next update.
            if (player.IsCarryingItem && animation == stateAnimation)
                animation = takeTurn;

            if ((!isJump() || player.pressingJumpTimeout > 0) && !allowJump)
                allowJump = true;

            // Priority is hit, then jump, then finishing the turn animation.
            if (isHit())
            {
                correction();
                player.hitState.execute(state); //next = hit
            }
            else if (isJump() && allowJump)
            {
                correction();
                player.jumpState.execute(state); //next = jump
            }
            else
            {
                if (!isAnimationEnd())
                {
                    player.handleGroundMoving();
                    // The entry facing is reapplied after ground movement so it stays fixed until
                    // the turn ends.
                    player.direction = directionTurn;
                }
                else
                {
                    if (isRun())
                    {
                        correction();
                        player.runState.execute(state);  // next = run
                    }
                    else
                    {
                        correction();
                        player.idleState.execute(state); // next = idle
                    }
                }
            }
        }

        /// <summary>
        /// Sets the facing opposite to the entry direction, e.g. Right becomes Left, then clears
        /// directionTurn so later calls do nothing.
        /// </summary>
        private void correction()
        {
            if (directionTurn != Direction.None)
            {
                if (directionTurn == Direction.Right)
                    player.direction = Direction.Left;
                else
                    player.direction = Direction.Right;

                directionTurn = Direction.None;
            }
        }
    }
}
