/*
 * Player state for the punch attack. Entering it stops horizontal motion. The sound and a small
 * shock wave fire once after 0.29 s of the animation. A hit sends the player to the hit state, and
 * the end of the animation sends it to idle.
 */
using Oozi.Model;
using Microsoft.Xna.Framework;

namespace Oozi
{
    public class PlayerPunch : PlayerBasicStates
    {

        private AnimationDefinition punch;

        public PlayerPunch(Player player) : base(player, PlayerState.Punch)
        {

        }

        protected override void LoadContentForState()
        {
            punch = player.loadAnimation("PunchAttack");
            stateAnimation = punch;
        }

        protected override void initialize(PlayerState previouseState)
        {
            animation = punch;
            dontRepeat = true;
            // Only horizontal speed is dropped, so a punch in the air keeps falling.
            player.velocity = new Vector2(0, player.velocity.Y);
        }

        protected override void UpdateState(float timeUnit)
        {
            // punchFinished makes the effects run once per punch. The shock wave is offset 50
            // units by the direction factor, so a factor of -1 gives -50.
            if(animationTime > 0.29f && !player.punchFinished)
            {
                player.level.playSound("Player_PunchAttack", player.world);
                player.punchFinished = true;
                TheGame.Get.ParticleManager.TriggerPlayerParticle("shockWaveSmall", new Vector2(50 * player.getDirectionFactor(), 10));
            }

            // The hit check comes first, so it wins over the animation ending on the same update.
            if (isHit())
            {
                player.hitState.execute(state);
            }
            else if(isAnimationEnd())
                player.idleState.execute(state);
        }
    }
}
