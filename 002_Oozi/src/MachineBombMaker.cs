/*
 * Drops bombs from two pooled MachineBomb slots in one of two modes. When not broken it acts as a
 * trap: while slot 0 is free and the player lands from a stomp near it, it spawns that bomb. When
 * broken it acts as a factory, spawning one bomb every cooldown seconds. SpawnBomb plays the
 * action animation once, reverts to idle through nextAnimation, and arms the bomb with its fuse
 * time, drop position and this machine's mode.
 */
using System;
using Oozi.Model;
using Microsoft.Xna.Framework;
using IndieEngine;

namespace Oozi
{
    public class MachineBombMaker : Machine
    {
        private AnimationDefinition idle, action;

        private bool isBroken;

        private float[] timeSequence;
        private int currentSequence;
        private float time;
        private float cooldown;
        private float bombTime;

        private MachineBomb[] bombs = new MachineBomb[2];

        public MachineBombMaker(ModelGameObject gameObject, bool isBroken)
            : base(gameObject) {
                this.isBroken = isBroken;
            }

        public override void LoadContentForMachine()
        {
            idle = loadAnimation("Idle");
            action = loadAnimation("Action");

            animation = idle;

            for (int i = 0; i < bombs.Length; i++)
            {
                // Both slots are created once here and reused by every spawn.
                bombs[i] = MachineBomb.CreateBomb(level, gameObject, 976);
            }

            // Script overrides with defaults: in factory mode a bomb every 1.5 s, and a 10 s fuse
            // on each bomb.
            cooldown = Utils.findFloatValue(script, "COOLDOWN", 1.5f);
            bombTime = Utils.findFloatValue(script, "BOMB_TIME", 10);

            reset();
        }

        public override void UpdateForMachine()
        {

            if (!isBroken)
            {
                if (bombs[0].dead) // Trap Logic
                {
                    if (level.player.isOnGround() && level.player.WasStomping)
                    {
                        // Offset between the half-centers of the two boxes; the trap fires only
                        // when |X| < 200 and 200 < Y < 700.
                        Vector3 vectorToPlayer = level.player.world + level.player.collisionBox.center / 2 - (world + collisionBox.center / 2);
                        if (isBroken || (Math.Abs(vectorToPlayer.X) < 200 && vectorToPlayer.Y > 200 && vectorToPlayer.Y < 700))
                        {
                            SpawnBomb(bombs[0]);
                        }
                    }
                }
            }
            else // Bomb Factory Logic
            {
                // time is not set in reset, so it starts at 0 and the first update spawns at once:
                // 0 - 0.016 < 0, and time then becomes 1.484 with the default cooldown.
                time -= timeUnit;
                if (time < 0)
                {
                    time += cooldown;
                    if (bombs[0].dead)
                    {
                        SpawnBomb(bombs[0]);
                    }
                    else
                    {
                        // With slot 0 live, slot 1 takes the spawn and is reset whether or not it
                        // was live.
                        SpawnBomb(bombs[1]);
                    }
                }
            }
        }

        private void SpawnBomb(MachineBomb bomb)
        {
            animation = action;

            bomb.reset();
            bomb.timeLeft = bombTime;
            bomb.dead = false;
            bomb.world = world + (collisionBox.center - bomb.collisionBox.center) / 2 + new Vector3(17, 80, 0);
            bomb.stage = MachineCarriedItem.Stage.Falling;
            bomb.isBroken = isBroken;
            nextAnimation = idle;
        }

        public override void reset()
        {
            base.reset();
            animation = idle;
        }
    }
}
