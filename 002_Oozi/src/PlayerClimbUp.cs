/*
 * On entry, picks an animation by the climb state being left and centres the player on the ladder.
 * It also halts velocity, jump force and gravity. Each update emits the vine particle and sound.
 * It then moves to the first state that matches, in order: hit, off the ladder (fall), still
 * climbing up, down, jump, or else idle.
 */
using Microsoft.Xna.Framework;
using Oozi.Model;

namespace Oozi
{
	/// <summary>
	/// Climbing up a ladder or vine; the mirror of PlayerClimbDown.
	/// </summary>
	public class PlayerClimbUp : PlayerBasicStates
	{
		AnimationDefinition climbDown;
		AnimationDefinition climbJump;
		AnimationDefinition climbIdle;

		public PlayerClimbUp(Player player) :
			base(player, PlayerState.ClimbUp)
		{
		}

		protected override void LoadContentForState()
		{
			climbIdle = loadPreviouseAnimation(PlayerState.ClimbIdle);
			climbDown = loadPreviouseAnimation(PlayerState.ClimbDown);
			climbJump = loadPreviouseAnimation(PlayerState.ClimbJump);
		}

		protected override void initialize(PlayerState previouseState)
		{
			switch (previouseState) {
			case PlayerState.ClimbIdle:
				animation = climbIdle;
				break;
			case PlayerState.ClimbDown:
				animation = climbDown;
				break;
			case PlayerState.ClimbJump:
				animation = climbJump;
				break;
			default:
				// Coming from any non-climb state, the state's own animation plays with dontRepeat
				// set.
				animation = stateAnimation;
				dontRepeat = true;
				break;
			}

			if (player.getLadderRegion() != null) {
				// For example, with the ladder at X 400, a ladder centre of 20 and a player centre
				// of 30, the player's X becomes 390.
				player.world = new Vector3(player.getLadderRegion().world.X + player.getLadderRegion().collisionBox.center.X - player.collisionBox.center.X,
										player.world.Y, player.world.Z);
			}
			player.velocity = Vector2.Zero;
			player.forceJump = 0;
			player.forceGravity = 0;
			player.gravityOn = false;
		}

		protected override void UpdateState(float timeUnit)
		{
			TheGame.Get.ParticleManager.TriggerPlayerParticle(player.level.WorldNumber == 1 ? "playerLianaUp" : "playerLianaUp02", new Vector2(0, -50));
			Level.playContinuousSound("Liana_Up");

			if (isHit()) {
				player.hitState.execute(state);
			} else if (!isOnLedder()) {
				player.fallState.execute(state);
			} else if (isClimbUp()) {
				player.handleLadderMoving();
				// Above the region's top, the player is put back so the collision box's Min.Y edge
				// sits on that top, and movement stops.
				if (player.world.Y < player.getLadderRegion().world.Y) {
					player.world = new Vector3(player.world.X, player.getLadderRegion().world.Y - player.collisionBox.boundingBox.Min.Y, 0);
					player.velocity = Vector2.Zero;
				}
			} else if (isClimbDown()) {
				player.climbDownState.execute(state);
			} else if (isClimbJump()) {
				player.climbJumpState.execute(state);
			} else {
				player.climbIdleState.execute(state);
			}
		}
	}
}
