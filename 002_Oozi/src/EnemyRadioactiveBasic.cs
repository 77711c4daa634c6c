/*
 * Drives an enemy that walks with MOVE_SPEED and damages the player and emits a removal particle
 * while its hit animation plays. It dies with the stomp animation when stomped within 330 units.
 * Movement, region collision and protection time update every frame, even after death; the rest
 * runs only while alive.
 */
using IndieEngine;
using Oozi.Model;
using Microsoft.Xna.Framework;

namespace Oozi
{
    public class EnemyRadioactiveBasic : Enemy
    {
        public float STUNT_AREA { get; set; }
        public EnemyRadioactiveBasic(ModelGameObject gameObject)
            : base(gameObject)
        {
            
        }

        AnimationDefinition move;
        AnimationDefinition hit;
        AnimationDefinition stomp;

        public override void LoadContentForEnemy()
        {
            // The enemy starts moving horizontally at MOVE_SPEED, with no vertical component.
            velocity = new Vector2(MOVE_SPEED, 0);

            move = loadAnimation("Move");
            hit = loadAnimation("Hit");
            stomp = loadAnimation("Stomp");

            startAnimation = move;
            hitParticle = "W3_RadioactiveEnemy_Hit";
        }

        public override void UpdateForEnemy()
        {
            // Cleared at the start of every frame, before the handlers run.
            _bounce = false;
            groundMoveHandler(level);
            regionCollisionHandler(level);
            updateProtectionTime();

            if (!die)
            {
                onHit(level, hit);
                onStomp(level, hit);

                // This check repeats every frame while the hit animation is current, so damage and
                // the particle fire each frame rather than once.
                if (animation == hit)
                {
                    level.player.makeDamage(this);
                    TheGame.Get.ParticleManager.TriggerParticleAtCenter("radioactiveMonsterRemove", this);
                }
                
                // 330 is the stomp radius passed to the base check. A stomp inside it kills the
                // enemy with the stomp animation.
                if (isStompedInArea(level, 330f))
                {
                    kill(level, stomp);
                    TheGame.Get.ParticleManager.TriggerParticleAtCenter("radioactiveMonsterRemove", this);
                }

                collisionWithPlayerHandler(level);
            }
        }
        public override void reset() 
        {
            base.reset();
        }
    }
}
