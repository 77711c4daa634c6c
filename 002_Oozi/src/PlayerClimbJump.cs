/*
 * Implements the player's ladder state that is entered with a previous state. On entry it picks an
 * animation, snaps the player's X onto the ladder's centre, stops all motion and gravity, and
 * lifts the player onto the ladder if they are below its top. Each update then hands control to
 * the hit, jump, climb-down or climb-idle state. The one exception is that it stays in this state
 * while isClimbJump() holds and no jump is allowed yet.
 */
using Oozi.Model;
using Microsoft.Xna.Framework;

namespace Oozi {
    public class PlayerClimbJump : PlayerBasicStates {
        private AnimationDefinition climbIdle;
        /// <summary>
        /// Cleared on every entry. It becomes true once an update sees isJump() false or
        /// pressingJumpTimeout positive, so a jump input already active on entry does not fire the
        /// jump state at once.
        /// </summary>
        private bool redyForJump;

        public PlayerClimbJump (Player player) : base (player, PlayerState.ClimbJump) {
            
        }

        protected override void LoadContentForState() {
            climbIdle = loadPreviouseAnimation(PlayerState.ClimbIdle);
        }

        protected override void initialize(PlayerState previouseState) {
            redyForJump = false;
            // Coming from ClimbIdle keeps the climb-idle animation running; any other previous
            // state plays this state's own animation once.
            switch (previouseState) {
                case PlayerState.ClimbIdle:
                    animation = climbIdle;
                    break;
                default:
                    animation = stateAnimation;
                    dontRepeat = true;
                    break;
            }
        
            // Lines up the collision centres horizontally, e.g. ladder X 100, ladder centre 16,
            // player centre 10 gives player X 106. Y and Z are kept.
            player.world = new Vector3(
                player.getLadderRegion().world.X + player.getLadderRegion().collisionBox.center.X - player.collisionBox.center.X,
                player.world.Y, player.world.Z);
            
            player.velocity = Vector2.Zero;
            player.forceJump = 0;
            player.forceGravity = 0;
            player.gravityOn = false;

            // If the player is above the ladder region's Y, they are moved so their collision box
            // minimum Y sits on that Y, and Z is forced to 0.
            if (player.world.Y < player.getLadderRegion().world.Y) {
                player.world = new Vector3(player.world.X, player.getLadderRegion().world.Y - player.collisionBox.boundingBox.Min.Y, 0);
                player.velocity = Vector2.Zero;
            }

            if (player.InputMoveLeft) player.direction = Direction.Left;
            if (player.InputMoveRight) player.direction = Direction.Right;
        }

        protected override void UpdateState(float timeUnit) {
            if (!isJump() || player.pressingJumpTimeout > 0) {
                redyForJump = true;
            }
            if (isHit()) {
                player.hitState.execute(state);
                return;
            }
            if (isClimbJump() && isJump() && redyForJump) {
                player.jumpState.execute(state);
                return;
            }

            // Empty branch: while isClimbJump() holds, nothing else happens this frame.
            if (isClimbJump()) {                
            } else
            if (isClimbDown()) {
                player.climbDownState.execute(state);                
            } else {
                player.climbIdleState.execute(state);
            }            
        }
    }
}
