/*
 * Player state for a bounce, constructed with PlayerState.Jump passed to the base. On entry it
 * continues the animation of the state it came from. Each update hands control to the hit,
 * turn-in-air, fall, run or idle state, passing Bounce as the previous state, or steers the player
 * in the air while the jump lasts.
 */
using Oozi.Model;
using Microsoft.Xna.Framework;

namespace Oozi
{
	public class PlayerBounce : PlayerBasicStates
	{
		private AnimationDefinition fall;
		private AnimationDefinition turnAir;
		private AnimationDefinition stomp;
		
		public PlayerBounce(Player player) : base(player, PlayerState.Jump)
		{

		}
		
		protected override void LoadContentForState ()
		{
			fall = loadPreviouseAnimation(PlayerState.Fall);
			turnAir = loadPreviouseAnimation(PlayerState.TurnAir);
			stomp = loadPreviouseAnimation(PlayerState.Stomp);			
		}
		
	
		
		/// <summary>
		/// Stomp, Fall and TurnAir keep their own animation, and TurnAir also clears endJump. Any
		/// other previous state plays this state's animation once (dontRepeat).
		/// </summary>
		protected override void initialize (PlayerState previouseState)
		{
			switch(previouseState)
			{
				case PlayerState.Stomp:
					animation =  stomp;
				break;
				case PlayerState.Fall:
					animation = fall;
				break;
				case PlayerState.TurnAir:
					animation = turnAir;
				player.endJump = false;
				break;
				default:
					animation = stateAnimation;
				dontRepeat = true;
				break;
			}
		}
		
		protected override void UpdateState (float timeUnit)
		{

			// Checks run in priority order, so a hit wins over every other transition, and run or
			// idle apply only once no jump is in progress.
			if(isHit())
			{
				player.hitState.execute(PlayerState.Bounce);
			}
			else if(isTurnAir())
			{
				player.turnAirState.execute(PlayerState.Bounce);
			}
			else if(isFall())
			{
				player.fallState.execute(PlayerState.Bounce);
			}
			else if(isJumping())
			{
				player.handleAirMoving();
			}
			else if(isRun())
			{
				player.runState.execute(PlayerState.Bounce);
			}
			else
			{
				player.idleState.execute(PlayerState.Bounce);
			}
			
		}
	}
}
