/*
 * Runs a plant that keeps a fixed pool of homing bullets created at load time. After the idle
 * animation has run for more than two seconds, it looks for the player within 600 units sideways
 * and up to 600 units below. If a dead bullet is free, it switches to the action animation. Once
 * that animation passes 0.1 seconds, the chosen bullet is reset, placed near the plant's centre
 * and launched with a limited flight time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using IndieEngine;
using Microsoft.Xna.Framework;
using Oozi.Model;

namespace Oozi
{
    public class MachineAmmoPlant : Machine
    {
        AnimationDefinition idle;
        AnimationDefinition action;
        int maxAmmo;
        List<EnemyBullet> bullets = new List<EnemyBullet>();
        float ammoTime;
        EnemyBullet bulletToBeLaunched;

        public MachineAmmoPlant(ModelGameObject gameObject)
            : base(gameObject)
        {
        }

        public override void LoadContentForMachine()
        {
            idle = loadAnimation("Idle");
            action = loadAnimation("Action");

            animation = idle;

            // Script values default to 3 bullets and 10 seconds. The cast truncates, so a MAX_AMMO
            // of 3.7 gives 3 bullets.
            maxAmmo = (int)Utils.findFloatValue(script, "MAX_AMMO", 3);
            ammoTime = Utils.findFloatValue(script, "AMMO_TIME", 10);

            for (int i = 0; i < maxAmmo; i++)
            {
                bullets.Add(EnemyBullet.CreateBullet(level, gameObject, 1349));

                bullets.Last<EnemyBullet>().startParticle = "W4_PlantAmmo_Show";
                bullets.Last<EnemyBullet>().flightParticle = "W4_PlantAmmo_Idle";
                bullets.Last<EnemyBullet>().deathParticle = "W4_PlantAmmo_Remove";
            }

            // Resets the machine so it starts in the idle animation with its timer at zero.
            reset();
        }

        public override void UpdateForMachine()
        {
            if (animation == idle && animationTime > 2)
            {
                // look for player
                Vector3 diff = level.player.world + (level.player.collisionBox.center / 2) - (world + collisionBox.center / 2);
                // diff.Y between 0 and 600 requires the player to be below the plant, within 600
                // units.
                if (Math.Abs(diff.X) < 600 && diff.Y > 0 && diff.Y < 600)
                {
                    // if player is near spawn bullet

                    foreach (EnemyBullet bullet in bullets)
                    {
                        // Every dead bullet overwrites the choice, so the last dead one in the
                        // list is launched. If none is dead, nothing changes.
                        if (bullet.dead)
                        {
                            animation = action;
                            nextAnimation = idle;
                            bulletToBeLaunched = bullet;
                        }
                    }
                }

            }

            if (animation == action && animationTime > 0.1f && bulletToBeLaunched != null)
            {
                bulletToBeLaunched.reset();
                bulletToBeLaunched.world = WorldCenter - new Vector3(30, 30, 0);
                bulletToBeLaunched.dead = false;
                // The bullet starts moving along positive Y at 160 plus a random share scaled by
                // 40, with no acceleration.
                bulletToBeLaunched.velocity = new Vector2(0, 160 + CommonTools.Random.randomFloat() * 40);
                bulletToBeLaunched.acceleration = new Vector2(0, 0);
                bulletToBeLaunched.isHomingMissile = true;
                bulletToBeLaunched.maxMovementTime = ammoTime;
                bulletToBeLaunched.startSound = "IceAmmo_Start";
                bulletToBeLaunched.removeSound = "IceAmmo_Remove";
                // Clearing the reference makes the launch happen once per trigger, even though the
                // action animation keeps running.
                bulletToBeLaunched = null;
            }
        }

        public override void reset()
        {
            base.reset();

            animation = idle;
            animationTime = 0;

        }
    }
}
