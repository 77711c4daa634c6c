/*
 * Runs a crosshair that appears near the player while level.player.isTargetted is set, homes in on
 * the player and fires a damaging shot when it gets close. With targeting off it plays hide; with
 * targeting on it moves through show, idle and shoot, using the current animation as its state.
 * Distance to the player sets the chase speed, the lock-on range and the hit range.
 */
using System;
using Microsoft.Xna.Framework;
using Oozi;
using Oozi.Model;
using IndieEngine;

namespace Oozi
{
    public class MachineCrosshair : Machine
    {
        public AnimationDefinition idle;
        public AnimationDefinition show;
        public AnimationDefinition shoot;
        public AnimationDefinition hide;

        bool locked = false;
        float lockTime = 0f;
        bool wasShoot = false;

        public override void LoadContentForMachine()
        {
            idle = loadAnimation("idle");
            show = loadAnimation("show");
            shoot = loadAnimation("shoot");
            hide = loadAnimation("hide");

            // Show and hide play once, so the finished checks on them in Update can pass.
            hide.isLooped = false;
            show.isLooped = false;

            animation = idle;
            reset();

            UpdateAlways = true;
            latestDraw = true;
        }

        public MachineCrosshair(ModelGameObject gameObject)
            : base(gameObject)
        {
        }

        public override void Update(GameTime gameTime, float timeUnit)
        {
            base.Update(gameTime, timeUnit);

            if (!level.player.isTargetted)
            {
                if (animation != hide)
                {
                    animation = hide;
                }
            }
            else
            {
                if (animation == hide && isAnimationFinished())
                {
                    animation = show;
                    // Respawns 300 units from the player, along a direction from randomHalfVector2
                    // that is normalized before scaling.
                    world = level.player.world + Extensions.randomHalfVector2(CommonTools.Random).toVector3().NormalizedSafeCopy() * 300;
                }

                if (animation == show && isAnimationFinished())
                {
                    animation = idle;
                    level.playSound("Crosshair_Show", WorldCenter);
                }

                // Offset from the player's centre to the crosshair's centre, taken before this
                // update's move. It drives lock-on within 20 units, the chase speed and the
                // 80-unit hit test.
                Vector3 toPlayer = (world + collisionBox.center) - (level.player.world + level.player.collisionBox.center);
                if (toPlayer.Length() < 20 && animation == idle && !level.player.dead && !level.player.die)
                {
                    locked = true;
                    animation = shoot;
                }

                // Speed grows by one unit per unit of distance beyond 150; e.g. 400 away gives 200
                // + 250 = 450 per second. Moving along -toPlayer heads toward the player.
                float crosshairSpeed = 200;
                if (toPlayer.Length() > 150)
                {
                    crosshairSpeed = crosshairSpeed + (toPlayer.Length() - 150) / 1;
                }
                if (animation == idle && !level.player.dead && !level.player.die)
                {
                    world += (-toPlayer.NormalizedSafeCopy() * timeUnit) * crosshairSpeed;
                }

                if (animation == idle)
                {
                    wasShoot = false;
                }

                if (animation == shoot && isAnimationEnd())
                {
                    animation = idle;
                    lockTime = 0;
                    wasShoot = false;
                }

                // Fires once per shoot, half a second into the clip; wasShoot blocks repeats until
                // the clip returns to idle.
                if (animation == shoot && animationTime > 0.5f && !wasShoot)
                {
                    if (toPlayer.Length() < 80 && level.player.currentState != level.player.deadState && !Configuration.Immortality)
                    {
                        level.player.health = 10;
                        level.player.makeDamage(this);
                    }
                    wasShoot = true;
                    TheGame.Get.ParticleManager.TriggerParticle("w3CrosshairShoot", world + collisionBox.center);
                    level.playSound("Crosshair_Hide", WorldCenter);
                }
            }
        }

        /// <summary>
        /// Starts hidden with animationTime at 100, far along the hide clip, and clears the
        /// player's targeted flag.
        /// </summary>
        public override void reset()
        {
            base.reset();
            animation = hide;
            animationTime = 100f;
            locked = false;
            level.player.isTargetted = false;
        }
    }
}
