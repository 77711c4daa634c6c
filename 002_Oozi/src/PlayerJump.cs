/*
 * Player state for being airborne after a jump. initialize receives the state being left and picks
 * the matching animation. It also sets jump forces and flags on the player, such as
 * forceSingleJump for ground and ladder jumps or forceBounce for hook jumps. If no branch marked
 * madeJump, it resets the shared jump flags and the jump key timer. UpdateState runs every tick
 * and checks transitions in a fixed priority: hit, ladder, air turn, stomp, fall, double jump.
 * Otherwise it keeps applying air movement and jump physics through the player, and falls back to
 * run or idle only when none of these match.
 */
using Oozi.Model;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Oozi
{
	public class PlayerJump : PlayerBasicStates
	{
		private AnimationDefinition jump;
		private AnimationDefinition climbJump;
		private AnimationDefinition fall;
		private AnimationDefinition idle;
		private AnimationDefinition run;
		private AnimationDefinition slide;
		private AnimationDefinition turn;
		private AnimationDefinition turnAir;
		private AnimationDefinition wall;
		
		private PlayerState previouseState;
		
		private bool wasWall = false;
	
		public PlayerJump(Player player) : base(player, PlayerState.Jump)
		{
			
		}

		protected override void LoadContentForState()
		{
			this.jump = stateAnimation;
			this.climbJump = loadPreviouseAnimation(PlayerState.ClimbJump);
			this.fall = loadPreviouseAnimation(PlayerState.Fall);
			this.idle = loadPreviouseAnimation(PlayerState.Idle);
			this.run = loadPreviouseAnimation(PlayerState.Run);
			this.turn = loadPreviouseAnimation(PlayerState.Turn);
			this.turnAir = loadPreviouseAnimation(PlayerState.TurnAir);
			this.slide = loadPreviouseAnimation(PlayerState.Slide);
			
			// The wall animation is loaded only when the player has the glove; otherwise it stays
			// null.
			if(player.GotGlove()){
				this.wall = loadPreviouseAnimation(PlayerState.Wall);
			}
			
		}

		protected override void initialize(PlayerState previouseState)
		{
			// Cleared on every entry, and set again only by the ClimbJump, Wall and Hook branches.
			player.madeLadderJump = false;
			this.previouseState = previouseState;
			switch(previouseState)
			{
			case PlayerState.ClimbJump:
				this.animation = climbJump;
				
				// If both directions are held, the right check runs second and its speed wins.
				if (player.InputMoveLeft) {
					player.velocity = new Vector2(-Configuration.PLAYER_LADDER_JUMP_INITIAL_SPEED, player.velocity.Y);
				}
				
				if (player.InputMoveRight) {
					player.velocity = new Vector2(Configuration.PLAYER_LADDER_JUMP_INITIAL_SPEED, player.velocity.Y);
				}
				
				player.forceSingleJump = Configuration.PLAYER_LADDER_JUMP;
				
				// A ladder jump starts with endJump already true, whereas the Wall and Hook
				// branches clear it.
				player.endJump = true;
				player.madeLadderJump = true;
				break;
			// The Wall and Hook branches assign no animation, so animation keeps its previous
			// value. Because they set madeJump, the reset block below is skipped and
			// madeDoubleJump stays true.
			case PlayerState.Wall:
					player.forceBounce = 0.0f;
					player.forceSingleJump = 1450f;
					player.forceDoubleJump = 200f;
					player.forceGravity = 0f;
					player.madeJump = true;
					player.endJump = false;
                    player.madeDoubleJump = true;
					player.madeLadderJump = true;
					break;
			case PlayerState.Hook:
					// An upward hook jump gets the vertical bounce force; any other direction gets
					// the horizontal one.
					if(player.playerHook.JumpDirection == Direction.Up){
						player.forceBounce = Configuration.MACHINE_HOOK_JUMP_VERTICAL;
					}else{
						player.forceBounce = Configuration.MACHINE_HOOK_JUMP_HORIZONTAL;
					}
					player.forceDoubleJump = 200f;
					player.forceGravity = 0f;
					player.madeJump = true;
					player.endJump = false;
					player.madeDoubleJump = true;
					player.madeLadderJump = true;
					break;
			case PlayerState.Fall:
				this.animation = fall;
				break;
			case PlayerState.Idle:
            case PlayerState.Crouch:
            case PlayerState.LookUp:
                correctionForPlayerDirection();
				this.animation = idle;
				player.forceSingleJump = Configuration.PLAYER_JUMP;
				break;
			case PlayerState.Run:
				this.animation = run;
				player.forceSingleJump = Configuration.PLAYER_JUMP;
				break;
			case PlayerState.Turn:
				this.animation = turn;
				player.forceSingleJump = Configuration.PLAYER_JUMP;
				break;
			// An air turn sets no jump force and only clears endJump, so the jump continues with
			// the forces it already had.
			case PlayerState.TurnAir:
				this.animation = turnAir;
				player.endJump = false;
                break;
            case PlayerState.Slide:
                correctionForPlayerDirection();
                this.animation = slide;
                player.forceSingleJump = Configuration.PLAYER_JUMP;
                break;
			// Any other previous state uses this state's own animation with dontRepeat set.
			default:
				this.animation = stateAnimation;
				this.dontRepeat = true;
				break;
				
			}
			
			
			// Runs only when madeJump is still false. Wall and Hook always skip it. The other
			// branches depend on the value left by earlier states, and ClimbJump does not set
			// madeJump itself.
			if(!player.madeJump){
                player.endJump = false;
                player.timerJumpKey = 0;
				player.madeJump = true;
				player.madeDoubleJump = false;
                player.readyForDoubleJump = false;
            }
				
		}
		
		
		protected override void UpdateState(float timeUnit){
			// readyForDoubleJump turns true only after the jump key has been released while in
			// this state.
			if(!player.InputJump){
				player.readyForDoubleJump = true;
			}
			
			
			if(this.isHit()){
				player.hitState.execute(state);
				return;
			}
			
			
			// Previous state is fixed for the whole jump, so a jump that began as a ClimbJump
			// never grabs a ladder.
			if(this.isOnLedder() && previouseState != PlayerState.ClimbJump){
				if(this.isLookUp()){
					player.climbUpState.execute(state);
					return;
				}else{
					player.climbIdleState.execute(state);
					return;
				}
			}
			
			
			// The timeUnit > 0 check keeps a zero-length tick from switching to the air turn.
			if(isTurnAir() && timeUnit > 0){
				player.turnAirState.execute(state);
				return;
			}
			
			if(this.isStomp() && this.isReadyForStomp() ){
				player.stompState.execute(state);
				return;
			}
			
			if(this.isFall()){
				player.fallState.execute(state);
				return;
			}
			
			if(isDoubleJump()){
				player.doubleJumpState.execute(state);
				return;
			}
			
			if(isJumping()){
				player.handleAirMoving();
				player.handleJump();
				return;
			}
			
			if(this.isRun()){
				player.runState.execute(state);
				return;
			}else{
				player.idleState.execute(state);
			}
		}
		
        /// <summary>
        /// If the input points against the current horizontal velocity, X is replaced by a tiny
        /// value in the input direction and the facing is flipped; Y is kept. For example, velocity
        /// (120, 0) with left held becomes (-0.01, 0) with direction Left.
        /// </summary>
        protected void correctionForPlayerDirection()
        {
            if (player.InputMoveLeft && player.velocity.X > 0)
            {
                player.velocity = new Vector2(-0.01f, player.velocity.Y);
                player.direction = Direction.Left;
            }

            if (player.InputMoveRight && player.velocity.X < 0)
            {
                player.velocity = new Vector2(0.01f, player.velocity.Y);
                player.direction = Direction.Right;
            }
        }
    }
}
