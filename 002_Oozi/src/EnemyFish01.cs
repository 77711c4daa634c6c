/*
 * Drives a fish or lava ball enemy that leaps from a resting point, arcs under gravity and comes
 * back. LoadContentForEnemy loads the animations for the fish type and reads tuning values from
 * the script into the nested FishStateMachine, which then runs once per UpdateForEnemy. Fish01 and
 * LavaBall cycle through Wait, Jump and Fall and back to Wait at the starting point; Fish02 and
 * Fish03 cycle through Jump, Fall and Move and jump again after drifting back toward the start.
 * The states write the enemy's velocity and animation fields, and UpdateForEnemy integrates that
 * velocity, swaps in queued animations and plays effects when the enemy leaves the water or lava.
 */
using System;
using Oozi.Model;
using Microsoft.Xna.Framework;
using Oozi;
using IndieEngine.Components;
using System.Globalization;
using IndieEngine;

namespace Oozi
{
    public class EnemyFish01 : Enemy, JumpSequence, ISequence
    {
        private const int LawaBall_01_ID = 873;

        public enum FishType
        {
            Fish01, 
            Fish02, 
            Fish03,
            LavaBall
        };

        /// <summary>
        /// Which clips get loaded depends on fishType: Fish01 and LavaBall load the fall, jump and
        /// idle set, Fish02 and Fish03 load the fall, jump and move set, and the others stay null.
        /// </summary>
        protected AnimationDefinition fall;
        protected AnimationDefinition fallToJump;
        protected AnimationDefinition fallToMove;
        protected AnimationDefinition fallToIdle;
        protected AnimationDefinition jump;
        protected AnimationDefinition jumpToFall;
        protected AnimationDefinition move;
        protected AnimationDefinition moveToJump;
        protected AnimationDefinition idle;
        protected AnimationDefinition idleToJump;


        private SequenceEngine engine;
        /// <summary>
        /// Clip to switch to once the current clip has run past its total time; UpdateForEnemy
        /// performs the switch and clears this field.
        /// </summary>
        private AnimationDefinition nextAnimaction;
        /// <summary>
        /// Per-second velocity added into world on each update. JumpState and MoveState set it,
        /// gravity grows it in JumpState and FallState, and WaitState zeroes it.
        /// </summary>
        private Vector3 velocity;
        /// <summary>
        /// isInWater is cleared at the end of every update and set again only by EnterWater, so
        /// comparing it with wasInWater detects leaving the water or lava between two updates.
        /// </summary>
        bool isInWater = true;
        bool wasInWater = true;
        /// <summary>
        /// Starts true so no entry effects play before the first fall. initFall clears it and
        /// EnterWater sets it after playing the effects, which gives one entry effect per fall.
        /// </summary>
        bool enterWaterParticlePlayed = true;

        /// <summary>
        /// Resting point captured when content loads; WaitState snaps back to it, and FallState and
        /// MoveState measure against it.
        /// </summary>
        Vector3 initialPosition;

        FishStateMachine machine;

        bool noParticles;

        FishType fishType;

        public EnemyFish01(ModelGameObject gameObject, FishType fishType)
            : base(gameObject)
        {
            this.fishType = fishType;
            machine = new FishStateMachine(this);
            onViewOffset = new Vector3(0, -400, 0);
        }

