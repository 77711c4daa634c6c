/*
 * Handles the player climbing down a ladder. On entry it keeps any climbing clip already running,
 * centres the player on the ladder, stops motion and gravity, and moves the player onto the ladder
 * top if above it. Each update plays the descent effect and sound, then hands off to the hit,
 * fall, climb-up, jump or idle state, or keeps descending.
 */
using IndieEngine.Components;
using Microsoft.Xna.Framework;
using Oozi.Model;

namespace Oozi
{
	public class PlayerClimbDown : PlayerBasicStates
	{
		AnimationDefinition climbUp;
		AnimationDefinition climbJump;
		AnimationDefinition climbIdle;

		public PlayerClimbDown(Player player) :
			base(player, PlayerState.ClimbDown)
		{
		}

		protected override void LoadContentForState()
		{
			climbIdle = loadPreviouseAnimation(PlayerState.ClimbIdle);
			climbUp = loadPreviouseAnimation(PlayerState.ClimbUp);
			climbJump = loadPreviouseAnimation(PlayerState.ClimbJump);
		}

		protected override void initialize(PlayerState previouseState)
		{
			// Coming from another climbing state, that clip carries on; from anything else this
			// state's own clip plays with dontRepeat set.
			switch (previouseState) {
			case PlayerState.ClimbIdle:
				animation = climbIdle;
				break;
			case PlayerState.ClimbUp:
				animation = climbUp;
				break;
			case PlayerState.ClimbJump:
				animation = climbJump;
				break;
			default:
				{
					animation = stateAnimation;
					dontRepeat = true;
					break;
				}
			}

			// Centres the collision boxes in X: a ladder at 400 with centre 20 and a player centre
			// of 15 put player.world.X at 405.
			if (player.getLadderRegion() != null) {
				player.world = new Vector3(player.getLadderRegion().world.X + player.getLadderRegion().collisionBox.center.X - player.collisionBox.center.X,
										player.world.Y, player.world.Z);
			}
			player.velocity = Vector2.Zero;
			player.forceJump = 0;
			player.forceGravity = 0;
			player.gravityOn = false;

			// The player's bounding-box minimum Y is placed on the ladder's world Y; Z is set to
			// 0.
			if (player.getLadderRegion() != null && player.world.Y < player.getLadderRegion().world.Y) {
				player.world = new Vector3(player.world.X, player.getLadderRegion().world.Y - player.collisionBox.boundingBox.Min.Y, 0);
				player.velocity = Vector2.Zero;
			}
		}

		protected override void UpdateState(float timeUnit)
		{
			TheGame.Get.ParticleManager.TriggerPlayerParticle(player.level.WorldNumber == 1 ? "playerLianaDown" : "playerLianaDown02", new Vector2(0, -50));
			Level.playContinuousSound("Liana_Down");

			if (isHit()) {
				player.hitState.execute(state);
				return;
			}

			if (!isOnLedder()) {
				player.fallState.execute(state);
				return;
			}

			if (isClimbUp()) {
				player.climbUpState.execute(state);
				return;
			} else if (isClimbDown()) {
				player.handleLadderMoving();
				return;
			} else if (isClimbJump()) {
				player.climbJumpState.execute(state);
				return;
			} else {
				player.climbIdleState.execute(state);
				return;
			}
		}
	}
}
