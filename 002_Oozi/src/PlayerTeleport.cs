/*
 * A player state for teleporting: on entry gravity is switched off and the teleport-in animation
 * plays while the player's X slides toward targetX. It stays there until TeleportOut is called,
 * which starts a countdown of one; when that runs out the teleport-out animation plays, and once
 * it finishes the player enters the fall state with gravity and movement restored.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Oozi.Model;

namespace Oozi
{
    public class PlayerTeleport : PlayerBasicStates
    {
        AnimationDefinition teleportIn;
        AnimationDefinition teleportOut;

        public float targetX;
        float timeToTeleportOut;

        public PlayerTeleport(Player player)
            : base(player, PlayerState.Teleport)
        {

        }

        protected override void LoadContentForState()
        {
            teleportIn = player.loadAnimation("Teleport");
            teleportIn.isLooped = false;

            teleportOut = player.loadAnimation("Teleport_Out");
            teleportOut.isLooped = false;

            stateAnimation = teleportIn;
            dontRepeat = true;
        }

        protected override void initialize(PlayerState previouseState)
        {
            animation = teleportIn;
            dontRepeat = true;
            player.gravityOn = false;
        }

        protected override void UpdateState(float timeUnit)
        {
            if (animation == teleportIn)
            {
                // Each update moves X a tenth of the remaining distance, e.g. from 0 toward 100:
                // 10, 19, 27.1; the step is per update, not scaled by timeUnit.
                if (animationTime < 1)
                    player.world = new Vector3(MathHelper.Lerp(player.world.X, targetX, 0.1f),player.world.Y,player.world.Z);
            }
            if (animation == teleportOut && isAnimationEnd())
            {
                player.fallState.execute(state);
                player.EnableMovementWhenOnGround = true;
                player.gravityOn = true;

            }

            if (timeToTeleportOut > 0)
            {
                timeToTeleportOut -= timeUnit;
                if (timeToTeleportOut <= 0)
                {
                    animation = teleportOut;
                    // Restarting the time lets the teleport-out animation play from its first
                    // frame.
                    animationTime = 0;
                }
            }
            
        }

        public void TeleportOut()
        {
            timeToTeleportOut = 1;
        }
    }
}
