/*
 * Holds the player on a hook point and animates hanging, leaning and leaving it. Callers set
 * hookWorld and hookDirection. Left and Right hooks use the Hook animations, Up and Down hooks use
 * the HookUp family, and world 4 adds extra hook-up variants. Each frame, UpdateState pulls the
 * player toward hookWorld at a growing speed. It then runs an input-driven chain: a hang pose, a
 * lean toward the held direction, then a jump or fall transition. Once a jump press has been
 * accepted and its leaving clip has been replaced, control passes to jumpState or fallState with a
 * launch velocity.
 */
using IndieEngine;
using Oozi.Model;
using IndieEngine.Components;
using Microsoft.Xna.Framework;

namespace Oozi
{
	public class PlayerHook : PlayerBasicStates
	{
		/// <summary>
		/// The point the player is pulled to; it is reached exactly once a step would overshoot it.
		/// </summary>
		public Vector3 hookWorld
		{
			get;
			set;
		}

		/// <summary>
		/// Left and Right select the side hook animations; Up and Down both use HookUp as the state
		/// animation.
		/// </summary>
		public Direction hookDirection
		{
			get;
			set;
		}

		/// <summary>
		/// Set once a jump press is accepted in a lean pose; from then on, the handoff check at the
		/// end of UpdateState waits for the leaving clip to be replaced.
		/// </summary>
		bool jumpInitialized;
		/// <summary>
		/// Pull speed: it starts at the speed the player had on entry and grows by gravity every
		/// frame.
		/// </summary>
		float hookingVelocity;
		AnimationDefinition Hook, fallToHook, jumpToHook;
		public AnimationDefinition HookFallIdle, HookJumpUpIdle;
		AnimationDefinition HookToHookJumpUpIdle, HookJumpUpIdleToHook,HookJumpUpIdleToJump, HookToHookJumpDirIdle, HookJumpDirIdle,HookJumpDirIdleToHook,HookJumpDirIdleToJump;
		AnimationDefinition HookToHookFallIdle,HookFallIdleToHook, HookFallIdleToFall;
		AnimationDefinition wallToHook, HookUp, HookUpToFall,HookUpToHit, HookUpToHookUpHide, HookUpHide, HookUpHideToFall, HookUpHideToHookUp, jumpToHookUp;
		AnimationDefinition hookUpToHookUpIdleDir, hookUpToHookUpIdleDown, hookUpToHookUpIdleUp, hookUpToTurnHookUp;
		AnimationDefinition hookUpIdleDir,hookUpIdleDirToHit,hookUpIdleDirToHookUp, hookUpIdleDirToJump,hookUpIdleDirToTurnHookUp, hookUpIdleDownToFall, hookUpIdleDownToHit,hookUpIdleDownToHookUp, hookUpIdleDown;
		AnimationDefinition hookUpIdleUp, hookUpIdleUpToHit, hookUpIdleUpToHookUp,hookUpIdleUpToJump;
		AnimationDefinition TurnHookUp, TurnHookUpToHookUp,TurnHookUpToHookUpIdleDir;
		AnimationDefinition hookUpIdleDir2, hookUpIdleDir2ToHit, hookUpIdleDir2ToHookUp, hookUpIdleDir2ToJump;
		AnimationDefinition hookUpIdleToHookUpIdleDir2;
		public MachineHang lastHook;

		/// <summary>
		/// Records which lean is active; on leaving, it decides between a jump and a fall and which
		/// launch velocity is used.
		/// </summary>
		public Direction JumpDirection
		{
			get;
			protected set;
		}

		public bool isHookDown
		{
			get;
			protected set;
		}

		public PlayerHook (Player player) : base(player,PlayerState.Hook)
		{		
		}

