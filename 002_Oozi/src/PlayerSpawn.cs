/*
 * Respawn state of the player. It freezes the player, resets life and health for the level and
 * difficulty, and plays the respawn effects. When the animation ends, it gives gravity back and
 * passes to the fall state.
 */
using IndieEngine;
using Oozi.Model;
using Microsoft.Xna.Framework;

namespace Oozi
{
    public class PlayerSpawn : Oozi.PlayerBasicStates
    {
        public PlayerSpawn(Player player)
            : base(player, Oozi.PlayerState.Spawn)
        {
        }

        protected override void LoadContentForState()
        {
        }

        protected override void initialize(Oozi.PlayerState previouseState)
        {
            animation = stateAnimation;
            dontRepeat = true;

            // Not to fall during the animation
            player.gravityOn = false;
            player.moveOn = false;
            player.DisableInput = true;

            player.dead = false;
            player.health = 20;

            player.die = false;
            player.protectionTime = 0f;

            // Health starts at 20. It becomes 10 on a one-heart level or on a hardcore story
            // level, since && binds before ||, and an easy story level then sets it to 30.
            if (Level.Get.IsOneHeartLevel() || Level.Get.isStoryLevel() && TheGame.Get.GameState.IsHardcore)
            {
                player.health = 10;
            }

            if (Level.Get.isStoryLevel() && TheGame.Get.GameState.IsEasy)
            {
                player.health = 30;
            }

            TheGame.Get.ParticleManager.TriggerPlayerParticle("playerRespawn", Vector2.Zero);
            Level.playSound("Player_Respawn");

            // The score is rounded down to a multiple of 2000, so 4750 gives 4000.
            player.lastExtraLifeScore = player.score - player.score % 2000;
        }

        protected override void UpdateState(float timeUnit)
        {
            if (isAnimationEnd())
            {
                // Restore player control
                player.gravityOn = true;
                // One step of gravity is added before the fall state takes over.
                player.forceGravity += player.FORCE_GRAVITY * timeUnit;
                player.fallState.execute(this.state);

                player.level.showPlayerInterface();
            }
        }
    }
}
