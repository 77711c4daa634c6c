/*
 * Runs a timed watch cycle for a machine: it idles, plays a one-shot transition into an active
 * pose, holds it for a set duration, then transitions back and waits out a cooldown. The timings
 * come from the object's script values when content loads, and reset arms the first cycle. While
 * the active animation plays, each update checks whether the player is inside a detection area.
 * The area depends on definition id 1269, 1270 or 1271. If the player is detected and not hidden,
 * the linked door found by its script id is closed.
 */
using System;
using Oozi.Model;
using Microsoft.Xna.Framework;

namespace Oozi
{
    public class MachineCamera : Machine
    {

        public AnimationDefinition idle;
        public AnimationDefinition idleToActive;
        public AnimationDefinition active;
        public AnimationDefinition activeToIdle;

        float shootCooldown;
        float watchingDuration;
        float cycleTime;
        public bool isWatching;
        private bool isShort;
        float particleCooldown;
        float timeOffset;

        private MachineDoor door;
        private int doorID;

        public MachineCamera(ModelGameObject gameObject)
            : base(gameObject)
        {
        }

        public override void LoadContentForMachine()
        {
            idle = loadAnimation("idle");
            idleToActive = loadAnimation("idle_To_Active");
            idleToActive.isLooped = false;
            active = loadAnimation("active");
            activeToIdle = loadAnimation("active_to_idle");
            activeToIdle.isLooped = false;


            animation = idle;

            // Script times are in milliseconds and are divided by 1000, so the defaults give 1.3
            // or 1.7 for cooldown and 5 for duration; TIME_OFFSET is used as read, without that
            // scaling.
            shootCooldown = Utils.findFloatValue(script, "COOLDOWN", gameObject.definitionId == 1269 ? 1300 : 1700) / 1000.0f;
            watchingDuration = Utils.findFloatValue(script, "DURATION", 5000) / 1000.0f;
            timeOffset = Utils.findFloatValue(script, "TIME_OFFSET", 0);
            isShort = Utils.findBoolValue(script, "IS_SHORT", false);

            // An id of 0 means no linked door; Update then never looks one up.
            doorID = (int)Utils.findFloatValue(script, "DOOR", 0);
            reset();
        }

        public override void Update(GameTime gameTime, float timeUnit)
        {
            base.Update(gameTime, timeUnit);

            // The door is resolved on the first update that has a nonzero id and is cached from
            // then on; the cast assumes the map entry is a MachineDoor.
            if (door == null && doorID != 0)
            {
                door = (MachineDoor)level.machineLayer.map[doorID];
            }

            cycleTime -= timeUnit;
            particleCooldown -= timeUnit;
            // The wake-up fires once cycleTime falls below the transition's length, so the idle
            // wait before the transition starts is the cycle value minus that length: with a 1.7
            // cooldown and a 0.5 transition, the machine idles 1.2 before switching.
            if (cycleTime < idleToActive.totalAnimationTime && !isWatching && animation == idle)
            {
                isWatching = true;
                // The watching time is counted from the start of the transition, not from reaching
                // active, so the active pose lasts about the duration minus the transition length.
                cycleTime = watchingDuration;
                animation = idleToActive;

                if (gameObject.definitionId == 1269)
                {
                    TheGame.Get.ParticleManager.TriggerParticle("cameraStart", world + new Vector3(50,80,0));
                }
                if (gameObject.definitionId == 1270)
                {
                    TheGame.Get.ParticleManager.TriggerParticle("cameraStart", world + new Vector3(12, 50, 0));
                }
                if (gameObject.definitionId == 1271)
                {
                    TheGame.Get.ParticleManager.TriggerParticle("cameraStart", world + new Vector3(85, 50, 0));
                }
                Level.Get.playSound("Camera_On", WorldCenter);
            }

            // Watching ends only while the active animation is showing, so an expired timer waits
            // for the transition to finish first.
            if (cycleTime < 0 && isWatching && animation == active)
            {
                cycleTime = shootCooldown;
                isWatching = false;
                animation = activeToIdle;
            }

            if (animation == activeToIdle && isAnimationFinished())
            {
                animation = idle;
            }

            if (isWatching)
            {
                if (animation == idleToActive && isAnimationFinished())
                {
                    animation= active;
                    particleCooldown = 0;
                }

                if (animation == active)
                {
                    /// Checking which camera and doing the check
                    bool playerUnder = false;

                    if (gameObject.definitionId == 1269 && CollisionUtils.isUnder(this.WorldCenter, this.level.player.WorldCenter, 75, 500))
                    {
                        playerUnder = true;
                    }

                    Vector3 dist = this.level.player.WorldCenter - this.WorldCenter;


                    // Detection for 1271 is a box to the right of the machine, from 0 to 320 along
                    // X and within 75 along Y; 1270 below mirrors this to the left.
                    if (gameObject.definitionId == 1271 && dist.X < 320 && dist.X > 0 && Math.Abs(dist.Y) < 75)
                    {
                        playerUnder = true;
                    }

                    if (gameObject.definitionId == 1270 && dist.X > -320 && dist.X < 0 && Math.Abs(dist.Y) < 75)
                    {
                        playerUnder = true;
                    }

                    if (level.player.IsHidden())
                    {
                        playerUnder = false;
                    }

                    // The door is closed on every update for as long as the player stays detected.
                    if (playerUnder && door != null)
                    {
                        door.Close();
                    }
                }
            }
        }


        public override void reset()
        {
            base.reset();
            animation = idle;
            animationTime = 0;
            // Starting just above the wake-up threshold makes the first watch begin as soon as
            // timeOffset has elapsed.
            cycleTime = idleToActive.totalAnimationTime + timeOffset;
            isWatching = false;
            particleCooldown = 0;
        }

    }
}