		protected override void LoadContentForState ()
		{
			Hook = player.loadAnimation ("Hook");
			jumpToHook = this.loadPreviouseAnimation (PlayerState.Jump);
			fallToHook = this.loadPreviouseAnimation (PlayerState.Fall);
			stateAnimation = Hook;

			HookToHookJumpUpIdle = player.loadAnimation ("Hook_To_HookJumpUpIdle");
			HookJumpUpIdle = player.loadAnimation ("HookJumpUpIdle");
			HookJumpUpIdleToHook = player.loadAnimation ("HookJumpUpIdle_To_Hook");
			HookJumpUpIdleToJump = player.loadAnimation ("HookJumpUpIdle_To_Jump");

			HookToHookJumpDirIdle = player.loadAnimation ("Hook_To_HookJumpDirIdle");
			HookJumpDirIdle = player.loadAnimation ("HookJumpDirIdle");
			HookJumpDirIdleToHook = player.loadAnimation ("HookJumpDirIdle_To_Hook");
			HookJumpDirIdleToJump = player.loadAnimation ("HookJumpDirIdle_To_Jump");

			HookToHookFallIdle = player.loadAnimation ("Hook_To_HookFallIdle");
			HookFallIdle = player.loadAnimation ("HookFallIdle");
			HookFallIdleToHook = player.loadAnimation ("HookFallIdle_To_Hook");
			HookFallIdleToFall = player.loadAnimation ("HookFallIdle_To_Fall");

			HookUp = player.loadAnimation ("HookUp");
			HookUpToFall = player.loadAnimation ("HookUp_To_Fall");
			HookUpToHit = player.loadAnimation ("HookUp_To_Hit");
			HookUpToHookUpHide = player.loadAnimation ("HookUp_To_HookUpHide");
			HookUpHide = player.loadAnimation ("HookUpHide");
			HookUpHideToFall = player.loadAnimation ("HookUpHide_To_Fall");
			HookUpHideToHookUp = player.loadAnimation ("HookUpHide_To_HookUp");
			jumpToHookUp = player.loadAnimation ("Jump_To_HookUp");
			// This reads hookDirection at load time, but initialize chooses stateAnimation again
			// on every entry.
			if (hookDirection == Direction.Down) {
				stateAnimation = HookUp;
			}
			// In world 4 the transition clips are set not to loop, while the pose clips they lead
			// into keep their loaded setting.
			if (player.level.WorldNumber == 4) {
				hookUpToHookUpIdleDir = player.loadAnimation ("hookUp_To_HookUpIdleDir");
				hookUpToHookUpIdleDir.isLooped = false;
				hookUpToHookUpIdleDown = player.loadAnimation ("hookUp_To_HookUpIdleDown");
				hookUpToHookUpIdleDown.isLooped = false;
				hookUpToHookUpIdleUp = player.loadAnimation ("hookUp_To_HookUpIdleUp");
				hookUpToHookUpIdleUp.isLooped = false;
				hookUpToTurnHookUp = player.loadAnimation ("hookUp_To_TurnHookUp");
				hookUpToTurnHookUp.isLooped = false;

				hookUpIdleDir = player.loadAnimation ("hookUpIdleDir");
				hookUpIdleDirToHit = player.loadAnimation ("hookUpIdleDir_To_Hit");
				hookUpIdleDirToHit.isLooped = false;
				hookUpIdleDirToHookUp = player.loadAnimation ("hookUpIdleDir_To_HookUp");
				hookUpIdleDirToHookUp.isLooped = false;
				hookUpIdleDirToJump = player.loadAnimation ("hookUpIdleDir_To_Jump");
				hookUpIdleDirToJump.isLooped = false;
				hookUpIdleDirToTurnHookUp = player.loadAnimation ("hookUpIdleDir_To_TurnHookUp");
				hookUpIdleDirToTurnHookUp.isLooped = false;

				hookUpIdleDirToJump = player.loadAnimation ("hookUpIdleDir_To_Jump");
				hookUpIdleDirToJump.isLooped = false;
				hookUpIdleDirToTurnHookUp = player.loadAnimation ("hookUpIdleDir_To_TurnHookUp");
				hookUpIdleDirToTurnHookUp.isLooped = false;

				hookUpIdleDownToFall = player.loadAnimation ("hookUpIdleDown_To_Fall");
				hookUpIdleDownToFall.isLooped = false;
				hookUpIdleDownToHit = player.loadAnimation ("hookUpIdleDown_To_Hit");
				hookUpIdleDownToHit.isLooped = false;
				hookUpIdleDownToHookUp = player.loadAnimation ("hookUpIdleDown_To_HookUp");
				hookUpIdleDownToHookUp.isLooped = false;
				hookUpIdleDown = player.loadAnimation ("hookUpIdleDoww");
				hookUpIdleUp = player.loadAnimation ("hookUpIdleUp");
				hookUpIdleUpToHit = player.loadAnimation ("hookUpIdleUp_To_Hit");
				hookUpIdleUpToHit.isLooped = false;
				hookUpIdleUpToHookUp = player.loadAnimation ("hookUpIdleUp_To_HookUp");
				hookUpIdleUpToHookUp.isLooped = false;
				hookUpIdleUpToJump = player.loadAnimation ("hookUpIdleUp_To_Jump");
				hookUpIdleUpToJump.isLooped = false;
				TurnHookUp = player.loadAnimation ("TurnHookUp");
				TurnHookUpToHookUp = player.loadAnimation ("TurnHookUp_To_HookUp");
				TurnHookUpToHookUp.isLooped = false;
				TurnHookUpToHookUpIdleDir = player.loadAnimation ("TurnHookUp_To_HookUpIdleDir");
				TurnHookUpToHookUpIdleDir.isLooped = false;

				hookUpIdleDir2 = player.loadAnimation ("HookUpIdleDir2");
				hookUpIdleDir2ToHit = player.loadAnimation ("HookUpIdleDir2_To_Hit");
				hookUpIdleDir2ToHit.isLooped = false;
				hookUpIdleDir2ToHookUp = player.loadAnimation ("HookUpIdleDir2_To_HookUp");
				hookUpIdleDir2ToHookUp.isLooped = false;
				hookUpIdleDir2ToJump = player.loadAnimation ("HookUpIdleDir2_To_Jump");
				hookUpIdleDir2ToJump.isLooped = false;

				hookUpIdleToHookUpIdleDir2 = player.loadAnimation ("HookUp_To_HookUpIdleDir2");
				hookUpIdleToHookUpIdleDir2.isLooped = false;
			}
			wallToHook = this.loadPreviouseAnimation (PlayerState.Wall);
			InputModule.Get.MouseControl.ResetOffsets ();
		}

