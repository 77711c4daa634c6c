/*
 * Implements the player's mid-air second jump as a state. On entry it keeps the animation of the
 * air state it came from. On the first entry after a jump, it moves the current gravity into
 * forceSingleJump, sets the configured double-jump force, resets the double-jump timers, and fires
 * particles and a random sound. madeDoubleJump is set on every entry, so any later entry skips the
 * boost. Each update checks hit, ladder, air turn, stomp and fall in that order before any other
 * action. While still airborne it applies air control and double-jump handling; otherwise it lands
 * into run or idle.
 */
using System;
using IndieEngine;
using Oozi.Model;
using Microsoft.Xna.Framework;

namespace Oozi {

    public class PlayerDoubleJump : PlayerBasicStates {
        private AnimationDefinition jump;
        private AnimationDefinition turnAir;

        /// <summary>
        /// Kept from initialize so UpdateState can ignore ladder contact when this jump began from
        /// ClimbJump.
        /// </summary>
        private PlayerState previouseState;

        public PlayerDoubleJump(Player player) : base(player, PlayerState.DoubleJump) {            
        }

        protected override void LoadContentForState() {
            jump = loadPreviouseAnimation(PlayerState.Jump);
            turnAir = loadPreviouseAnimation(PlayerState.TurnAir);

        }

        protected override void initialize(PlayerState previouseState) {
            this.previouseState = previouseState;
            // TurnAir and Jump keep their own animations and Fall reuses the jump animation. Any
            // other previous state plays this state's animation once.
            switch (previouseState) {
                case PlayerState.TurnAir:
                    animation = turnAir;
                    break;
                case PlayerState.Jump:
                    animation = jump;
                    break;
                case PlayerState.Fall:
                    animation = jump;
                    break;
                default:
                    animation = stateAnimation;
                    dontRepeat = true;
                    break;
            }

            
            if (player.madeJump && !player.madeDoubleJump) {
                player.forceSingleJump = player.forceGravity;
                player.forceDoubleJump = Configuration.PLAYER_DOUBLE_JUMP;
                player.endDoubleJump = false;
                player.timerDoubleJumpKey = 0;

                TheGame.Get.ParticleManager.TriggerPlayerParticle("playerDoubleJump", new Vector2(0, 0));
                // The shock-wave particle is offset 20 units on Y from the player.
                TheGame.Get.ParticleManager.TriggerPlayerParticle("shockWaveVerySmall", new Vector2(0, 20));

                String[] doubleJumpSounds = new string[] { "Player_DoubleJump1", "Player_DoubleJump2", "Player_DoubleJump3" };

                // Random.Next(3) returns 0, 1 or 2, picking one of the three sounds.
                player.level.playSound(doubleJumpSounds[CommonTools.Random.Next(3)], player.world);

                player.timeAfterDoubleJump = 0;
            }

            player.madeDoubleJump = true;
        }

        protected override void UpdateState(float timeUnit) {
            if (isHit()) {
                player.hitState.execute(state);
                return;
            }

            // Ladder contact is ignored when the previous state was ClimbJump, so leaving a ladder
            // by jump does not re-enter climbing from this state. Looking up picks climb-up;
            // otherwise climb-idle is chosen.
            if (isOnLedder() && previouseState != PlayerState.ClimbJump) {                
                if (isLookUp()) {
                    player.climbUpState.execute(state);
                } else {
                    player.climbIdleState.execute(state);
                }
                return;
            }

            if (isTurnAir()) {
                player.turnAirState.execute(state);
                return;
            }

            if (isStomp() && isReadyForStomp()) {
                player.stompState.execute(state);
                return;
            }

            if (isFall()) {
                player.fallState.execute(state);                
                return;
            }


            // While still jumping, horizontal air control and the double-jump force are applied
            // each frame. Otherwise the player has landed and goes to run or idle.
            if (isJumping()) {
                player.handleAirMoving();
                player.handleDoubleJump();
            } else if (isRun()) {
                player.runState.execute(state);
            } else {
                player.idleState.execute(state);
            }
        }
    }
}
