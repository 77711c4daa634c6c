/*
 * An enemy that walks, can be stomped or bounced on, and explodes once after being hit. A stomp
 * starts the blast as soon as hitStomp is the current animation, while a hit starts it within the
 * last 0.1 s of the hit animation. The exploded flag keeps it to one blast until reset clears it.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Oozi.Model;
using Microsoft.Xna.Framework.Content;

namespace Oozi
{
    public class EnemyExplode : Enemy
    {
        AnimationDefinition move;
        AnimationDefinition hit;
        AnimationDefinition hitStomp;

        bool exploded;

        public EnemyExplode(ModelGameObject gameObject) : base(gameObject) { }

        public override void LoadContentForEnemy()
        {
            move = loadAnimation("Move");
            hit = loadAnimation("Hit");
            hitStomp = loadAnimation("Stomp");

            startAnimation = move;
        }

        public override void UpdateForEnemy()
        {
            groundMoveHandler(level);
            regionCollisionHandler(level);
            updateProtectionTime();
            onStomp(level, hitStomp);
            if (isBounceCollisionWithPlayer(level))
            {
                level.player.makeBounce();
                kill(level, hit);
            }
            
            // The blast keys off the current animation rather than off the stomp or bounce calls,
            // so it follows whatever those calls left playing this frame.
            if (!exploded)
            {
                if (animation == hitStomp)
                {
                    explode();
                }
                if (animation == hit && animationTime > hit.totalAnimationTime - 0.1f)
                {
                    explode();
                }
            }
        }

        private void explode()
        {
            exploded = true;
            // Damages the player only if the two box centres are less than 120 apart; centres 100
            // apart in X and 50 in Y are about 111.8 apart, so the player is hurt.
            if ((level.player.world + level.player.collisionBox.center - (world + collisionBox.center)).Length() < 120)
            {
                level.player.makeDamage(this);
            }
            TheGame.Get.ParticleManager.TriggerParticle("biohazardMonsterExplode", world + collisionBox.center);
            TheGame.Get.ParticleManager.TriggerParticle("stompDistortion", world + collisionBox.center);
            level.playSound("W3_BiohazrdMonster_Explode", WorldCenter);
        }

        public override void reset()
        {
            base.reset();
            exploded = false;
        }
    }
}