		protected override void initialize (PlayerState previouseState)
		{
			// Side hooks face the player away from the hook: a Left hook faces Right, and a Right
			// hook faces Left.
			if (hookDirection != Direction.Up && hookDirection != Direction.Down) {
				if (hookDirection == Direction.Left)
					player.direction = Direction.Right;
				else if (hookDirection == Direction.Up)
					player.direction = Direction.Right;
				else
					player.direction = Direction.Left;
				stateAnimation = Hook;
			}else{
				stateAnimation = HookUp;
			}
				
			dontRepeat = false;
			player.gravityOn = false;
			jumpInitialized = false;
			// Side hooks pick the entry clip from a previous Jump, Fall or Wall state, and any
			// other previous state keeps the current animation; Up and Down hooks always enter
			// with jumpToHookUp.
			if (hookDirection != Direction.Up && hookDirection != Direction.Down) {
				if (previouseState == PlayerState.Jump) {
					animation = jumpToHook;
				}
				if (previouseState == PlayerState.Fall) {
					animation = fallToHook;
				}	
				if (previouseState == PlayerState.Wall) {
					animation = wallToHook;
				}
			}else{
				animation = jumpToHookUp;
			}

			player.madeDoubleJump = true;
			// Starting pull speed is the magnitude of the entry velocity; for example, (300,-400)
			// gives 500.
			hookingVelocity = player.velocity.Length ();
			player.level.playSound ("Player_Land1", player.world);
		}

