/*
 * A dormant enemy that a region wakes to fly in a straight line until it hits something. After
 * reset it is dead and not always updated, until execute plays its start animation and kills the
 * triggering region. When start ends, it switches to fly with velocity set from flyDirection. Each
 * fly update moves the enemy and runs the level's collision handling. A nonzero forceCollision
 * during fly switches to flyHit and sets die.
 */
using Oozi.Model;
using Microsoft.Xna.Framework.Graphics;
using IndieEngine;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using IndieEngine.Components;

namespace Oozi
{
    public class EnemyKamikadze : Enemy
    {
        AnimationDefinition start;
        AnimationDefinition fly;
        AnimationDefinition flyHit;
        Vector2 flyDirection;

        public EnemyKamikadze(ModelGameObject gameObject)
            : base(gameObject)
        {

        }

        public override void LoadContentForEnemy()
        {
            start = loadAnimation("start");
            fly = loadAnimation("fly");
            flyHit = loadAnimation("flyHit");
            startAnimation = start;
            playRemoveParticleWhenDead = false;
            
            // FLY_X and FLY_Y default to 0 when missing from the script. For example, FLY_X = -300
            // with no FLY_Y gives (-300, 0).
            flyDirection.X = Utils.findFloatValue(script, "FLY_X", 0);
            flyDirection.Y = Utils.findFloatValue(script, "FLY_Y", 0);
            // Only when both components are zero does it fall back to flying right at 500.
            if (flyDirection == Vector2.Zero)
            {
                flyDirection = new Vector2(500f, 0);
            }
        }

        public override void UpdateForEnemy()
        {
            // This check comes before the movement block, so flyHit stops the fly branch below in
            // the same update and the enemy does not move again.
            if (animation == fly && forceCollision != Vector2.Zero)
            {
                animation = flyHit;
                die = true;
                TheGame.Get.ParticleManager.TriggerParticle("W4_KamikazeEnemy_Remove", world + collisionBox.center);
                Level.Get.playSound("Enemy_Remove", WorldCenter);
            }
            
            // Running this after the hit check lets the first fly frame move straight away in the
            // block below.
            if (animation == start && isAnimationFinished())
            {
                animation = fly;
                velocity = flyDirection;
            }

            if (animation == fly)
            {
                translation = velocity * timeUnit;
                world += translation.toVector3();
                level.collisionManager.obslugaKolizjiZiemiaPowietrze(this);
                TheGame.Get.ParticleManager.TriggerParticle("W4_KamikazeEnemy_Fly", world + collisionBox.center);
            }

            // The protection time stops the player from being damaged again on every frame of
            // contact.
            if (!die && isCollisionWithPlayer(level) && !isProtected())
            {
                level.player.makeDamage(this);
                _protectionTime = Configuration.ENEMY_HIT_PROTECTION_TIME;
            }
        }

        public override void handleRegionTrigger(IRegion region)
        {
        }

        public override void execute(IRegion source, IRegion executedBy)
        {
            animation = start;
            dead = false;
            UpdateAlways = true;
            source.dead = true;
            velocity = new Vector2(0, 0);
            // Direction is only forced to Right for a positive X. Any other value keeps the
            // current direction.
            if (flyDirection.X > 0) direction = Oozi.Model.Direction.Right;
            Level.playSound("W4_KamikazeEnemy_Show");

            TheGame.Get.ParticleManager.TriggerParticle("W4_KamikazeEnemy_Start",
                world + collisionBox.center + new Vector3(0, 35f, 0));
        }

        /// <summary>
        /// Marking it dead and not always updated keeps it inactive until execute runs again.
        /// </summary>
        public override void reset()
        {
            base.reset();
            dead = true;
            UpdateAlways = false;
        }

        /// <summary>
        /// Returns true once the enemy has left start, whether it is flying or already hit.
        /// </summary>
        public override bool IsEliminated()
        {
            return animation != start;
        }
    }
}