        public override void LoadContentForEnemy()
        {
            if (fishType == FishType.Fish01)
            {
                fall = loadAnimation("Fall");
                fallToJump = loadAnimation("Fall_to_Jump");
                jump = loadAnimation("Jump");
                jumpToFall = loadAnimation("Jump_to_Fall");
                idle = loadAnimation("Idle");
                fallToIdle = loadAnimation("Fall_to_Idle");
                idleToJump = loadAnimation("Idle_to_Jump");
            }

            if(fishType == FishType.Fish02 || fishType == FishType.Fish03)
            {
                fall = loadAnimation("Fall");
                fallToMove = loadAnimation("Fall_to_Move");
                move = loadAnimation("Move");
                moveToJump = loadAnimation("Move_to_Jump");
                jump = loadAnimation("Jump");
                jumpToFall = loadAnimation("Jump_to_Fall");
            }

            if(fishType == FishType.LavaBall)
            {
                fall = loadAnimation("Fall");
                fallToJump = loadAnimation("Fall_to_Jump");
                jump = loadAnimation("Jump");
                jumpToFall = loadAnimation("Jump_to_Fall");
                idle = loadAnimation("Idle");
                fallToIdle = loadAnimation("Fall_to_Idle");
                idleToJump = loadAnimation("Idle_to_Jump");
            }

            startAnimation = jump;

            if (SequenceEngine.isContainSequence(script))
            {
                engine = new SequenceEngine(this, script, level);
            }

            initialPosition = world;

            // TIME_TO_WAIT is split evenly between the pause before a jump and the pause after
            // landing; e.g. 2 gives 1 second each. Values are parsed with the invariant culture,
            // so the script uses a dot as the decimal separator.
            string[] action = Utils.findAction(script, "TIME_TO_WAIT");
            if (action != null)
            {
                float value = Single.Parse(action[0], CultureInfo.InvariantCulture);
                machine.timeToWaitBeforeJump = value * 0.5f;
                machine.timeToWait = value * 0.5f;
            }

            // Script values override the machine's defaults, including the Fish02 and Fish03
            // values set in its constructor, because the machine already exists when content
            // loads.
            action = Utils.findAction(script, "JUMP_VELOCITY");
            if (action != null)
            {
                machine.jumpVelocity = Single.Parse(action[0], CultureInfo.InvariantCulture);
            }

            action = Utils.findAction(script, "HORIZONTAL_VELOCITY");
            if (action != null)
            {
                machine.horizontalVelocity = Single.Parse(action[0], CultureInfo.InvariantCulture);
            }

            // TIME_OFFSET is read after TIME_TO_WAIT, so it adds to the parsed pre-jump pause
            // instead of being overwritten; e.g. TIME_TO_WAIT 2 and TIME_OFFSET 0.5 give 1.5
            // seconds before the jump.
            action = Utils.findAction(script, "TIME_OFFSET");
            if (action != null)
            {
                float offset = Single.Parse(action[0], CultureInfo.InvariantCulture);
                machine.timeToWaitBeforeJump += offset;
            }

            noParticles = Utils.findBoolValue(script, "NO_PARTICLES", false);

            isImmortal = true;
        }

        /// <summary>
        /// Called when FallState begins: plays jumpToFall and then fall, and re-arms the water
        /// entry effect for the coming landing.
        /// </summary>
        public void initFall()
        {
            animation = jumpToFall;
            nextAnimaction = fall;
            animationTime = 0;

            enterWaterParticlePlayed = false;
        }

        /// <summary>
        /// Plays the wind-up clip, idleToJump for the types that rest in Wait and moveToJump for
        /// the types that move, then queues jump. WaitState waits for that queued jump clip before
        /// it shifts to JumpState.
        /// </summary>
        public void initJump()
        {
            if (fishType == FishType.Fish01 || fishType == FishType.LavaBall)
            {
                animation = idleToJump;
            }
            else 
            {
                animation = moveToJump;
            }
            nextAnimaction = jump;
            animationTime = 0;
        }

        /// <summary>
        /// Only meaningful for Fish02 and Fish03, the only types that load fallToMove and move and
        /// the only ones FallState sends to MoveState.
        /// </summary>
        public void initMove()
        {
            animation = fallToMove;
            nextAnimaction = move;
            animationTime = 0;
        }

