/*
 * A walking enemy that takes damage from stomps and hits, playing hitStomp or hit and then
 * returning to move. It emits an idle particle effect on every update while it is alive.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Oozi.Model;
using Microsoft.Xna.Framework.Content;

namespace Oozi
{
    public class EnemyRobot09 : Enemy
    {
        AnimationDefinition move;
        AnimationDefinition hit;
        AnimationDefinition hitStomp;
        AnimationDefinition crash;

        public EnemyRobot09(ModelGameObject gameObject) : base(gameObject) { }

        public override void LoadContentForEnemy()
        {
            move = loadAnimation("Move");
            hit = loadAnimation("Hit");
            hitStomp = loadAnimation("Stomp");
            // Stored in the base class's crashAnimation.
            crashAnimation = loadAnimation("Crash");

            startAnimation = move;
        }

        public override void UpdateForEnemy()
        {
            groundMoveHandler(level);
            regionCollisionHandler(level);
            updateProtectionTime();
            onStompDamage(level, hitStomp, move);
            onHitDamage(level, hit, move);
            if (!die)
            {
                TheGame.Get.ParticleManager.TriggerParticle("voltageEnemyIdle", WorldCenter);
            }
        }
    }
}