		protected override void UpdateState (float timeUnit)
		{
			// Velocity is zeroed and the position is set directly, so physics does not move the
			// player while hooked.
			hookingVelocity = hookingVelocity + player.FORCE_GRAVITY * timeUnit;
			player.velocity = Vector2.Zero;

			// Example: at speed 500 and timeUnit 0.02 the step is 10, so a remaining distance of 8
			// snaps onto the hook, while a distance of 30 moves 10 toward it.
			if ( this.hookingVelocity * timeUnit > (player.world -  this.hookWorld).Length ()) {
				player.world = this.hookWorld;
			} else {
				player.world = player.world + ((this.hookWorld - player.world).NormalizedSafeCopy() * hookingVelocity * timeUnit);
			}

			// A hit hands control to hitState, with this state passed as the one it came from.
			if (isHit ()) {
				player.hitState.execute(state);
			}
			// A jump press is accepted only in a lean pose or its entry transition. The leaving
			// clip is chosen from JumpDirection and the current pose; for example, Up in
			// hookUpIdleUp gives hookUpIdleUpToJump, and Down always gives a fall transition.
			if (!jumpInitialized) {
				if (animation == HookFallIdle || animation == HookJumpDirIdle || animation == HookJumpUpIdle || animation == HookToHookFallIdle || animation == HookToHookJumpDirIdle || animation == HookToHookJumpUpIdle || animation == hookUpIdleUp || animation == hookUpIdleDown || animation == hookUpIdleDir || animation == hookUpIdleDir2 ) {
					if (isJump() && InputModule.Get.MainController.getBool(TheGame.ActionJump, true) ) {
				
						jumpInitialized = true;
						if (JumpDirection == Direction.Left || JumpDirection == Direction.Right) {
							if (animation == hookUpIdleDir) {
								animation = hookUpIdleDirToJump;
							} else if (animation == hookUpIdleDir2) {
								animation = hookUpIdleDir2ToJump;
							} else {
								animation = HookJumpDirIdleToJump;
							}
							animationTime = 0;
						}
						if (JumpDirection == Direction.Up) {
							if (animation == hookUpIdleUp) {
								animation = hookUpIdleUpToJump;
							} else {
								animation = HookJumpUpIdleToJump;
							}
							animationTime = 0;
						}
						if (JumpDirection == Direction.Down) {
							if (animation == hookUpIdleDown) {
								animation = hookUpIdleDownToFall;
							} else {
								animation = HookFallIdleToFall;
							}
							animationTime = 0;
						}
						dontRepeat = false;
					}
				}
			}
			// On a side hook, holding down starts the downward lean.
			if (animation == Hook && player.RawInputMoveDown ) {
				if (animation == Hook) {
					animation = HookToHookFallIdle;
				}


				animationTime = 0;
				JumpDirection = Direction.Down;
			}
			// PlayAnimation is given the transition clip and then the pose clip it settles into.
			if (hookDirection == Direction.Up && animation == HookUp && player.RawInputMoveDown ) {
				PlayAnimation (hookUpToHookUpIdleDown, hookUpIdleDown);
				JumpDirection = Direction.Down;
			}
			// Holding toward the hook's own side starts the sideways lean; since the player faces
			// away from the hook, that means pressing back toward it.
			if ((hookDirection == Direction.Left || hookDirection == Direction.Right) && animation == Hook) {
				if (hookDirection == Direction.Left ? player.RawInputMoveLeft : player.RawInputMoveRight) {
					if (animation == Hook) {
						animation = HookToHookJumpDirIdle;	
					}
					animationTime = 0;
					JumpDirection = hookDirection == Direction.Left ? Direction.Left : Direction.Right;
				}
			}
			// On an Up hook, pressing against the facing selects hookUpIdleDir, and the jump then
			// goes the opposite way to the facing.
			if (hookDirection == Direction.Up && animation == HookUp) {
				if (player.direction == Direction.Left ? player.RawInputMoveRight : player.RawInputMoveLeft) {
					PlayAnimation (hookUpToHookUpIdleDir, hookUpIdleDir);
					JumpDirection = player.direction == Direction.Left ? Direction.Right : Direction.Left;
				}
			}
			// Pressing along the facing selects the second sideways pose, and the jump then
			// follows the facing.
			if (animation == HookUp && hookDirection == Direction.Up) {
				if (player.RawInputMoveLeft && player.direction == Direction.Left || player.RawInputMoveRight && player.direction == Direction.Right) {
					PlayAnimation (hookUpIdleToHookUpIdleDir2, hookUpIdleDir2);
					JumpDirection = player.direction;
				}
			}
			// The turn chain runs hookUpToTurnHookUp, then TurnHookUp (which flips the facing),
			// then TurnHookUpToHookUp, then back to HookUp.
			if (animation == hookUpToTurnHookUp && isAnimationEnd()) {
				animation = TurnHookUp;
				animationTime = 0;
				if (player.direction == Direction.Left) {
					player.direction = Direction.Right;
				} else {
					player.direction = Direction.Left;
				}
			}
			if (animation == TurnHookUp && isAnimationEnd()) {
				animation = TurnHookUpToHookUp;
				animationTime = 0;
			}
			if (animation == TurnHookUpToHookUp && isAnimationEnd()) {
				animation = HookUp;
				animationTime = 0;
			}
			if (animation == Hook && player.RawInputMoveUp) {
				animation = HookToHookJumpUpIdle;
				animationTime = 0;
				JumpDirection = Direction.Up;
			}
			// Up input hides on a Down hook and leans up on an Up hook.
			if (animation == HookUp && player.RawInputMoveUp) {
				if (hookDirection == Direction.Down) {
					animation = HookUpToHookUpHide;
					animationTime = 0;
				}
				if (hookDirection == Direction.Up) {
					PlayAnimation (hookUpToHookUpIdleUp, hookUpIdleUp);
					JumpDirection = Direction.Up;
					dontRepeat = true;
				}
			}
			// Each entry transition that finishes steps into its pose and resets the clock.
			if (isAnimationEnd()) {
				if (animation == HookToHookFallIdle) {
					animation = HookFallIdle;
					animationTime = 0;
					dontRepeat = true;
				}
				if (animation == HookToHookJumpUpIdle) {
					animation = HookJumpUpIdle;
					animationTime = 0;
					dontRepeat = true;
				}
				if (animation == HookToHookJumpDirIdle) {
					animation = HookJumpDirIdle;
					animationTime = 0;
					dontRepeat = true;
				}
				if (animation == HookUpToHookUpHide) {
					animation = HookUpHide;
					animationTime = 0;
				}
				if (animation == hookUpToHookUpIdleUp) {
					animation = hookUpIdleUp;
					animationTime = 0;
					dontRepeat = true;
				}
			}
			// Each lean lasts only while its direction is held; releasing it plays the return clip
			// back to the hang pose.
			if (animation == HookFallIdle && (!player.RawInputMoveDown)) {
				animation = HookFallIdleToHook;
				animationTime = 0;
				dontRepeat = false;
			}
			if (animation == hookUpIdleDown && (!player.RawInputMoveDown)) {
				PlayAnimation(hookUpIdleDownToHookUp,HookUp);
				dontRepeat = false;
			}
			if (animation == HookJumpDirIdle && hookDirection != Direction.Up) {
				if (!(hookDirection == Direction.Left ? player.RawInputMoveLeft : player.RawInputMoveRight)) {
					animation = HookJumpDirIdleToHook;
					animationTime = 0;
					dontRepeat = false;
				}
			}
			if (animation == HookJumpDirIdle && hookDirection == Direction.Up) {
				if (!(player.direction == Direction.Right ? player.RawInputMoveLeft : player.RawInputMoveRight)) {
					animation = HookJumpDirIdleToHook;
					animationTime = 0;
					dontRepeat = false;
				}
			}
			if (animation == hookUpIdleDir) {
				if (!(player.direction == Direction.Right ? player.RawInputMoveLeft : player.RawInputMoveRight)) {
					PlayAnimation (hookUpIdleDirToHookUp, HookUp);
					dontRepeat = true;
				}
			}
			if (animation == hookUpIdleDir2) {
				if (!(player.direction == Direction.Left ? player.RawInputMoveLeft : player.RawInputMoveRight)) {
					PlayAnimation (hookUpIdleDir2ToHookUp, HookUp);
					dontRepeat = true;
				}
			}
			if (animation == HookJumpUpIdle && !player.RawInputMoveUp) {
				animation = HookJumpUpIdleToHook;
				animationTime = 0;
				dontRepeat = false;
			}
			if (animation == hookUpIdleUp && (!player.RawInputMoveUp)) {
				animation = hookUpIdleUpToHookUp;
				animationTime = 0;
				dontRepeat = false;
			}
			if (animation == HookUpHide && !player.RawInputMoveUp) {
				animation = HookUpHideToHookUp;
				animationTime = 0;
				dontRepeat = false;
			}
			// The first condition holds once a jump press was accepted and the animation is none
			// of the seven leaving clips. The second lets a non-Up hook drop off from HookUp when
			// down is held.
			if ((animation != HookJumpDirIdleToJump && animation != HookJumpUpIdleToJump && animation != hookUpIdleUpToJump && animation != HookFallIdleToFall && animation != hookUpIdleDownToFall && animation != hookUpIdleDirToJump && animation != hookUpIdleDir2ToJump&& jumpInitialized) || ( animation == HookUp && hookDirection != Direction.Up && player.RawInputMoveDown)) {
				// Jump and gravity forces are cleared, and hookCooldown is set to 0.2.
				player.forceJump = 0;
				player.forceGravity = 0;
				player.hookCooldown = 0.2f;
				// A Down lean, or down held on HookUp, skips the jump and falls through to
				// fallState.
				if (JumpDirection != Direction.Down) {
					if (animation != HookUp || !player.RawInputMoveDown) {
						player.jumpState.execute(state);
						// An upward jump keeps whatever velocity jumpState set and applies no
						// launch.
						if (JumpDirection == Direction.Up) {
							return;
						}
						// A side hook launches away from the wall: x is -2 × PLAYER_AIR_MAX_SPEED
						// × the direction factor, y is -2160. The facing flips, and sideways
						// control is locked for 0.17.
						if (hookDirection != Direction.Up) {
							player.enableControlAfterTime = 0.17f;
							player.velocity = new Vector2 (-Configuration.PLAYER_AIR_MAX_SPEED * 2.0f * player.getDirectionFactor (), -2160f);
							player.DisableMovementLeftRight = true;
							if (player.direction == Direction.Left) {
								player.direction = Direction.Right;
							} else {
								player.direction = Direction.Left;
							}
						} else {
							// On an Up hook the launch is 2.9 × max speed with y -3360. Jumping
							// against the facing reverses x and flips the facing; jumping along it
							// keeps both.
							if (player.direction != JumpDirection) {
								player.enableControlAfterTime = 0.17f;
								player.velocity = new Vector2 (-Configuration.PLAYER_AIR_MAX_SPEED * 2.9f * player.getDirectionFactor (), -3360f);
								player.DisableMovementLeftRight = true;
								if (player.direction == Direction.Left) {
									player.direction = Direction.Right;
								} else {
									player.direction = Direction.Left;
								}
							} else {
								player.enableControlAfterTime = 0.17f;
								player.velocity = new Vector2 (Configuration.PLAYER_AIR_MAX_SPEED * 2.9f * player.getDirectionFactor (), -3360f);
								player.DisableMovementLeftRight = true;
							}
						}
						return;
					}
				}
				player.fallState.execute(state);
				// Set together with the handoff to the fall state.
				player.NeedsToReleaseUpDownAfterLanding = true;
			}
		}
			
		/// <summary>
		/// True only while the hook is the current state and one of the downward lean clips is
		/// playing.
		/// </summary>
		public bool isLookingDown(){
			return 
				player.currentState is PlayerHook && (
				animation == HookFallIdle || 
				animation == HookFallIdleToHook || 
				animation == HookFallIdleToFall || hookUpToHookUpIdleDown == animation || hookUpIdleDown == animation || hookUpIdleDownToFall == animation);
		}

		/// <summary>
		/// True only while the hook is the current state and one of the upward lean clips is
		/// playing.
		/// </summary>
		public bool isLookingUp(){
			return player.currentState is PlayerHook && (animation ==	HookJumpUpIdle || animation ==	HookJumpUpIdleToHook || animation ==	HookJumpUpIdleToJump || animation == hookUpIdleUp || animation == hookUpIdleUpToJump);
		}
	
	}
}
