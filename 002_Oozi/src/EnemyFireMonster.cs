/*
 * A walking enemy whose animations depend on its object name. It moves along the ground, reacts to
 * regions, and plays its stomp or hit animation when damaged that way. Objects with one specific
 * definition id cannot turn and emit an idle particle at a fixed interval.
 */
#region

#endregion

using IndieEngine;
using Microsoft.Xna.Framework;
using Oozi.Model;

namespace Oozi
{
    public class EnemyFireMonster : Enemy
    {
        private const int w4GroundSpikeId = 1321;

        private AnimationDefinition hit, move, stomp;

        private float particleTime;

        public EnemyFireMonster(ModelGameObject gameObject) : base(gameObject)
        {
        }


        public override void LoadContentForEnemy()
        {
            // Names starting with W4_SpikeEnemy_01 have no move or stomp clips, so Idle stands in
            // for moving and hit stands in for stomping.
            if(!name.StartsWith("W4_SpikeEnemy_01"))
                move = loadAnimation("move");
            else
            {
                move = loadAnimation("Idle");
            }

            hit = loadAnimation("hit");

            if(!name.StartsWith("W4_SpikeEnemy_01"))
                stomp = loadAnimation("stomp");
            else
            {
                stomp = loadAnimation("hit");
            }

            // Only these two names load crash clips; for any other name, deathAnimation below
            // takes whatever crashAnimation already holds.
            if (name.StartsWith("W2_FireMonster_02") || name.StartsWith("W2_FireMonster_01"))
            {
                crashAnimation = loadAnimation("Crash");
                crashUpAnimation = loadAnimation("CrashUp");
            }

            if (gameObject.definitionId == w4GroundSpikeId)
            {
                IsTurnable = false;
            }

            startAnimation = move;
            hitParticle = null;
            onStompParticle = null;
            deathAnimation = crashAnimation;
        }


        public override void UpdateForEnemy()
        {
            groundMoveHandler(level);
            regionCollisionHandler(level);

            updateProtectionTime();
            onStompDamage(level, stomp, move);
            onHitDamage(level, hit, move);

            if (gameObject.definitionId == w4GroundSpikeId)
            {
                // particleTime starts at 0, so the first update emits at once; after that, one
                // particle fires each time 0.2 units of timeUnit have built up, placed 7 units
                // above the center.
                particleTime -= timeUnit;
                if (particleTime < 0)
                {
                    particleTime = 0.2f;
                    TheGame.Get.ParticleManager.TriggerParticle("W4_GroundSpike_Idle", WorldCenter + new Vector3(0, 7, 0) );
                }
            }
        }
    }
}
