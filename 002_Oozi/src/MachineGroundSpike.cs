/*
 * Ground spike machine that fires four pooled bullets in a fan when the player comes within 400 px
 * while it is idle and off cooldown. Firing plays idleToHide then hide and sets the cooldown to 5.
 * When the cooldown drops below 0.5, the spike plays hideToIdle back to idle, so it stays hidden
 * for about 4.5 time units. While it is idle and ready, it emits an idle particle every 0.1.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Oozi.Model;
using ProjectMercury;
using Oozi;
using IndieEngine;

namespace Oozi
{
    public class MachineGroundSpike : Machine
    {
        public AnimationDefinition idle, idleToHide, hide, hideToIdle;
        List<EnemyBullet> bullets = new List<EnemyBullet>();
        /// <summary>
        /// Decreases by timeUnit on every update and can go negative; firing needs it below 0.
        /// </summary>
        private float cooldown;
        float particleTime;
        private bool bulletsFired;

        public MachineGroundSpike(ModelGameObject gameObject) : base(gameObject) { }

        public override void LoadContentForMachine()
        {

            idle = loadAnimation("idle");
            animation = idle;
            idleToHide = loadAnimation("Idle_To_Hide");
            hide = loadAnimation("Hide");
            hideToIdle = loadAnimation("Hide_To_Idle");
            // The bullets are created once here and reused; only dead ones are launched again.
            for (int i = 0; i < 4; i++)
            {
                int bulletID = 1154;
                var bullet = EnemyBullet.CreateBullet(level, gameObject, bulletID);
                bullets.Add(bullet);
                bullet.startParticle = null;
                bullet.deathParticle = "W4_GroudSpike_02_Ammo_Remove";
                bullet.flightParticle = "W4_GroudSpike_02_Ammo_Idle";
                bullet.startSound = null;
                bullet.removeSound = "IceAmmo_Remove";
            }
            reset();
        }
        public override void Update(GameTime gameTime, float timeUnit)
        {
            base.Update(gameTime, timeUnit);
            cooldown -= timeUnit;
            if (animation == hide && cooldown<0.5f)
            {
                animation = hideToIdle;
                nextAnimation = idle;
                TheGame.Get.ParticleManager.TriggerParticle("W4_GroundSpike_02_Show", WorldCenter);
            }
            if ((WorldCenter - level.player.WorldCenter).Length() < 400 && animation == idle && cooldown < 0)
            {
                // A bullet still in flight is skipped and keeps its course.
                for (int i = 0; i < bullets.Count; i++)
                {
                    var bullet = bullets[i];
                    if (bullet.dead)
                    {
                        bullet.dead = false;
                        bullet.movementTime = 0;
                        float spread = 0.2f;
                        // The angles are (0.5 + 0.2 k) π for k = -1.5, -0.5, 0.5 and 1.5, i.e.
                        // 0.2π, 0.4π, 0.6π and 0.8π, symmetric about 0.5π; Y is then negated and
                        // the vector is scaled by 300.
                        Vector2 v = CommonTools.fromAngle((0.5f + spread * -1.5f) * (float)Math.PI);
                        if (i == 1)
                            v = CommonTools.fromAngle((0.5f + spread * -0.5f) * (float)Math.PI);
                        if (i == 2)
                            v = CommonTools.fromAngle((0.5f + spread * 0.5f) * (float)Math.PI);
                        if (i == 3)
                            v = CommonTools.fromAngle((0.5f + spread * 1.5f) * (float)Math.PI);
                        v *= new Vector2(1, -1);
                        float speed = 300;
                        bullet.velocity = v * speed;

                        // Places the bullet so that its collision box center matches the
                        // machine's.
                        bullet.world = world + collisionBox.center - bullet.collisionBox.center + new Vector3(0, 0, 0);
                        bullet.acceleration = new Vector2(0, 0);
						level.playSound ("IceAmmo_Start", bullet.world);

                    }
                    // These are set inside the loop, so they repeat for each bullet with the same
                    // result; the loop still visits every bullet because its entry condition is
                    // not checked again.
                    bulletsFired = true;
                    cooldown = 5;
                    animation = idleToHide;
                    nextAnimation = hide;
                }
            }

            if (animation == idle && cooldown < 0)
            {
                particleTime -= timeUnit;
                if (particleTime < 0)
                {
                    TheGame.Get.ParticleManager.TriggerParticle("W4_GroundSpike_02_Idle", WorldCenter);
                    particleTime = 0.1f;
                }
            }
        }
        public override void reset()
        {
            base.reset();
            // Only the clip is reset; cooldown keeps its value.
            animation = idle;
        }
    }
}
