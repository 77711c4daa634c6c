/*
 * A player state for hiding in a compartment region. On entry it disables movement and zeroes
 * velocity. It records the starting position and plays the entry particle and sound. If the player
 * came from Idle, the idle clip plays while the player slides to the hide region. Pressing the
 * special action during the hide animation starts the exit clip. When that clip ends, movement is
 * enabled again and control goes to the idle state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using IndieEngine;
using IndieEngine.Components;
using Oozi.Model;
using Microsoft.Xna.Framework.Input;

namespace Oozi
{
    public class PlayerHide : PlayerBasicStates
    {
        AnimationDefinition idle;
        AnimationDefinition hideToIdle;

        Vector3 initialWorld;

        public PlayerHide(Player player)
            : base(player, PlayerState.Hide)
        {
        }

        protected override void LoadContentForState()
        {
            idle = loadPreviouseAnimation(PlayerState.Idle);
            hideToIdle = player.loadAnimation("Hide_To_Idle");
        }

        protected override void initialize(PlayerState previouseState)
        {
            switch (previouseState)
            {
                case PlayerState.Idle:
                    animation = idle;
                    break;
                default:
                    animation = stateAnimation;
                    // Coming from any state other than Idle, the hide animation plays without
                    // looping.
                    dontRepeat = true;
                    break;
            }

            player.DisableMovement = true;
            player.velocity = Vector2.Zero;
            initialWorld = player.world;

            TheGame.Get.ParticleManager.TriggerPlayerParticle("playerHideIn", new Vector2(0f, 45f));
            player.level.playSound("W3_Compartment_In", player.WorldCenter);
        }

        protected override void UpdateState(float timeUnit)
        {
            if (animation == idle && player.isRegionHide != null)
            {
                // X is blended from the entry position to the spot where the player's collision
                // box center lines up with the region's. The blend uses stateTime over the idle
                // clip's length. For example, a start of 100, a target of 160 and half the clip
                // gives 130.
                player.world = new Vector3(MathHelper.Lerp(initialWorld.X, player.isRegionHide.world.X + player.isRegionHide.collisionBox.center.X - player.collisionBox.center.X, stateTime / idle.totalAnimationTime), player.world.Y, player.world.Z);
            }

            if (InputModule.Get.MainController.getBool(TheGame.ActionSpecial, true))
                if (animation == stateAnimation)
                {
                    animation = hideToIdle;
                    // animationTime is cleared so the exit clip starts from its first frame.
                    animationTime = 0;
                    TheGame.Get.ParticleManager.TriggerPlayerParticle("playerHideOut", new Vector2(0f, 35f));
                    player.level.playSound("W3_Compartment_Out", player.WorldCenter);
                }

            if (animation == hideToIdle && isAnimationEnd())
            {
                // Movement stays disabled for the whole exit clip and is only enabled again here.
                player.DisableMovement = false;
                player.idleState.execute(state);
            }
        }
    }
}
