/*
 * Defines an enemy that walks and reacts to stomps and hits using its Move, Hit and HitStomp
 * animations, and it starts on Move. Each update runs movement, region collisions and the
 * protection timer, then checks for a stomp before checking for a hit.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Oozi.Model;
using IndieEngine.Components;

namespace Oozi
{
    public class EnemyMoveHitStomp:Enemy
    {
        private AnimationDefinition move;
        private AnimationDefinition hit;
        private AnimationDefinition hitStomp;

        public EnemyMoveHitStomp(ModelGameObject gameObject)
            : base(gameObject)
        {
        }
        public override void LoadContentForEnemy()
        {
            move = loadAnimation("Move");
            hit = loadAnimation("Hit");
            hitStomp = loadAnimation("HitStomp");
            // Only definition ids 709, 713 and 719 load a Crash animation; every other id leaves
            // crashAnimation as the base class set it.
            if (gameObject.definitionId == 709 || 
                gameObject.definitionId == 713 ||
                gameObject.definitionId == 719)
            {
                crashAnimation = loadAnimation("Crash");
            }
            startAnimation = move;
        }
        public override void UpdateForEnemy()
        {
            groundMoveHandler(level);
            regionCollisionHandler(level);
            updateProtectionTime();
            onStomp(level,hitStomp);
            onHit(level,hit);
        }
    }
}
