/*
 * Player state for running on the ground. initialize picks a transition animation from the state
 * being left, using carrying animations when the player holds an item. UpdateState checks each
 * tick, in priority order, for hit, turn, low slide, fall, jump and slide. If none apply, it
 * either moves the player along the ground while emitting run particles or hands control to idle.
 * Jumping and sliding are skipped while an item is carried.
 */
using System;

using Oozi.Model;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;



namespace Oozi
{
	public class PlayerRun : PlayerBasicStates
	{
		private AnimationDefinition idle;
		private AnimationDefinition fall;
		private AnimationDefinition jump;
		private AnimationDefinition run;
		private AnimationDefinition turn;
		private AnimationDefinition slide;
		private AnimationDefinition slideLow;
		private AnimationDefinition takeMove;
		private AnimationDefinition takeIdleToTakeMove;
		private AnimationDefinition takeFallToTakeMove;
		
		
		public PlayerRun(Player player) : base(player, PlayerState.Run)
		{
		}
		
		protected override void LoadContentForState()
		{
			this.run = stateAnimation;
			this.idle = loadPreviouseAnimation(PlayerState.Idle);
			this.fall = loadPreviouseAnimation(PlayerState.Fall);
			this.jump = loadPreviouseAnimation(PlayerState.Jump);
			this.turn = loadPreviouseAnimation(PlayerState.Turn);
			this.slide = loadPreviouseAnimation(PlayerState.Slide);
			
			// Without the glove, slideLow, takeMove and takeFallToTakeMove stay null, so the
			// carrying and SlideLow branches would assign null.
			if(player.GotGlove()){
				this.slideLow = loadPreviouseAnimation(PlayerState.SlideLow);
				this.takeMove = player.loadAnimation("TakeMove");
				this.takeFallToTakeMove = player.loadAnimation("TakeFall_To_TakeMove");
			}
		}
		
		/// <summary>
		/// Cleared on each entry. It is set in UpdateState once isJump() is false or
		/// pressingJumpTimeout is positive, so entering while isJump() holds, with no timeout
		/// running, delays the InputJump path.
		/// </summary>
		private bool allowJump;
		
		protected override void initialize(PlayerState previouseState)
		{
			allowJump = false;
		
			switch(previouseState)
			{
			case PlayerState.Idle:
				if(!player.IsCarryingItem){
					this.animation = idle;
				}else{
					this.animation = takeMove;
				}
				break;
			case PlayerState.Fall:
				// Landing from a fall shifts the player 10 units along Y before running starts.
				player.world += new Vector3(0, 10f, 0);
				if(!player.IsCarryingItem){
					this.animation = fall;
				}else{
					this.animation = takeFallToTakeMove;
				}
				break;
			case PlayerState.Jump:
				this.animation = jump;
				break;
			case PlayerState.Slide:
				this.animation = slide;
				break;
			case PlayerState.Turn:
				if(!player.IsCarryingItem){
					this.animation = turn;
				}else{
					this.animation = takeMove;
				}
				break;
			case PlayerState.SlideLow:
				this.animation = slideLow;
				break;

			default:
				this.animation = stateAnimation;
				this.dontRepeat = true;
				break;
			}
		}
		
		protected override void UpdateState(float timeUnit){
			if(!isJump() || player.pressingJumpTimeout > 0){
					allowJump = true;
			}
			
			// Switches from the plain run animation to the carrying one if an item is picked up
			// mid-run.
			if(this.animation == stateAnimation && player.IsCarryingItem){
				this.animation = takeMove;
			}
			
			if(isHit()){
				player.hitState.execute(state);
				return;
			}
			
			if(isTurn()){
				player.turnState.execute(state);
				return;
			}
				
			// Crouch or the right mouse button leads to a low slide only inside a crouch-slide
			// area and at a horizontal speed above 100 in either direction. Otherwise the
			// remaining checks continue.
			if(isCrouch() || IndieEngine.InputModule.Get.MouseControl.IsButtonRight){
				if( player.isCrouchSlideArea && Math.Abs(player.velocity.X) > 100){
					player.playerSlideLow.execute(state);
					return;
				}
			}

			if(isFall()){
				player.fallState.execute(state);
				return;
			}
			// isJumping() alone also starts a jump, even while allowJump is false.
			if((player.InputJump && allowJump) || isJumping()){
				if(!player.IsCarryingItem){
					player.jumpState.execute(state);
					return;
				}
			}
			/**
			 * SLIDE
			 */
			if(isSlide() && !player.IsCarryingItem){
					player.slideState.execute(state);
					return;
			}
			if(isRun()) {
				Level.Get.ParticleManager.TriggerPlayerRunParticle();
				player.handleGroundMoving();
			}else{
				player.idleState.execute(state);
			}
		}
	}
}
