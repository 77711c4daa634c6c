/*
 * A hook that the player grabs on contact. It moves the player's held hook point with it, switches
 * between idle and action animations as the grab starts and ends, and in worlds 2–4 uses
 * per-world, per-direction attachment offsets. When the script contains a sequence, a
 * SequenceEngine drives the machine using the movement properties. Load builds the animations and
 * the engine and then calls reset. Each update advances the engine, tests overlap with the player,
 * computes the offset, and updates the grab and the animation.
 */
using System;
using Oozi.Model;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using IndieEngine;

namespace Oozi
{
    public class MachineHang : Machine, IOnEnter, ILoadContent, IReset, ISequence
    {
        public Vector2 translation { get; set; }

        //WORLD 3
        private AnimationDefinition idle, action, idleToAction, actionToIdle;
        private Direction direction;

        public float forceJump { get; set; }

        public float forceGravity { get; set; }

        public float MOVE_SPEED { get; set; }

        protected SequenceEngine engine;

        /// <summary>
        /// Reports Unknown and ignores assignment, so external code cannot change how this hook is
        /// classified for collision.
        /// </summary>
        public override CollisionType collisionType
        {
            get
            {
                return CollisionType.Unknown;
            }
            set
            {
                //do nothing
            }
        }

        public MachineHang(ModelGameObject gameObject, Direction direction)
            : base(gameObject)
        {
            this.direction = direction;
        }

        public override void LoadContentForMachine()
        {
            // These definitions have only an Idle animation. The three other states are copies of
            // it, which keeps the transition logic below working without extra assets.
            if (gameObject.definitionId == 981
                || gameObject.definitionId == 982
                || gameObject.definitionId == 1006
                || gameObject.definitionId == 777
                || gameObject.definitionId == 778
                || gameObject.definitionId == 779)
            {
                this.idle = loadAnimation("Idle");
                this.action = AnimationUtil.copy(idle, idle.textureInfo, idle.texture);
                this.idleToAction = AnimationUtil.copy(idle, idle.textureInfo, idle.texture);
                this.actionToIdle = AnimationUtil.copy(idle, idle.textureInfo, idle.texture);
            }
            else
            {
                this.idle = loadAnimation("Idle");
                this.action = loadAnimation("Action");
                this.idleToAction = loadAnimation("Idle_To_Action");
                this.actionToIdle = loadAnimation("Action_To_Idle");
            }

            this.animation = idle;

            //WORLD 3            
            if (SequenceEngine.isContainSequence(script))
            {
                // Sets the speed before the engine is constructed with this object.
                MOVE_SPEED = 200;
                engine = new SequenceEngine(this, this.script, this.level);
            }
            // Called at the end so the engine, when present, starts from its reset state.
            reset();
        }

        public override void UpdateForMachine()
        {
            if (engine != null)
            {
                engine.update(timeUnit);
                TheGame.Get.ParticleManager.TriggerParticle("W4_Hook_Fly", WorldCenter + new Vector3(0, -10, 0));
            }

            // Moving the player's box by the offset between the two world positions puts it in the
            // same frame as this hook's collision box. The two boxes are then compared directly.
            Vector3 a = level.player.world - (world + new Vector3(0, 0, 0));
            BoundingBox boundingBox = this.gameObject.collisionBox.boundingBox;

            bool collisionWithMap = Oozi.Model.Utils.moveBoundingBox(level.player.collisionBox.boundingBox, a).Intersects(boundingBox) && !level.player.die && !level.player.dead;

            Vector3 o = Vector3.Zero;
            // Attachment point relative to world. Worlds other than 2, 3 and 4 keep (0,0,0). For
            // non-left/right directions in worlds 2 and 3, x depends on which way the player
            // faces.
            if (level.WorldNumber == 2)
            {
                if (direction == Direction.Left)
                {
                    o = new Vector3(-55, 15, 0);
                }
                else if (direction == Direction.Right)
                {
                    o = new Vector3(55, 15, 0);
                }
                else
                    o = new Vector3(level.player.direction == Direction.Right ? 10 : 15, 60, 0);
            }


            if (level.WorldNumber == 3)
            {
                if (direction == Direction.Left)
                {
                    o = new Vector3(-52, 0, 0);
                }
                else if (direction == Direction.Right)
                {
                    o = new Vector3(52, 4, 0);
                }
                else
                    o = new Vector3(level.player.direction == Direction.Right ? 10 : 15, 60, 0);
            }

            if (level.WorldNumber == 4)
            {
                if (direction == Direction.Left)
                {
                    o = new Vector3(-52, 9, 0);
                }
                else if (direction == Direction.Right)
                {
                    o = new Vector3(52, 10, 0);
                }
                else if (direction == Direction.Up)
                {
                    o = new Vector3(10, 60, 0);
                }
                else
                {
                    o = new Vector3(-6, 70, 0);
                }

                // In world 4 the platform sound is requested on every update, whether or not the
                // hook is grabbed.
                Level.Get.playContinuousSound("W4_Platform_Move", WorldCenter);

            }


            //mmove hook position to top of player


            if (level.player.playerHook.lastHook == this)
            {
                level.player.playerHook.hookWorld = world + o;
            }

            if (collisionWithMap)
            {
                // Grabbing is attempted on every overlapping update. Whether it took effect is
                // read back from the player's state just after.
                level.player.GrabHook(this.world + o, this.direction, this);

                if (level.player.currentState is PlayerHook)
                {
                    // Starts the grab animation only from idle or from a release in progress, so
                    // repeated overlapping frames do not restart it.
                    if (this.animation == idle || this.animation == actionToIdle)
                    {
                        // When the transition shares its name with the target, the switch is
                        // direct; otherwise the transition plays and nextAnimation chains into
                        // action.
                        if (!idleToAction.name.Equals(action.name))
                        {
                            this.animation = idleToAction;
                            this.nextAnimation = action;
                        }
                        else
                        {
                            this.animation = action;
                        }

                        // The x sign mirrors by direction. Right gives +14 and any other direction
                        // gives -14, before the Up and Down overrides.
                        Vector3 particleOffset = new Vector3(-14 * (this.direction == Direction.Right ? -1 : 1), -2, 0);

                        //adjust particle for W4 hook claws
                        if (this.direction == Direction.Up)
                            particleOffset = new Vector3(15, 20, 0);
                        if (this.direction == Direction.Down)
                            particleOffset = new Vector3(-12, 15, 0);

                        TheGame.Get.ParticleManager.TriggerParticle("hookCatch", this.world + this.collisionBox.center + particleOffset);
                    }
                }
                else
                {
                    // Still overlapping but no longer hooking, for example after the player lets
                    // go. Only then does the release animation and particle play.
                    if (this.animation == action)
                    {
                        if (!actionToIdle.name.Equals(idle.name))
                        {
                            this.animation = actionToIdle;
                            this.nextAnimation = idle;
                        }
                        else
                        {
                            this.animation = idle;
                        }

                        Vector3 particleOffset = new Vector3(-20 * (this.direction == Direction.Right ? -1 : 1), 9, 0);

                        //adjust particle for W4 hook claws
                        if (this.direction == Direction.Up)
                            particleOffset = new Vector3(15, 30, 0);
                        if (this.direction == Direction.Down)
                            particleOffset = new Vector3(-12, 57, 0);

                        TheGame.Get.ParticleManager.TriggerParticle("hookRelease", this.world + this.collisionBox.center + particleOffset);
                    }
                }
            }
        }

        public void onEnter(IRegion iregion)
        {

        }

        public override void reset()
        {
            base.reset();
            if (engine != null)
            {
                engine.reset();
            }
        }
    }
}
