/*
 * Runs a timed gas vent that cycles through idle, warm-up, active and cool-down. cycleTime counts
 * down every update, and shooting starts when it falls below the warm-up clip's length. Shooting
 * lasts shootDuration seconds from then, and after the active clip stops the vent waits
 * shootCooldown seconds. While active it plays a continuous sound, throttles particles, and after
 * 0.4 s damages the player on four offset copies of its box. Definitions 760, 761 and 762 swap the
 * offsets, particle and effect position, and IS_SHORT shortens the reach.
 */
using Oozi.Model;
using Microsoft.Xna.Framework;
using IndieEngine;

namespace Oozi
{
    public class MachineGeyser : Machine
    {
        public AnimationDefinition idle, idleToActive, active, activeToIdle;

        /// <summary>
        /// Both values are in seconds.
        /// </summary>
        private float shootCooldown, shootDuration;
        private float cycleTime;
        public bool isShooting;
        /// <summary>
        /// Short vents collapse the two farthest damage boxes onto the second one.
        /// </summary>
        bool isShort;

		private float particleCooldown;
        /// <summary>
        /// Shifts only the first countdown, by this many seconds.
        /// </summary>
        float timeOffset;

        public override void LoadContentForMachine()
        {
            idle = loadAnimation("idle");
            idleToActive = loadAnimation("idle_To_Active"); idleToActive.isLooped = false;
            active = loadAnimation("active");
            activeToIdle = loadAnimation("active_to_idle"); activeToIdle.isLooped = false;

            animation = idle;

            // The script gives milliseconds, so the default 5000 becomes 5 s; TIME_OFFSET is not
            // divided and is used as seconds.
            shootCooldown = Utils.findFloatValue(script, "SHOOT_COOLDOWN", 5000) / 1000f;
            shootDuration = Utils.findFloatValue(script, "SHOOT_DURATION", 5000) / 1000f;
            timeOffset = Utils.findFloatValue(script, "TIME_OFFSET", 0f);
            isShort = Utils.findBoolValue(script, "IS_SHORT", false);

            reset();
        }