        /// <summary>
        /// Order matters: position advances with the velocity left by the previous state update,
        /// region collisions run on the new position, and only then does the state machine change
        /// velocity for the next update.
        /// </summary>
        public override void UpdateForEnemy()
        {
            if (engine != null)
            {
                engine.update(timeUnit);
            }

            world += velocity * timeUnit;

            regionCollisionHandler(level);

            machine.SynchronousUpdate(TimeSpan.FromSeconds(timeUnit));

            updateProtectionTime();
            // The queued clip swaps in once animationTime has passed the current clip's total
            // time, and animationTime restarts at 0.
            if (nextAnimaction != null && animation.totalAnimationTime < animationTime)
            {
                animation = nextAnimaction;
                nextAnimaction = null;
                animationTime = 0;
            }
            
            // Fires on the first update without an EnterWater call that follows one with a call.
            // Particles honour NO_PARTICLES, but the lava sound in world 2 plays either way.
            if (wasInWater && !isInWater)
            {
                if (!noParticles)
                {
                    if (level.WorldNumber == 1)
                    {
                        TheGame.Get.ParticleManager.TriggerParticle("waterOut", world + collisionBox.center + new Vector3(0, 27, 0));
                        Level.Get.playSound("Water_Out", WorldCenter);
                    }
                    if (level.WorldNumber == 2)
                    {
                        TheGame.Get.ParticleManager.TriggerParticle("lavaOut", world + collisionBox.center + new Vector3(0, 9, 0));
                    }
                }
                if (level.WorldNumber == 2)
                {
                    level.playSound(CommonTools.Random.Next(2) == 0 ? "Lawa_In" : "Lawa_In2", world);
                }

            }
            // Carries this update's flag forward and clears it, so EnterWater must be called again
            // during the next update to keep the enemy counted as in the water.
            wasInWater = isInWater;
            isInWater = false;
        }

        /// <summary>
        /// Resets the sequence engine and forces WaitState, whose entry snaps the enemy back to
        /// initialPosition and zeroes its velocity. Both water flags are set true so the next
        /// update plays no exit effect.
        /// </summary>
        public override void reset()
        {
            base.reset();

            if (engine != null)
            {
                engine.reset();
            }
            machine.Shift(typeof(FishStateMachine.WaitState));

            isInWater = true;
            wasInWater = true;
        }

        /// <summary>
        /// Entry effects play once per fall, since only initFall clears enterWaterParticlePlayed;
        /// repeated calls while submerged only keep isInWater set.
        /// </summary>
        public override void EnterWater()
        {
            isInWater = true;

            if (!enterWaterParticlePlayed)
            {
                if (!noParticles)
                {
                    if (level.WorldNumber == 1)
                    {
                        TheGame.Get.ParticleManager.TriggerParticle("waterIn", world + collisionBox.center + new Vector3(0, 13, 0));
                        Level.Get.playSound("Water_Out", WorldCenter);
                    }
                    if (level.WorldNumber == 2)
                    {
                        TheGame.Get.ParticleManager.TriggerParticle("lavaIn", world + collisionBox.center + new Vector3(0, -9, 0));
                    }
                }
                if (level.WorldNumber == 2)
                {
                    level.playSound(CommonTools.Random.Next(2) == 0 ? "Lawa_In" : "Lawa_In2", world);
                }

                enterWaterParticlePlayed = true;
            }
        }

        /// <summary>
        /// States read and write the enemy's private fields through fish. The tuning fields below
        /// can be replaced by LoadContentForEnemy after this constructor runs.
        /// </summary>
        private class FishStateMachine : StateMachineComponent
        {
            EnemyFish01 fish;

            public FishStateMachine(EnemyFish01 fish)
            {
                this.fish = fish;
                AddState(new WaitState(this));
                AddState(new JumpState(this));
                AddState(new FallState(this));
                AddState(new MoveState(this));

                // The field initializers below run before this body, so these values replace the
                // defaults for Fish02 and Fish03; script values can still replace them later.
                if (fish.fishType == FishType.Fish02 || fish.fishType == FishType.Fish03)
                {
                    timeToWait = 0f;
                    jumpVelocity = 1400f;
                    horizontalVelocity = -330;
                }
            }

