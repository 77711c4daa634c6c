/*
 * Runs a flying enemy that moves like EnemyWasp02 and drops a rock-style projectile over and over.
 * Update moves through a loop of animations: fly, then drop, then fly2, then fly2ToFly, then back
 * to fly. Two countdowns, each three animation lengths long, set how long the fly and fly2 phases
 * last. Only one MachineBullet exists. It is launched again only after the previous one is dead.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using Oozi.Model;

namespace Oozi
{
    public class EnemyBat02 : EnemyWasp02
    {
        private AnimationDefinition fly2;
        private AnimationDefinition drop;
        private AnimationDefinition fly2ToFly;

        private float dropCooldown;
        private float regenerateCooldown;

        private MachineBullet bullet;
        private List<MachineBullet> bullets = new List<MachineBullet>();        

        public EnemyBat02(ModelGameObject gameObject)
            : base(gameObject)
        {
        }

        public override void LoadContentForEnemy()
        {
            // init copies fly into startAnimation before fly is loaded, so startAnimation is
            // assigned again below once fly exists.
            init();

            fly = loadAnimation("fly");
            startAnimation = fly;
            fly2 = loadAnimation("fly2");
            drop = loadAnimation("drop");
            fly2ToFly = loadAnimation("fly2_To_Fly");

            flyParticle = "batFly";

            // The bullet is created once, here, and reused for every drop, so at most one falls at
            // a time.
            bullet = MachineBullet.CreateBullet(level, gameObject, 1149);
            bullets.Add(bullet);
            bullet.deathParticle = "rockAmmoRemove";
            bullet.flightParticle = "rockAmmoFall";
            bullet.startParticle = "rockAmmoStart";

            // If the script has no UPDATE_DISTANCE value, it becomes 0.
            distanceBasedActivation = Utils.findFloatValue(script, "UPDATE_DISTANCE", 0f);

            flySound = "Bat_Fly";
        }

        public override void Update(GameTime gameTime, float timeUnit)
        {
            base.Update(gameTime, timeUnit);

            if (animation == fly)
            {
                // dropCooldown starts at 0, so the first frame spent in fly already goes negative
                // and starts a drop.
                dropCooldown -= timeUnit;

                if (dropCooldown < 0)
                {
                    // Cooldowns are counted in animation lengths. For example, if fly lasts 0.5,
                    // the next drop is 1.5 away.
                    dropCooldown = 3f * fly.totalAnimationTime;
                    regenerateCooldown = 3f * fly2.totalAnimationTime;

                    animation = drop;
                    nextAnimation = fly2;
                }
            }

            // The 0.1 delay lets the drop animation start before the bullet appears. The dead
            // check keeps a bullet that is still flying from being respawned.
            if (animation == drop && animationTime > 0.1f && bullet.dead)
            {
                bullet.reset();
                // The spawn point is a fixed offset from the bat's position. The bullet then
                // accelerates along +Y.
                bullet.world = world + new Vector3(32f + 1f, 40f, 0f);
                bullet.stage = 1;
                bullet.dead = false;
                bullet.acceleration = new Vector2(0f, 2000f);
            }

            if (animation == fly2)
            {
                // This countdown runs only while fly2 plays. When it ends, the bat goes back to
                // fly through the transition animation.
                regenerateCooldown -= timeUnit;

                if (regenerateCooldown < 0)
                {
                    animation = fly2ToFly;
                    nextAnimation = fly;
                }
            }
        }
    }
}
