/*
 * A rock trap that creates a hidden EnemyStoneBullet at load and drops it when the player stomps
 * nearby. In stage 0 it watches a zone bounded by world - (300,0,0) and world + (300,800,0),
 * played through isGreaterEqual. While the player is inside, it goes idle → idleToMarked → marked,
 * and leaving runs markedToIdle back to idle. A stomp in the zone moves it to stage 2, plays
 * markedToEmpty then empty, and activates the bullet.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Oozi.Model;
using Microsoft.Xna.Framework.Content;
using IndieEngine;

namespace Oozi
{
    public class MachineRockUp : Machine
    {
        AnimationDefinition idle;
        AnimationDefinition empty;
        AnimationDefinition idleToEmpty;
        AnimationDefinition idleToMarked;
        AnimationDefinition marked;
        AnimationDefinition markedToEmpty;
        AnimationDefinition markedToIdle;

        Vector3 basePosition;
        int stage = 0;
        EnemyStoneBullet fallingItem;

        public MachineRockUp(ModelGameObject gameObject) : base(gameObject) { }

        public override void LoadContentForMachine()
        {
            idle = loadAnimation("Idle");
            empty = loadAnimation("Empty");
            idleToEmpty = loadAnimation("Idle_To_Empty");
            idleToMarked = loadAnimation("Idle_To_Marked");
            marked = loadAnimation("Marked");
            markedToEmpty = loadAnimation("Marked_To_Empty");
            markedToIdle = loadAnimation("Marked_To_Idle");
            animation = idle;

            ModelGameObject modelGameObject = new ModelGameObject();
            // Derived from the owner's id, e.g. owner 42 gives -10042.
            modelGameObject.id = -(10000 + gameObject.id);
            modelGameObject.definitionId = 1159;
            modelGameObject.world = gameObject.world + new Vector3(64, 18, 0);
            modelGameObject.type = RegionType.Object;
            fallingItem = new EnemyStoneBullet(modelGameObject);
            fallingItem.LoadContent(level);
            // Registered with the enemy layer but kept dead until the stomp brings it to life.
            fallingItem.dead = true;
            level.enemyLayer.AddEnemy(fallingItem);

            basePosition = world;
            reset();
        }

        public override void UpdateForMachine()
        {
            if (stage == 0)
            {
                if (level.player.world.isGreaterEqual(world - new Vector3(300, 0, 0))
                    && (world + new Vector3(300, 800, 0)).isGreaterEqual(level.player.world))
                {
                    if (animation == idle)
                    {
                        animation = idleToMarked;
                    }
                    if (animation == idleToMarked && isAnimationFinished())
                    {
                        animation = marked;
                    }

                    // The trigger does not wait for marked; a grounded stomp anywhere in the zone
                    // fires it, even during idleToMarked.
                    if (level.player.isOnGround() && level.player.WasStomping)
                    {
                        stage = 2;//poza pętle
                        animation = markedToEmpty;
                        // The bullet starts 50 units below the machine's position, in its stage 1.
                        fallingItem.stage = 1;
                        fallingItem.dead = false;
                        fallingItem.world = world + new Vector3(0, 50, 0);
                    }
                }
                else
                {
                    if (animation == marked || (animation == idleToMarked && isAnimationFinished()))
                    {
                        animation = markedToIdle;
                    }
                    if (animation == markedToIdle && isAnimationFinished())
                    {
                        animation = idle;
                    }
                }
            }

            // Runs outside the stage check, so this transition still completes after stage 0 is
            // left.
            if (animation == markedToEmpty && isAnimationFinished())
            {
                animation = empty;
            }
        }

        public override void reset()
        {
            base.reset();

            // Puts the bullet back at the machine's own position and hides it.
            // LoadContentForMachine calls this only after fallingItem exists, which this method
            // needs.
            fallingItem.world = world;
            stage = 0;
            animation = idle;
            fallingItem.dead = true;
        }
    }
}
