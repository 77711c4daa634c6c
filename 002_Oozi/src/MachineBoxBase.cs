/*
 * Shared falling and floating behaviour for crates. Fall builds up fallVelocity from the
 * configured gravity. EnterWater switches the crate to floating, after which UpdateForMachine
 * moves it by fallVelocity and bobs it on a sine wave. While the player overlaps a floating crate,
 * the crate sinks in the fall direction and the player is flagged as grounded. A stomp latches
 * instead: the crate is pushed further, its collision is removed, the player's Y is pinned to it
 * and the player's input is disabled. reset clears fall speed, floating and the stomp latch.
 */
using Microsoft.Xna.Framework;
using Oozi.Model;
using IndieEngine;
using System;

namespace Oozi
{
	public class MachineBoxBase : Machine
	{

        protected float fallVelocity;

        protected bool isFloating;

        private Vector3 floatingBasePosition;

        private float floatingTime;

        private float naturalFloatingBlend;

        private Vector3 floatingPosition;

        private float lastCircleEmitted;

        private bool wasStomped;

		protected MachineBoxBase(ModelGameObject modelGameObject)
            : base(modelGameObject)
        {

        }

		protected void Fall(float time)
        {
            // Only 60% of the configured gravity is applied; with gravity g and a timeUnit of 0.5,
            // the velocity grows by 0.3g.
            fallVelocity += Configuration.FORCE_GRAVITY * 0.6f * time;
        }

        public override void reset()
        {
            base.reset();
            fallVelocity = 0;
            isFloating = false;
            wasStomped = false;
        }

        public override void UpdateForMachine()
        {
            base.UpdateForMachine();
            if (isFloating)
            {
                // The offset from crate to player moves the player's box into the crate's frame
                // for the overlap test.
                var TranslationOffset = (level.player.world - (world + new Vector3(0, 0, 0)));
                BoundingBox fallingCollision = gameObject.collisionBox.boundingBox;
                // The crate's box is stretched 50 units on its low-Y side, so a player resting
                // against that side still counts as overlapping.
                fallingCollision.Min -= new Vector3(0, 50, 0);
                bool isCollisionIntersection =
                    Utils.moveBoundingBox(level.player.collisionBox.boundingBox, TranslationOffset).Intersects(fallingCollision)
                    && !level.player.die && !level.player.dead;
                floatingPosition += new Vector3(0, fallVelocity, 0) * timeUnit;
                float FALLING_GRAVITY = 30;


                // wasStomped keeps the sinking going after the player stops overlapping; none of
                // this happens once the level is completed.
                if ((isCollisionIntersection || wasStomped) && !level.isCompleted())
                {
                    var sideways = 4;

                    if (level.player.isStomping() || wasStomped)
                    {
                        if (!wasStomped)
                        {
                            // The extra 200 is added only on the first stomped update; after that
                            // the velocity changes by -300 per time unit.
                            fallVelocity += 200;
                        }
                        fallVelocity -= 300f * timeUnit;
                        wasStomped = true;
                        // Each stomped update removes the crate's collision and sets the player's
                        // Y to the crate's Y, or 100 less outside world 1.
                        level.collisionManager.removeCollision(this);
                        if (level.WorldNumber == 1)
                        {
                            level.player.world = level.player.world.SetY(world.Y);
                        }
                        else
                        {
                            level.player.world = level.player.world.SetY(world.Y - 100f);
                        }
                        level.player.DisableInput = true;
                    }
                    else
                    {
                        // Without a stomp, the crate only holds the player up as if on ground.
                        level.player._isOnGround = true;
                    }
                    // With sideways at 4 and FALLING_GRAVITY at 30, the crate gains 120 of fall
                    // velocity per time unit while loaded.
                    fallVelocity += sideways*FALLING_GRAVITY * timeUnit;
                    // The bob fades out at one unit per time unit, clamped at 0, and fades back in
                    // when unloaded, clamped at 1.
                    naturalFloatingBlend -= 1 * timeUnit;
                    naturalFloatingBlend = Math.Max(naturalFloatingBlend, 0);
                    TheGame.Get.ParticleManager.TriggerParticle(Level.Get.WorldNumber == 1 ? "Box_WaterMove" : "Box_AcidMove", this.WorldCenter + new Vector3(0, 0, 0));
                }
                else
                {
                    // Once the crate is more than 10 units past its base, it is pulled back at 150
                    // per time unit.
                    if (floatingPosition.Y > floatingBasePosition.Y + 10f)
                    {
                        fallVelocity -= 5 * FALLING_GRAVITY * timeUnit;
                        TheGame.Get.ParticleManager.TriggerParticle(Level.Get.WorldNumber == 1 ? "Box_WaterMove" : "Box_AcidMove", this.WorldCenter + new Vector3(0, 0, 0));
                    }
                    naturalFloatingBlend += 1 * timeUnit;
                    naturalFloatingBlend = Math.Min(naturalFloatingBlend, 1f);
                }
                // Near the base and moving back, the velocity is damped by 0.7 on each update, and
                // the position never passes the base.
                if (floatingPosition.Y <= floatingBasePosition.Y + 10f && fallVelocity < 0)
                {
                    if (floatingPosition.Y < floatingBasePosition.Y)
                    {
                        floatingPosition = floatingBasePosition;
                    }
                    fallVelocity *= 0.7f;
                }
                // floatingTime wraps within [0, 1) at 0.3 per time unit, so one bob lasts about
                // 3.3 time units; the bob reaches 5 units times the blend.
                floatingTime += (timeUnit * 0.3f);
                if (floatingTime > 1f)
                {
                    floatingTime -= 1;
                }
                world = floatingPosition + new Vector3(0, 5 * naturalFloatingBlend * (float)Math.Sin(floatingTime * MathHelper.TwoPi), 0);
                lastCircleEmitted += timeUnit;
                // An idle particle fires about once per time unit, at the base position rather
                // than the bobbing one.
                if (lastCircleEmitted > 1)
                {
                    if (level.WorldNumber == 1)
                    {
                        TheGame.Get.ParticleManager.TriggerParticle("boxWaterIdle", new Vector3(floatingBasePosition.X, floatingBasePosition.Y, 0) + collisionBox.center + new Vector3(0, 0, 0));
                    }
                    else
                    {
                        TheGame.Get.ParticleManager.TriggerParticle("boxAcidIdle", new Vector3(floatingBasePosition.X, floatingBasePosition.Y, 0) + collisionBox.center + new Vector3(0, 20, 0));
                    }
                    lastCircleEmitted = 0;
                }

            }

        }

        public override void EnterWater()
        {
            base.EnterWater();

            // Only the first entry sets the base. A crate arriving with fall velocity above 10 has
            // its base moved 50 units in +Y, and it keeps 10% of its speed.
            if (!isFloating)
            {
                floatingBasePosition = this.world;
                floatingPosition = this.world;
                if (fallVelocity > 10)
                {
                    floatingBasePosition += new Vector3(0, 50, 0);
                    floatingPosition += new Vector3(0, 50, 0);
                }
                isFloating = true;
                fallVelocity *= 0.1f;
            }
        }
    }
}
