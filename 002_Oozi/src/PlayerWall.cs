using Microsoft.Xna.Framework;
using Oozi.Model;

namespace Oozi
{
    /// <summary>
    /// Glove-only wall cling: the player holds still on the wall for a moment, then slides down it
    /// (isWallDown). A new jump press jumps off away from the wall; letting go or losing the wall
    /// falls, and reaching the ground lands.
    /// </summary>
    public class PlayerWall : PlayerBasicStates
    {
        private const float HOLD_TIME = 0.5f;

        public bool isWallDown;
        private bool jumpReleased;

        public PlayerWall(Player player) : base(player, PlayerState.Wall) { }

        protected override void initialize(PlayerState previouseState)
        {
            animation = stateAnimation;
            dontRepeat = true;
            isWallDown = false;
            jumpReleased = false;
            player.velocity = Vector2.Zero;
            player.forceJump = 0;
            player.forceGravity = 0;
            player.gravityOn = false;
            TheGame.Get.ParticleManager.TriggerPlayerParticle(particle("playerWallStart", "playerWallJumpStartW04"), new Vector2(player.getDirectionFactor() * 50, 0));
        }

        protected override void UpdateState(float timeUnit)
        {
            if (!player.InputJump)
            {
                jumpReleased = true;
            }
            string side = player.isTurnedRight() ? "Right" : "Left";

            if (isHit())
            {
                player.hitState.execute(state);
            }
            else if (player.InputJump && jumpReleased)
            {
                TheGame.Get.ParticleManager.TriggerPlayerParticle(particle("playerWallJump" + side, "playerWallJump" + side + "W04"), new Vector2(player.getDirectionFactor() * 50, 0));
                player.direction = player.isTurnedRight() ? Direction.Left : Direction.Right;
                player.velocity = new Vector2(player.getDirectionFactor() * Configuration.PLAYER_AIR_MAX_SPEED, 0);
                player.jumpState.execute(state);
            }
            else if (player.isOnGround())
            {
                player.OnLand();
                player.idleState.execute(state);
            }
            else if (!player._isOnWall || player.noWallJump || isTurnAir())
            {
                player.fallState.execute(state);
            }
            else
            {
                isWallDown = stateTime > HOLD_TIME;
                player.velocity = new Vector2(0, isWallDown ? Configuration.PLAYER_LADDER_MAX_SPEED_DOWN : 0);
                if (isWallDown)
                {
                    TheGame.Get.ParticleManager.TriggerPlayerParticle(particle("playerWallIdle" + side, "playerWallJumpIdle" + side + "W04"), new Vector2(player.getDirectionFactor() * 50, 0));
                }
            }
        }

        /// <summary>
        /// World 3 uses the W03 variant of a name and world 4 its own name.
        /// </summary>
        private string particle(string name, string world4Name)
        {
            int world = player.level.WorldNumber;
            return world == 4 ? world4Name : world == 3 ? name + "W03" : name;
        }
    }
}
