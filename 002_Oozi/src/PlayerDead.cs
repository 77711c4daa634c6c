/*
 * Runs the player's death sequence as one state of the player state machine. LoadContentForState
 * loads the death animations, some of them only for certain player names, with the glove, or in
 * world 3. initialize reads the public cause flags in a fixed priority, picks the animation, stops
 * or keeps physics, starts particles and sounds, and sets player.die. UpdateState drives the
 * box-crush fall and the death particles. When the chosen death animation ends, it swaps die for
 * dead and resets the level, except in challenge, arcade and boss levels.
 */
using System;
using Oozi.Model;
using IndieEngine;
using IndieEngine.Components;
using Microsoft.Xna.Framework;

namespace Oozi
{
	public class PlayerDead : PlayerBasicStates
	{
		/// <summary>
		/// Used only by the default death: this plays first, then the state moves on to the dead
		/// animation.
		/// </summary>
		AnimationDefinition fall;
		AnimationDefinition airFall;
		AnimationDefinition squash;
		AnimationDefinition drown;
		AnimationDefinition squashWall;
		AnimationDefinition dead;
		AnimationDefinition fallToDeadElectro, jumpToDeadElectro,runToDeadElectro, idleToDeadElectro, deadElectro;
		public bool CrushedByBox;
		public bool Crushed;
		public bool CrushedWall;
		public bool Drown;
		public bool Shocked;
		/// <summary>
		/// particlePlayed makes the removal particle fire once per death; particleTime counts down
		/// to the next lava smoke puff.
		/// </summary>
		bool particlePlayed;
		float particleTime;

		public PlayerDead (Player player) : base(player,PlayerState.Dead)
		{
		}

		protected override void LoadContentForState ()
		{
			fall = this.loadPreviouseAnimation (PlayerState.Fall);
			airFall = player.loadAnimation ("Fall");
			squash = player.loadAnimation ("SquashGround");
			// drown is loaded only for these two object names, so the Drown path relies on the
			// player being one of them.
			if (player.GameObjectName.Equals("Player_02") || player.GameObjectName.Equals("Player_03")) {
				drown = player.loadAnimation ("Fall_to_Drown");
			}
			if (player.GotGlove()) {
				squashWall = player.loadAnimation ("SquashWall");
			}
			//electro player
			if (player.level.WorldNumber == 3) {
				fallToDeadElectro = player.loadAnimation ("Fall_To_DeadElectro");
				runToDeadElectro = player.loadAnimation ("Run_To_DeadElectro");
				idleToDeadElectro = player.loadAnimation ("Idle_To_DeadElectro");
				jumpToDeadElectro = player.loadAnimation ("Jump_To_DeadElectro");
			}
			// Captures the state's base animation before initialize overwrites stateAnimation in
			// the crush paths; the default branch puts it back.
			dead = stateAnimation;
		}

