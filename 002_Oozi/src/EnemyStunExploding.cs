/*
 * Makes the stun-punch enemy explode. It explodes when the player stomps it, and again when its
 * punched flight ends. Each explosion damages a nearby player and plays particles and a sound. It
 * loads its own animation set and a faster flight speed. Otherwise it reuses the base update loop,
 * which runs stun, punch and flight.
 */
using Oozi.Model;
using Microsoft.Xna.Framework;
namespace Oozi
{
    public class EnemyStunExploding : EnemyStunPunch
    {
        public EnemyStunExploding(ModelGameObject gameObject) : base(gameObject) {}
        public override void LoadContentForEnemy()
        {
            fly = loadAnimation("fly");
            flyHit = loadAnimation("flyHit");
            move = loadAnimation("move");
            stomp = loadAnimation("stomp");
            stun = loadAnimation("stun");
            stunToFly = loadAnimation("stun_to_fly");
            stunHit = loadAnimation("stunHit");
            stunStomp = loadAnimation("stunStomp");
            moveToStun = loadAnimation("move_to_stun");
            crash = loadAnimation("crash");
            stunToMove = loadAnimation("stun_To_Move");

            startAnimation = move;

            deathAnimation = crash;

            flyParticle = "explodingEnemyFly";

            FLIGHT_SPEED = 1500;  //predkosc wroga podczas lotu po uderzeniu
        }

        // wylaczamy standardowa obsluge kolizji po dotknieciu gracza
        public override void collisionWithPlayerHandler(Level level)
        {
        }

        private void explode()
        {
            // The distance is measured between the two collision box centres, and damage applies
            // only under 120 units: centres 100 apart hurt the player, 130 apart do not.
            if ((level.player.world + level.player.collisionBox.center - (world + collisionBox.center)).Length() < 120.0f)
            {
                level.player.makeDamage(this);
            }

            TheGame.Get.ParticleManager.TriggerParticle("explodingEnemyExplode", world + collisionBox.center);
            TheGame.Get.ParticleManager.TriggerParticle("stompDistortion", world + collisionBox.center);

            level.playSound("Bomb_Remove", world + collisionBox.center);
        }

        public override void UpdateForEnemy()
        {
            // The stomp check runs ahead of the base update in every state except stomp, so an
            // enemy that is moving, stunned or flying explodes in the same frame onStomp switches
            // it to stomp. Later frames skip the check, because the animation is then stomp.
            if (animation != stomp && !die)
            {
                onStomp(level, stomp);

                if (animation == stomp)
                {
                    explode();
                }
            }

            // The animation is kept from before the base update so that a move to moveToStun
            // change, which is a bounce stun, can fire the hit particle here; hitParticle is left
            // null in this class.
            AnimationDefinition oldAnim = animation;

            base.UpdateForEnemy();

            if (oldAnim == move && animation == moveToStun)
            {
                TheGame.Get.ParticleManager.TriggerParticle("enemyHit", world + collisionBox.center);
            }
        }

        protected override void OnFlightEnded()
        {
            // The base flight-end step runs first, then the explosion at the crash position.
            base.OnFlightEnded();
            explode();
        }

        public override void reset()
        {
            base.reset();
        }

    }
}
