using Oozi.Model;

namespace Oozi
{
    /// <summary>
    /// Airborne falling state: steers in the air until the player dies (out of health), lands,
    /// catches a ladder, turns, stomps, bounces, double jumps or (with the glove) clings to a wall.
    /// </summary>
    public class PlayerFall : PlayerBasicStates
    {
        private AnimationDefinition takeFall;

        public PlayerFall(Player player) : base(player, PlayerState.Fall) { }

        protected override void LoadContentForState()
        {
            if (player.GotGlove())
            {
                takeFall = player.loadAnimation("TakeFall");
            }
        }

        protected override void initialize(PlayerState previouseState)
        {
            animation = stateAnimation;
            dontRepeat = true;
        }

        protected override void UpdateState(float timeUnit)
        {
            if (!player.InputJump)
            {
                player.readyForDoubleJump = true;
            }
            if (player.IsCarryingItem && animation == stateAnimation)
            {
                animation = takeFall;
            }

            if (isDie())
            {
                player.deadState.execute(state);
            }
            else if (isHit())
            {
                player.hitState.execute(state);
            }
            else if (isOnLedder())
            {
                if (isLookUp())
                    player.climbUpState.execute(state);
                else
                    player.climbIdleState.execute(state);
            }
            // The wall probe (_isOnWall) looks ahead in the facing direction; the player must also
            // push towards the wall.
            else if (player.playerWall != null && player._isOnWall && !player.noWallJump && !player.IsCarryingItem
                && (player.isTurnedRight() ? player.InputMoveRight : player.InputMoveLeft))
            {
                player.playerWall.execute(state);
            }
            else if (isTurnAir())
            {
                player.turnAirState.execute(state);
            }
            else if (isStomp() && isReadyForStomp())
            {
                player.stompState.execute(state);
            }
            // The bounce force stays set until landing, so it counts only while it still lifts
            // the player; past the bounce's top the player falls on.
            else if (isBouncing() && isJumping())
            {
                player.bounceState.execute(state);
            }
            else if (isDoubleJump())
            {
                player.doubleJumpState.execute(state);
            }
            else if (player.isOnGround())
            {
                // Landing lifts the no-wall-jump lock set by damage or a RegionNoWallJump.
                player.noWallJump = false;
                player.OnLand();
                if (isRun())
                    player.runState.execute(state);
                else
                    player.idleState.execute(state);
            }
            else if (isJumping())
            {
                player.jumpState.execute(state);
            }
            else
            {
                player.handleAirMoving();
            }
        }
    }
}
