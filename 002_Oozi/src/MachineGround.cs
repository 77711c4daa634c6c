/*
 * Runs an object that plays an idle animation until something triggers it, then plays a removal
 * animation and marks itself dead when that animation ends. Objects whose names start with
 * W2_BombWall or W4_FruitGround also register a solid box with the level's collision manager. That
 * box is switched off when the object is executed and switched back on by reset. Execution through
 * execute adds particles, sound, camera shake and vibration for a few exact names. A region
 * trigger only starts the removal animation, with none of these effects.
 */
using System;
using Microsoft.Xna.Framework;
using Oozi.Model;
using IndieEngine;

namespace Oozi
{
    public class MachineGround : Machine
    {
        AnimationDefinition idle;
        AnimationDefinition idleToNull;
        Region collision;

        public MachineGround(ModelGameObject gameObject)
            : base(gameObject)
        {
        }
        public override void LoadContentForMachine()
        {
            idle = loadAnimation("Idle");
            idleToNull = loadAnimation("Idle_To_Null");
            animation = idle;

            if (name.StartsWith("W2_BombWall") || name.StartsWith("W4_FruitGround"))
            {
                // The region copies this object's world position and collision box at load time,
                // so it does not follow later changes to either.
                collision = new Region();
                collision.type = RegionType.Collision;
                collision.shape = RegionShape.Box;
                collision.world = world;
                collision.collisionType = CollisionType.Solid;
                collision.collisionBox = collisionBox;
                level.collisionManager.addCollision(collision);
            }

            // earlyDraw is set to true for every ground object, not only the ones with collision.
            this.earlyDraw = true;
        }
        public override void UpdateForMachine()
        {
            // The removal animation has to end before the object is marked dead.
            if (animation == idleToNull && isAnimationEnd())
            {
                dead = true;
            }
        }
        public override void handleRegionTrigger(IRegion region)
        {
            if (animation == idle)
            {
                animation = idleToNull;
            }
        }
        public override void Update(GameTime gameTime, float timeUnit)
        {
            base.Update(gameTime, timeUnit);
        }

        public override void execute(IRegion source, IRegion executedBy)
        {
            // The idle check makes execution one-shot until reset, so effects and collision
            // removal cannot repeat.
            if (animation == idle)
            {
                animation = idleToNull;

                if (name.Equals("W1_Ground_01") || name.Equals("W2_IceWall_10") || name.Equals("W4_Ground_01"))
                {
                    // Particles are laid on a 100-unit grid from 0 up to the source region's
                    // bounding-box Max, with each one shifted by 100,100. For example, a Max of
                    // 250 by 150 gives i = 0,100,200 and j = 0,100, which is six particles.
                    for (int j = 0; j < source.collisionBox.boundingBox.Max.Y; j += 100)
                    {
                        for (int i = 0; i < source.collisionBox.boundingBox.Max.X; i += 100)
                        {
                            string ground = "groundBreak";
                            if (name.Equals("W1_Ground_01"))
                            {
                                ground = "groundBreak";
                            }
                            if (name.Equals("W2_IceWall_10"))
                            {
                                ground = "iceBreak01";
                            }
                            if (name.Equals("W4_Ground_01"))
                            {
                                ground = "groundBreakW4";
                            }
                            TheGame.Get.ParticleManager.TriggerParticle(ground, world + new Vector3(i, j, 0)+new Vector3(100,100,0));
                        }
                    }
                    level.playSound("Ground_Break", world);
                    Level.Get.levelScreenCamera.shaking = 0.7f;
                    InputModule.Get.MainController.SetVibration(0.85f);

                }

                if (name.StartsWith("W2_BombWall"))
                {
                    string bombWall = "bombWallRemove";
                    TheGame.Get.ParticleManager.TriggerParticle(bombWall, world + new Vector3(50, 50, 0));
                    // Killing the region stops the solid box from blocking once removal starts;
                    // collision is non-null here because the same name prefixes created it at
                    // load.
                    collision.dead = true;
                }

                if (name.StartsWith("W4_FruitGround"))
                {
                    string bombWall = "groundBreakW4";
                    TheGame.Get.ParticleManager.TriggerParticle(bombWall, world + new Vector3(50, 50, 0));
                    collision.dead = true;
                }
    
            }
        }

        /// <summary>
        /// This is null-checked, because objects with other names never create a collision region.
        /// </summary>
        public void RemoveCollision()
        {
            if (collision != null)
            {
                collision.dead = true;
            }
        }

        public override void reset()
        {
            base.reset();
            animation = idle;
            dead = false;
            // The collision region is revived along with the object, so a reset wall blocks again.
            if (collision != null)
            {
                collision.dead = false;
            }
        }
    }
}
