/*
 * Runs the player's slide state. Each update spawns slide effects chosen by world number, then
 * picks the next state in priority order: hit, fall, turn, jump, slide, run, idle. While it stays
 * in the slide it calls handleGroundMoving and zeroes horizontal motion when the horizontal
 * collision force is strong. The allowJump flag is cleared on entry, so a jump already held before
 * the slide does not fire at once.
 */
using System;
using Oozi.Model;
using Microsoft.Xna.Framework.Input;
using IndieEngine;
using Microsoft.Xna.Framework;

namespace Oozi
{
    public class PlayerSlide:PlayerBasicStates
    {
        AnimationDefinition slide;
        AnimationDefinition run;

        bool allowJump;

        public PlayerSlide(Player player)
            : base(player, PlayerState.Slide)
        {
        }

        protected override void LoadContentForState()
        {
            slide = stateAnimation;
            run = loadPreviouseAnimation(PlayerState.Run);
        }

        protected override void initialize(PlayerState previouseState)
        {
            allowJump = false;
            // Coming from Run keeps the run animation; coming from any other state plays the slide
            // animation once.
            switch (previouseState)
            {
                case PlayerState.Run:
                    animation = run;
                    break;
                default:
                    animation = stateAnimation;
                    dontRepeat = true;
                    break;
            }
        }


        protected override void UpdateState(float timeUnit)
        {
            // Worlds 1, 4 and 2 each have their own particle, and other world numbers spawn none.
            if(TheGame.Get.level.WorldNumber == 1 )
                TheGame.Get.ParticleManager.TriggerPlayerParticle("playerSlide", new Vector2(0, 50));

            if(TheGame.Get.level.WorldNumber == 4 )
                TheGame.Get.ParticleManager.TriggerPlayerParticle("playerSlideW04", new Vector2(0, 50));

            if (TheGame.Get.level.WorldNumber == 2)
            {
                if(!player.isSlipperyArea)
                    TheGame.Get.ParticleManager.TriggerPlayerParticle("playerSlideW02", new Vector2(0, 50));

                // In world 2 on slippery ground, the ice particle and a continuous sound at the
                // player's position replace the normal slide particle.
                if (player.isSlipperyArea)
                {
                    TheGame.Get.ParticleManager.TriggerPlayerParticle("playerIce", new Vector2(0, 50));
                    player.level.playContinuousSound("Liana_Down", player.world);
                }
            }

            // allowJump becomes true once jump is not pressed or pressingJumpTimeout is positive,
            // and then stays true for the rest of the slide; holding jump into the slide does
            // nothing until it is released.
            if (!isJump() || player.pressingJumpTimeout > 0)
                allowJump = true;
            if (isHit())
            {
                player.hitState.execute(state);
            }
            else if (isFall())
            {
                player.fallState.execute(state);
            }
            else if (isTurn())
            {
                player.turnState.execute(state);
            }
            else if (isJump() && allowJump)
            {
                player.jumpState.execute(state);
            }
            else if (isSlide())
            {
                player.handleGroundMoving();
                // A collision force above 0.2 in either direction, for example -0.5, sets X
                // velocity to zero and keeps Y.
                if (System.Math.Abs(player.forceCollision.X) > 0.2f)
                {
                    player.velocity = new Vector2(0, player.velocity.Y);
                }
            }
            else if (isRun())
            {
                player.runState.execute(state);
            }
            else
            {
                player.idleState.execute(state);
            }
        }
    }
}