        public MachineGeyser(ModelGameObject gameObject)
            : base(gameObject)
        {
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime, float timeUnit)
        {
            base.Update(gameTime, timeUnit);

            cycleTime -= timeUnit;
			particleCooldown -= timeUnit;

            // With a 1 s warm-up and no offset, reset sets cycleTime to 1, so the first update
            // already starts shooting; a 2 s offset delays the start by about 2 s.
            if (cycleTime < idleToActive.totalAnimationTime && !isShooting && animation == idle)
            {
                isShooting = true;
                // Duration counts from the start of the warm-up, so the warm-up uses part of it.
                // The stop check also waits for the active clip, so a duration shorter than the
                // warm-up ends right after active begins.
                cycleTime = shootDuration;
                animation = idleToActive;
            }
            if (cycleTime < 0 && isShooting && animation == active)
            {
                // The next start comes when cycleTime drops below the warm-up length, so with a 5
                // s cooldown and a 1 s warm-up the vent idles about 4 s.
                cycleTime = shootCooldown;
                isShooting = false;
                animation = activeToIdle;
            }
            if (animation == activeToIdle && isAnimationFinished())
            {
                animation = idle;
            }

            if (isShooting)
            {
                if (animation == idleToActive)
                {
					// Warning particles appear only for definition 1151, at most once every 2 s
					// during warm-up.
					if (particleCooldown < 0)
					{
						particleCooldown = 2f;
						if (gameObject.definitionId == 1151)
						{
							TheGame.Get.ParticleManager.TriggerParticle("geyserWarning", world + new Vector3(50f, 30f, 0));
						}
					}
                    if (isAnimationFinished())
                    {
                        animation = active;
						// Zero is not below zero, so active particles start from the next update.
						particleCooldown = 0;
                    }
                }
                if (animation == active)
                {
                    level.playContinuousSound("Geyser_Active", world + this.collisionBox.center);
                    // Defaults for any other definition id.
                    string particle = "geyserActive";
                    Vector2 offset1 = new Vector2(0, -75);
                    Vector2 offset2 = new Vector2(0, -150);
                    Vector2 offset3 = new Vector2(0, -75);
                    Vector2 offset4 = new Vector2(0, -75);
                    Vector3 gfxOffset = new Vector3(50, 30, 0);

                    // Four boxes at 100, 220, 300 and 400 along Y; a short vent leaves only the
                    // 100 and 220 boxes.
                    if (gameObject.definitionId == 760)
                    {
                        offset1 = new Vector2(0, 100);
                        offset2 = new Vector2(0, 220);
                        offset3 = new Vector2(0, 300);
                        offset4 = new Vector2(0, 400);
                        if (isShort)
                        {
                            particle = "W3_Gas_Down_02";
                            offset3 = offset4 = offset2;
                        }
                        else
                        {
                            particle = "W3_Gas_Down_01";
                        }
                        gfxOffset = gfxOffset + new Vector3(0, 50, 0);
                    }
                    if (gameObject.definitionId == 762)
                    {
                        offset1 = new Vector2(100, 0);
                        offset2 = new Vector2(200, 0);
                        offset3 = new Vector2(300, 0);
                        offset4 = new Vector2(400, 0);
                        if (isShort)
                        {
                            particle = "W3_Gas_Left_02";
                            offset3 = offset4 = offset2;
                        }
                        else
                        {
                            particle = "W3_Gas_Left_01";
                        }
                        gfxOffset = gfxOffset + new Vector3(40, 20, 0);
                    }
                    if (gameObject.definitionId == 761)
                    {
                        offset1 = new Vector2(-100, 0);
                        offset2 = new Vector2(-200, 0);
                        offset3 = new Vector2(-300, 0);
                        offset4 = new Vector2(-400, 0);
                        // The short variant uses -220 as its second offset, where the full one
                        // uses -200.
                        if (isShort)
                        {
                            offset1 = new Vector2(-100, 0);
                            offset2 = new Vector2(-220, 0);
                            particle = "W3_Gas_Right_02";
                            offset3 = offset4 = offset2;
                        }
                        else
                        {
                            particle = "W3_Gas_Right_01";
                        }

                        gfxOffset = gfxOffset + new Vector3(-40, 20, 0);
                    }

					// At most one particle burst every 0.1 s.
					if (particleCooldown < 0)
					{
						particleCooldown = 0.1f;
						TheGame.Get.ParticleManager.TriggerParticle(particle, world + gfxOffset);
					}
					
					
					
					// Damage starts 0.4 s into the active clip.
					if (animationTime > 0.4f)
                    {
                        // Each test shifts this box by the world difference plus the offset and
                        // intersects it with the player's box. With the geyser at (500, 300), the
                        // player at (480, 200) and offset (0, -75), the shift is (20, 25).
                        // Overlaps can call makeDamage up to four times in one update.
                        Vector3 vectorDiff = this.world - level.player.world + offset1.toVector3();
                        if (Utils.moveBoundingBox(collisionBox.boundingBox, vectorDiff).Intersects(level.player.collisionBox.boundingBox))
                        {
                            level.player.makeDamage(this);
                        }
                        vectorDiff = this.world - level.player.world + offset2.toVector3();
                        if (Utils.moveBoundingBox(collisionBox.boundingBox, vectorDiff).Intersects(level.player.collisionBox.boundingBox))
                        {
                            level.player.makeDamage(this);
                        }
                        vectorDiff = this.world - level.player.world + offset3.toVector3();
                        if (Utils.moveBoundingBox(collisionBox.boundingBox, vectorDiff).Intersects(level.player.collisionBox.boundingBox))
                        {
                            level.player.makeDamage(this);
                        }
                        vectorDiff = this.world - level.player.world + offset4.toVector3();
                        if (Utils.moveBoundingBox(collisionBox.boundingBox, vectorDiff).Intersects(level.player.collisionBox.boundingBox))
                        {
                            level.player.makeDamage(this);
                        }
                    }

                }
            }
        }

        public override void reset()
        {
            base.reset();
            animation = idle;
            animationTime = 0f;
            // Arms the first countdown at the warm-up length plus TIME_OFFSET and restarts from
            // idle.
            cycleTime = idleToActive.totalAnimationTime + timeOffset;
            isShooting = false;
            particleCooldown = 0;
        }
    }
}