            /// <summary>
            /// Adds gravity scaled by 0.6 to the vertical velocity only; the horizontal speed stays
            /// as JumpState or MoveState set it.
            /// </summary>
            private void updateVelocity(TimeSpan timeSpan)
            {
                    fish.velocity += new Vector3(0.0f, Configuration.FORCE_GRAVITY * 0.6f * timeSpan.TotalSecondsF(), 0.0f);
            }

            public float horizontalVelocity = 0.0f;

            public float timeToWaitBeforeJump = 1.0f;

            public float timeToWait = 0.1f;

            public float jumpVelocity = 1200f;

            /// <summary>
            /// MoveState returns at this fraction of horizontalVelocity in the opposite direction;
            /// e.g. -330 gives +165.
            /// </summary>
            float returnSpeedModifier = 0.5f;

            public class FishState : State
            {
                protected FishStateMachine machine;

                public FishState(FishStateMachine machine)
                    : base(machine)
                {
                    this.machine = machine;
                }
            }

            class JumpState : FishState
            {
                public JumpState(FishStateMachine machine)
                    : base(machine)
                {
                }

                /// <summary>
                /// Launches with horizontalVelocity sideways and jumpVelocity in negative Y.
                /// initJump runs only if the jump clip is not already playing: coming from
                /// WaitState it already is, and coming from MoveState the moveToJump wind-up plays
                /// first. Direction stays unchanged when horizontalVelocity is 0.
                /// </summary>
                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);
                    machine.fish.UpdateAlways = true;

                    machine.fish.velocity = new Vector3(machine.horizontalVelocity, -machine.jumpVelocity, 0);

                    if (machine.fish.animation != machine.fish.jump)
                    {
                        machine.fish.initJump();
                    }

                    if (machine.horizontalVelocity < 0)
                    {
                        machine.fish.direction = Direction.Left;
                    }

                    if (machine.horizontalVelocity > 0)
                    {
                        machine.fish.direction = Direction.Right;
                    }
                }

                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);
                    MachineAs<FishStateMachine>().updateVelocity(timeSpan);

                    // Falling begins once gravity has turned the vertical velocity positive; the
                    // particle below still fires on this update.
                    if (MachineAs<FishStateMachine>().fish.velocity.Y > 0)
                    {
                        Shift(typeof(FallState));
                    }

