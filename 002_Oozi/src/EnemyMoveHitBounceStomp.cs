/*
 * Defines an enemy that walks, can be stomped, and bounces when hit, with no death particle and a
 * stomp particle. Each update clears _bounce and then runs movement, region collisions, the
 * protection timer, the stomp check and the hit-bounce check in that order.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Oozi.Model;
using IndieEngine.Components;
namespace Oozi
{
	public class EnemyMoveHitBounceStomp:Enemy
	{
		private AnimationDefinition move;
		private AnimationDefinition hit;
		private AnimationDefinition hitStomp;
		public EnemyMoveHitBounceStomp(ModelGameObject gameObject):base(gameObject)
		{
		}
        public override void LoadContentForEnemy()
        {
			move = loadAnimation("Move");
            hit = loadAnimation("Hit");
			hitStomp = loadAnimation("HitStomp");
			startAnimation = move;
			deathParticle = null;
			onStompParticle = "metalSnailDead";
		}
        public override void UpdateForEnemy()
        {
			// _bounce is cleared before the handlers run, so it reflects only what happens in this
			// update.
			_bounce = false;
            groundMoveHandler(level);
            regionCollisionHandler(level);
            updateProtectionTime();            
            onStomp(level,hitStomp);
            onHitBounce(level,hit,move);
        }
	}
}
