/*
 * Implements the player's idle state while holding a ladder or liana. On entry it picks an entry
 * animation from the previous state and plays a catch effect when the player arrived by falling or
 * jumping. It also snaps the player onto the ladder with gravity and all motion cleared. Each
 * update then hands control to the hit, fall, climb-up, climb-down or climb-jump state, in that
 * order of priority.
 */
using System;
using IndieEngine;
using Microsoft.Xna.Framework;
using Oozi;
using Oozi.Model;

namespace Oozi
{

    public class PlayerClimbIdle : PlayerBasicStates
    {
        // animation references
        private Oozi.Model.AnimationDefinition fall;
        private Oozi.Model.AnimationDefinition jump;
        private Oozi.Model.AnimationDefinition doubleJump;
        private Oozi.Model.AnimationDefinition climbDown;
        private Oozi.Model.AnimationDefinition climbUp;
        private Oozi.Model.AnimationDefinition climbJump;

        public PlayerClimbIdle(Player player)
            : base(player, PlayerState.ClimbIdle)
        {
        }

        protected override void LoadContentForState()
        {
            fall = loadPreviouseAnimation(PlayerState.Fall);
            jump = loadPreviouseAnimation(PlayerState.Jump);
            doubleJump = loadPreviouseAnimation(PlayerState.DoubleJump);
            climbDown = loadPreviouseAnimation(PlayerState.ClimbDown);
            climbUp = loadPreviouseAnimation(PlayerState.ClimbUp);
            climbJump = loadPreviouseAnimation(PlayerState.ClimbJump);
        }

        private void playCatchParticle()
        {
            if(player.getLadderRegion() != null)
            {
                // The effect sits on the ladder's centre line, with Y taken as the larger of the
                // player's Y and the ladder's Y minus 20; world 1 uses its own particle variant.
                float x = player.getLadderRegion().world.X + player.getLadderRegion().collisionBox.center.X;
                float y = Math.Max(player.world.Y, player.getLadderRegion().world.Y - 20);
                TheGame.Get.ParticleManager.TriggerParticle(
                    (player.level.WorldNumber == 1) ? "playerLianaCatch" : "playerLianaCatch02",
                    new Vector2(x, y));
                player.level.playSound("Player_Liana_Grab", player.world);
            }
        }

        protected override void initialize(PlayerState previouseState)
        {
            switch (previouseState)
            {
                case PlayerState.Fall:
                    animation = fall;
                    playCatchParticle();
                    break;
                case PlayerState.Jump:
                    animation = jump;
                    playCatchParticle();
                    break;
                case PlayerState.DoubleJump:
                    animation = doubleJump;
                    playCatchParticle();
                    break;
                case PlayerState.ClimbDown:
                    animation = climbDown;
                    break;
                case PlayerState.ClimbUp:
                    animation = climbUp;
                    break;
                case PlayerState.ClimbJump:
                    animation = climbJump;
                    break;
                default:
                    // When entered from any other state, the state's own animation plays without
                    // repeating.
                    animation = stateAnimation;
                    dontRepeat = true;
                    break;
            }

            if (player.getLadderRegion() != null)
            {
                // Aligns the centre of the player's box with the ladder's. Example: a ladder at X
                // 100 with centre 16 and a player centre of 20 gives player X 96.
                player.world = new Vector3(
                    player.getLadderRegion().world.X + player.getLadderRegion().collisionBox.center.X - player.collisionBox.center.X,
                    player.world.Y,
                    player.world.Z);
                player.velocity = Vector2.Zero;
                player.forceJump = 0;
                player.forceGravity = 0;
                player.gravityOn = false;
                // If the player's Y is less than the ladder's, the player is moved so its box's
                // minimum Y meets the ladder's Y, and Z is set to 0.
                if (player.world.Y < player.getLadderRegion().world.Y)
                {
                    player.world = new Vector3(
                        player.world.X, 
                        player.getLadderRegion().world.Y - player.collisionBox.boundingBox.Min.Y, 
                        0);
                    player.velocity = Vector2.Zero;
                }
            }
            // Resets the mouse control's Y offset on every entry to this state.
            InputModule.Get.MouseControl.ResetYOffset();
        }

        protected override void UpdateState(float timeUnit)
        {
            // A hit takes priority over everything, and losing the ladder leads to falling before
            // any climb input is considered.
            if (isHit())
            {
                player.hitState.execute(this.state);
            }
            else if (!isOnLedder())
            {
                player.fallState.execute(this.state);
            }
            else if (isClimbUp())
            {
                player.climbUpState.execute(this.state);
            }
            else if (isClimbDown())
            {
                player.climbDownState.execute(this.state);
            }
            else if (isClimbJump())
            {
                player.climbJumpState.execute(this.state);
            }
        }
    }
}
