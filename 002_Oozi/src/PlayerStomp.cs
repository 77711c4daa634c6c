/*
 * A player state for a stomp. On entry it picks an animation from the previous state, zeroes
 * horizontal speed, reworks the jump and gravity forces and plays start effects. Each update
 * checks in order for a hit, then a bounce, then whether the player is still airborne. Landing on
 * a ground region hands that region to the level and stays in this state. Landing on plain ground
 * plays landing effects and switches to idle. moveOn starts false and turns true after 0.2 s in
 * the air, which enables the fall particles.
 */
using System;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using IndieEngine;
using Oozi.Model;

namespace Oozi
{
    public class PlayerStomp : PlayerBasicStates
    {


        public PlayerStomp(Player player)
            : base(player, PlayerState.Stomp)
        {

        }
        AnimationDefinition fall;
        AnimationDefinition jump;
        protected override void LoadContentForState()
        {


            // Reuses the animations loaded for the fall and jump states.
            fall = loadPreviouseAnimation(PlayerState.Fall);
            jump = loadPreviouseAnimation(PlayerState.Jump);
        }
        protected override void initialize(PlayerState previouseState)
        {
            switch (previouseState)
            {
                case PlayerState.Fall:

                    animation = fall;
                    break;
                case PlayerState.Jump:
                case PlayerState.DoubleJump:

                    animation = jump;
                    break;
                default:
                    // From any other state it uses the stomp's own animation, played without
                    // repeating.
                    animation = stateAnimation;
                    dontRepeat = true;
                    break;
            }

            player.moveOn = false;


            // The current gravity force, negated, becomes the single-jump force, and PLAYER_JUMP
            // is added to gravity.
            player.forceSingleJump = -player.forceGravity;
            player.forceDoubleJump = 0;
            player.forceGravity += Configuration.PLAYER_JUMP;



            // Horizontal speed is zeroed but vertical speed is kept, so the stomp drops straight
            // down.
            player.velocity = new Vector2(0, player.velocity.Y);


            TheGame.Get.ParticleManager.TriggerPlayerParticle("playerStompStart", Vector2.Zero);
            // Next() % 2 picks one of two start sounds with about equal odds.
            if(CommonTools.Random.Next() % 2 == 0)
                player.level.playSound("Player_Stomp_Start1", player.world);
            else
                player.level.playSound("Player_Stomp_Start2", player.world);
        }
        protected override void UpdateState(float timeUnit)
        {

            if (player.moveOn)
                TheGame.Get.ParticleManager.TriggerPlayerParticle("playerStompFall", Vector2.Zero);

            // Checked before the bounce, so a hit takes priority over bouncing.
            if (isHit())
            {
                player.hitState.execute(state);
                return;
            }
            if (isJumping())
            {
                player.bounceState.execute(state);
                TheGame.Get.ParticleManager.TriggerPlayerParticle("playerStompLand", new Vector2(0, 50));
                TheGame.Get.ParticleManager.TriggerPlayerParticle("stompDistortion", new Vector2(0, 50));
                return;
            }
            if (!player.isOnGround())
            {
                if (stateTime > 0.2f)
                    player.moveOn = true;
                return;
            }
            else if (player.groundRegion != null)
            {
                // Returns without changing state, so each update spent on a ground region calls
                // handleRegion again while groundRegion stays set.
                player.level.handleRegion(player.groundRegion);

                TheGame.Get.ParticleManager.TriggerPlayerParticle("groundBreak", new Vector2(0, 50));
                return;
            }
            else
            {
                TheGame.Get.ParticleManager.TriggerPlayerParticle("playerStompLand", new Vector2(0, 50));
                TheGame.Get.ParticleManager.TriggerPlayerParticle("stompDistortion", new Vector2(0, 50));
                player.level.playSound("Player_Stomp_Land", player.world);
                // Set before entering idle so the landing requires the up/down input to be
                // released first.
                player.NeedsToReleaseUpDownAfterLanding = true;
                player.idleState.execute(state);
            }

        }

        

    }
}
