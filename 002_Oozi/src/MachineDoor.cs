/*
 * Runs a door that blocks movement with a solid collision region registered with the collision
 * manager. The region's dead flag is the open state: Open kills the region and Close revives it,
 * and each plays a sound, a transition animation and a particle only when the state actually
 * changes. reset closes the door and then reopens it if startOpen is set. A checkpoint taken while
 * the door is open sets startOpen, so later resets bring it back open.
 */
using Oozi.Model;

namespace Oozi
{
    public class MachineDoor : Machine
    {
        public AnimationDefinition idle;
        public AnimationDefinition idleToActive;
        public AnimationDefinition active;
        public AnimationDefinition activeToIdle;

        private Region collision;

        public bool startOpen;

        public override void LoadContentForMachine()
        {
            idle = loadAnimation("idle");
            idleToActive = loadAnimation("Idle_To_Close");
            idleToActive.isLooped = true;
            active = loadAnimation("Close");
            activeToIdle = loadAnimation("Close_To_Idle");
            activeToIdle.isLooped = true;

            animation = idle;

            // The region shares the door's position and collision box and is solid. While it is
            // alive, the door blocks.
            collision = new Region();
            collision.type = RegionType.Collision;
            collision.shape = RegionShape.Box;
            collision.world = world;
            collision.collisionType = CollisionType.Solid;
            collision.collisionBox = collisionBox;

            // START_OPEN defaults to false when the script leaves it out.
            startOpen = Utils.findBoolValue(script, "START_OPEN", false);

            level.collisionManager.addCollision(collision);

            reset();
        }

        public MachineDoor(ModelGameObject gameObject)
            : base(gameObject)
        {
        }

        public bool IsOpen()
        {
            // A dead collision region means the door is open.
            return collision.dead;
        }

        public void Open()
        {
            // The guard keeps an already-open door from replaying its sound and particle.
            if (!collision.dead)
            {
                Level.Get.playSound("W3_Door", WorldCenter);

                animation = idleToActive;
                nextAnimation = active;
                collision.dead = true;
                // Both door particles appear at the same fixed offset from the door's position.
                TheGame.Get.ParticleManager.TriggerParticle("doorOpen", world +
                    new Microsoft.Xna.Framework.Vector3(50f, 370f, 0f));
            }
        }

        public void Close()
        {
            if (collision.dead)
            {
                Level.Get.playSound("W3_Door", WorldCenter);

                animation = activeToIdle;
                nextAnimation = idle;
                collision.dead = false;
                TheGame.Get.ParticleManager.TriggerParticle("doorClose", world +
                    new Microsoft.Xna.Framework.Vector3(50f, 370f, 0f));
            }
        }

        public override void reset()
        {
            base.reset();

            // reset first forces the door closed, so Open's guard passes and the opening effects
            // play when startOpen is true.
            collision.dead = false;
            animation = idle;

            if (startOpen)
            {
                Open();
            }
        }

        public override void StoreCheckpointState()
        {
            base.StoreCheckpointState();

            // On non-arcade levels, an open door at a checkpoint sets startOpen, so resets from
            // then on reopen it. Nothing here sets it back to false.
            if (IsOpen() && !Level.Get.isArcadeLevel())
            {
                startOpen = true;
            }
        }
    }
}