		protected override void initialize (PlayerState previouseState)
		{
			// Horizontal motion stops, but vertical speed is kept so an airborne default death
			// keeps falling.
			player.velocity = new Vector2 (0, player.velocity.Y);
			player.DisableInput = true;
			player.level.hidePlayerInterface ();
			player.level.playerInterfaceGuiLayer.removeAllHealth ();

			if (player.IsCarryingItem) {
				player.carriedItem.explode ();
			}

			particlePlayed = false;
			// The first true flag wins, so with both CrushedByBox and Drown set the box crush is
			// used.
			if (CrushedByBox) {
				// An airborne box crush starts a straight 500 drop with gravity off; UpdateState
				// then speeds the drop up and swaps to squash on contact.
				if (player.isOnGround ()) {
					animation = squash;
					stateAnimation = squash;
				} else {
					animation = airFall;
					stateAnimation = airFall;
					player.velocity = new Vector2(0,500);
					player.gravityOn = false;
				}
				dontRepeat = true;
			} else if (Crushed) {
				animation = squash;
				stateAnimation = squash;
				player.velocity = Vector2.Zero;
				player.gravityOn = false;
				dontRepeat = true;
			} else if (CrushedWall) {
				animation = squashWall;
				stateAnimation = squashWall;
				player.velocity = Vector2.Zero;
				player.gravityOn = false;
				dontRepeat = true;
			} else if (Drown) {
				animation = drown;
				stateAnimation = drown;
				dontRepeat = true;
				if (player.level.WorldNumber == 2) {
					TheGame.Get.ParticleManager.TriggerPlayerParticle ("playerLavaDead", Vector2.Zero);
					TheGame.Get.ParticleManager.TriggerPlayerParticle ("lavaIn", new Vector2 (0, 50));
				}
				if (player.level.WorldNumber == 3) {
					TheGame.Get.ParticleManager.TriggerPlayerParticle ("playerAcidDead", Vector2.Zero);
					TheGame.Get.ParticleManager.TriggerPlayerParticle ("acidIn", new Vector2 (0, 50));
					TheGame.Get.level.playSound ("W3_Acid_In", player.WorldCenter);
				}
			} else if (Shocked) {
				// The electro lead-in is chosen from the previous state; any other previous state
				// keeps the current animation, and stateAnimation is left as it was.
				if (previouseState == PlayerState.Jump) {
					animation = jumpToDeadElectro;
				}
				if (previouseState == PlayerState.Idle) {
					animation = idleToDeadElectro;
				}
				if (previouseState == PlayerState.Run) {
					animation = runToDeadElectro;
				}
				if (previouseState == PlayerState.Fall) {
					animation = fallToDeadElectro;
				}
				dontRepeat = true;
				TheGame.Get.ParticleManager.TriggerPlayerParticle ("playerElectroDead", new Vector2 (0, 50));
			} else {
				animation = fall;
				stateAnimation = dead;
			}
			Level.Get.playerDied();
			player.level.playSound("Player_Dead1",player.world);
			player.die = true;
			// The report holds the level name, the animation name and the fps truncated to an int;
			// every death but the default one also appends the world centre.
			if (TheGame.Get.ReportingEnabled && Level.Get.isStoryLevel()){
				string state = "";
				if (animation == dead) {
					state = Level.Get.originalLevelName + " dead " + animation.name + " fps:" + (int)DebugComponent.fps;
				} else {
					state = Level.Get.originalLevelName + " dead " + animation.name + " fps:" + (int)DebugComponent.fps + " " + player.WorldCenter.toVector2();
				}
				Reporting.Report (state);
			}
		}

		protected override void UpdateState (float timeUnit)
		{
			// While the airborne box crush has no vertical collision force, velocity is held at
			// (0,1200) and the rest of the update is skipped; the first frame with contact swaps
			// to squash.
			if (CrushedByBox) {
				if (player.forceCollision.Y == 0 && animation == airFall) {
					player.velocity = new Vector2(0,1200);
					return;
				} else if (animation == airFall) {
					animation = squash;
					stateAnimation = squash;
				}
			}
			// A world 2 drowning emits a lava smoke puff about every 0.1 during the first second;
			// with timeUnit 0.016 the counter drops below zero on the 7th frame.
			if (player.level.WorldNumber == 2 && animation == drown && animationTime < 1) {
				particleTime -= timeUnit;
				if (particleTime < 0) {
					particleTime = 0.1f;
					Vector3 offset = AnimationUtil.findTextureWorld(player.verticesList,new Vector2(0.23f,0.0f),new Vector2(0.36f,0.25f));
					TheGame.Get.ParticleManager.TriggerParticle ("playerLavaSmoke",Vector3.Transform (offset, player.getWorldTranslation()) + new Vector3(0, 0, 0));
				}
			}
			// Drowning and shock deaths are excluded, so only the other deaths emit playerRemove,
			// once, after 1.3.
			if (animationTime > 1.3f && !particlePlayed && !Drown && !Shocked) {
				TheGame.Get.ParticleManager.TriggerPlayerParticle ("playerRemove", Vector2.Zero);
				particlePlayed = true;
			}


			// In the default death, animation equals stateAnimation only once fall has given way
			// to dead, so the end of fall alone does not finish the death.
			if (animation == stateAnimation || animation == squash || animation == drown || animation == fallToDeadElectro || animation == runToDeadElectro || animation == jumpToDeadElectro || animation == idleToDeadElectro) {
				// Because die is cleared as dead is set, this block runs only once per death.
				if (isAnimationEnd () && player.die && !player.dead) {
					player.die = false;
					player.dead = true;
					// Challenge, arcade and boss levels are not reset here.
					if (!(player.level.isChallengeLevel() || player.level.isArcadeLevel() || player.level.isBossLevel())) {
						player.level.resetLevel();
					}
				}
			}
		}
	}
}