                    if (machine.fish.level.WorldNumber == 1)
                    {
                        TheGame.Get.ParticleManager.TriggerParticle("fishJump", machine.fish.world + machine.fish.collisionBox.center + new Vector3(0, 0, 0));
                    }
                    if (machine.fish.level.WorldNumber == 2)
                    {
                        TheGame.Get.ParticleManager.TriggerParticle("lavaBallJump", machine.fish.world + machine.fish.collisionBox.center + new Vector3(0, 0, 0));
                    }
                }
            }

            class FallState : FishState
            {
                public FallState(FishStateMachine machine)
                    : base(machine)
                {
                }

                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);
                    MachineAs<FishStateMachine>().fish.initFall();
                }

                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);

                    machine.updateVelocity(timeSpan);

                    // Landing is detected when world.Y passes initialPosition.Y in the positive
                    // direction. The resting types mark the wait as post-jump before shifting, so
                    // WaitState applies timeToWait and the group check.
                    if (machine.fish.world.Y > machine.fish.initialPosition.Y)
                    {
                        if (machine.fish.fishType == FishType.Fish01 || machine.fish.fishType == FishType.LavaBall)
                        {
                            machine.FindStateByType<WaitState>().waitingAfterJump = true;                            
                            Shift(typeof(WaitState));
                        }
                        else
                        {
                            Shift(typeof(MoveState));
                        }
                    }
                    if (machine.fish.level.WorldNumber == 1)
                    {
                        TheGame.Get.ParticleManager.TriggerParticle("fishJump", machine.fish.world + machine.fish.collisionBox.center + new Vector3(0, 0, 0));
                    }
                    if (machine.fish.level.WorldNumber == 2)
                    {
                        TheGame.Get.ParticleManager.TriggerParticle("lavaBallJump", machine.fish.world + machine.fish.collisionBox.center + new Vector3(0, 0, 0));
                    }
                }
            }

            /// <summary>
            /// waitingAfterJump chooses between the pause after landing and the pause before the
            /// next jump; FallState sets it and the Update below clears it.
            /// </summary>
            public class WaitState : FishState
            {
                public bool waitingAfterJump = false;

                public WaitState(FishStateMachine machine)
                    : base(machine)
                {
                }

                /// <summary>
                /// Snaps back to the resting point and stops. fallToIdle and then idle play unless
                /// one of them is already playing, so shifting into this state again does not
                /// restart the idle sequence.
                /// </summary>
                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);
                    machine.fish.UpdateAlways = false;

                    machine.fish.world = machine.fish.initialPosition;
                    machine.fish.velocity = Vector3.Zero;

                    if (machine.fish.animation != machine.fish.fallToIdle && machine.fish.animation != machine.fish.idle)
                    {
                        machine.fish.animation = machine.fish.fallToIdle;
                        machine.fish.nextAnimaction = machine.fish.idle;
                    }
                }

                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);

                    // After landing, each update in which any EnemyFish01 in the group is not yet
                    // in WaitState shifts this state into itself. Once more than timeToWait
                    // seconds have passed in the state, the flag is cleared and the state is
                    // re-entered, handing over to the pre-jump pause.
                    if (waitingAfterJump)
                    {
                        bool allEnemiesFinishJump = true;
                        foreach (Enemy e in machine.fish.group)
                        {
                            if (e is EnemyFish01 && !((e as EnemyFish01).machine.CurrentState is WaitState))
                            {
                                allEnemiesFinishJump = false;
                            }
                        }

                        if (!allEnemiesFinishJump)
                        {
                            Shift(typeof(WaitState));
                        }

                        if (machine.TimeInActiveState > machine.timeToWait)
                        {
                            waitingAfterJump = false;
                            Shift(typeof(WaitState));
                        }                        
                    }
                    else
                    {
                        // Before jumping: once timeToWaitBeforeJump has passed, an idle clip
                        // starts the wind-up through initJump. The shift to JumpState happens only
                        // after the queued jump clip has taken over, so the launch waits for the
                        // wind-up to finish; nothing happens while fallToIdle is playing.
                        if (machine.TimeInActiveState > machine.timeToWaitBeforeJump)
                        {
                            if (machine.fish.animation == machine.fish.idle)
                            {
                                machine.fish.initJump();
                            }
                            else if (machine.fish.animation == machine.fish.jump)
                            {
                                 Shift(typeof(JumpState));
                            }
                        }
                    }
                }
            }

            class MoveState : FishState
            {
                public MoveState(FishStateMachine machine)
                    : base(machine)
                {
                }

                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);

                    // Drifts back opposite to the jump direction at returnSpeedModifier times its
                    // speed and faces that way.
                    machine.fish.velocity = new Vector3(-machine.horizontalVelocity * machine.returnSpeedModifier, 0, 0);

                    if (machine.horizontalVelocity < 0)
                    {
                        machine.fish.direction = Direction.Right;
                    }

                    if (machine.horizontalVelocity > 0)
                    {
                        machine.fish.direction = Direction.Left;
                    }

                    machine.fish.initMove();
                }

                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);

                    // Jumps again once the enemy has crossed back over initialPosition.X in its
                    // return direction. For example, horizontalVelocity -330 jumps to the left, so
                    // the return ends when world.X exceeds the start; a horizontalVelocity of zero
                    // jumps again at once.
                    if ((machine.horizontalVelocity > 0 && machine.fish.world.X < machine.fish.initialPosition.X)
                    || (machine.horizontalVelocity < 0 && machine.fish.world.X > machine.fish.initialPosition.X)
                    || (machine.horizontalVelocity == 0))
                    {
                        Shift(typeof(JumpState));
                    }
                }
            }
        }
    }
}
