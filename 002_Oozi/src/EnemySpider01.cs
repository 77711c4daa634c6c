/*
 * Drives a spider enemy through a nested state machine whose behaviour depends on a type chosen
 * from its script at load time. Walking spiders patrol the ground. Jumping spiders leap up, hang
 * from the ceiling and drop back. Climbing spiders follow a script sequence while their state only
 * picks up or down animations. Each UpdateForEnemy ticks the protection timer, advances the
 * sequence engine if one exists, runs the current state with the frame time and then handles
 * region collisions. The states reach the spider's animations, velocity and position through the
 * machine's spider field, and every contact goes through makeDamage, which respects the player's
 * protection.
 */
namespace Oozi
{
    using System;
    using IndieEngine;
    using IndieEngine.Components;
    using Microsoft.Xna.Framework;

    public class EnemySpider01 : Enemy, ISequence
    {
        // animation definition
        private Oozi.Model.AnimationDefinition move;
        private Oozi.Model.AnimationDefinition hit;
        private Oozi.Model.AnimationDefinition stomp;
        private Oozi.Model.AnimationDefinition fall;
        private Oozi.Model.AnimationDefinition fallToStand;
        private Oozi.Model.AnimationDefinition hang;
        private Oozi.Model.AnimationDefinition hangToFall;
        private Oozi.Model.AnimationDefinition jump;
        private Oozi.Model.AnimationDefinition jumpToFall;
        private Oozi.Model.AnimationDefinition jumpToHang;
        private Oozi.Model.AnimationDefinition stand;
        private Oozi.Model.AnimationDefinition standToJump;
        private Oozi.Model.AnimationDefinition moveDown;
        private Oozi.Model.AnimationDefinition moveDownToMoveUp;
        private Oozi.Model.AnimationDefinition moveUp;
        private Oozi.Model.AnimationDefinition moveUpToMoveDown;

        /// <summary>
        /// Owns the four spider states; it is created in the constructor so LoadContentForEnemy can
        /// already set its type and tuning values.
        /// </summary>
        private SpiderStateMachine machine;
        
        private Vector3 initialPosition;
        /// <summary>
        /// World position captured when a jump starts; a landing snaps back to it, so repeated
        /// jumps do not drift.
        /// </summary>
        private Vector3 jumpInitialPosition;

        // sequence engine
        private SequenceEngine engine;

        /// <summary>
        /// Damages the player only when the player is not protected, then arms this spider's own
        /// protection time.
        /// </summary>
        private void makeDamage()
        {
            if (!Level.Get.player.isProtected())
            {
                Level.Get.player.makeDamage(this);
                machine.spider._protectionTime = Configuration.ENEMY_HIT_PROTECTION_TIME;
            }
        }

        public EnemySpider01(Oozi.Model.ModelGameObject gameObject)
            : base(gameObject)
        {
            machine = new SpiderStateMachine(this);
        }

        public override void LoadContentForEnemy()
        {
            move = loadAnimation("Move");
            hit = loadAnimation("Hit");
            stomp = loadAnimation("Stomp");
            fall = loadAnimation("Fall");
            fallToStand = loadAnimation("Fall_to_Stand");
            hang = loadAnimation("Hang");
            hangToFall = loadAnimation("Hang_to_Fall");
            jump = loadAnimation("Jump");
            jumpToFall = loadAnimation("Jump_to_Fall");
            jumpToHang = loadAnimation("Jump_to_Hang");
            stand = loadAnimation("Stand");
            standToJump = loadAnimation("Stand_To_Jump");
            // Made non-looping so isAnimationFinished can report the end of the take-off, which
            // gates the shift to StateJumping.
            standToJump.isLooped = false;
            moveDown = loadAnimation("MoveDown");
            moveDownToMoveUp = loadAnimation("MoveDown_To_MoveUp");
            moveUp = loadAnimation("MoveUp");
            moveUpToMoveDown = loadAnimation("MoveUp_To_MoveDown");

            startAnimation = move;

            // The type defaults to Walking, becomes Jumping when JUMP_VELOCITY is non-zero, and
            // becomes Climbing when a sequence exists, overriding both. The wait times keep their
            // field defaults of 1 second when the script omits them, and TIME_OFFSET defaults to
            // 0.
            machine.type = SpiderStateMachine.SpiderType.Walking;
            machine.timeToWaitOnGround = Oozi.Model.Utils.findFloatValue(script, "TIME_TO_WAIT_ON_GROUND", machine.timeToWaitOnGround);
            machine.timeToWaitHanging = Oozi.Model.Utils.findFloatValue(script, "TIME_TO_WAIT_HANGING", machine.timeToWaitHanging);
            machine.jumpVelocity = Oozi.Model.Utils.findFloatValue(script, "JUMP_VELOCITY", machine.jumpVelocity);
            machine.timeOffset = Oozi.Model.Utils.findFloatValue(script, "TIME_OFFSET", 0f);
            
            if (machine.jumpVelocity != 0f)
            {
                machine.type = SpiderStateMachine.SpiderType.Jumping;
            }

            if (SequenceEngine.isContainSequence(script))
            {
                engine = new SequenceEngine(this, script, level);
                machine.type = SpiderStateMachine.SpiderType.Climbing;
                // Climbing spiders enter StateClimbing here; reset keeps them there because it
                // shifts only the other types back to StateOnGround.
                machine.Shift(typeof(SpiderStateMachine.StateClimbing));
            }

            initialPosition = world;
            startPosition = world;
            collisionType = Oozi.Model.CollisionType.Unknown;
        }

        public override void reset()
        {
            base.reset();

            if (engine != null) { engine.reset(); }

            // Non-climbing spiders restart on the ground, and StateOnGround.OnEnter also zeroes
            // their ground wait timer.
            if (machine.type != SpiderStateMachine.SpiderType.Climbing)
            {
                machine.Shift(typeof(SpiderStateMachine.StateOnGround));
            }
        }

        /// <summary>
        /// Left empty, so player contact is handled only by the checks inside the spider states.
        /// </summary>
        public override void collisionWithPlayerHandler(Level level)
        {
        }

        public override void UpdateForEnemy()
        {
            updateProtectionTime();

            // The sequence engine runs before the state machine, so the climbing state sees the
            // current sequence step. timeUnit, in seconds, is converted to a TimeSpan for the
            // machine.
            if (engine != null) { engine.update(timeUnit); }

            machine.SynchronousUpdate(TimeSpan.FromSeconds(timeUnit));

            regionCollisionHandler(level);
        }

        private class SpiderStateMachine : StateMachineComponent
        {
            public enum SpiderType
            {
                Walking,
                Jumping,
                Climbing,
            }
            /// <summary>
            /// Set during LoadContentForEnemy and read by the states to choose their behaviour.
            /// </summary>
            public SpiderType type;

            public EnemySpider01 spider;
            public float jumpVelocity;
            /// <summary>
            /// Seconds spent grounded before a jump and seconds spent hanging before dropping; both
            /// default to 1.
            /// </summary>
            public float timeToWaitOnGround = 1f;
            public float timeToWaitHanging = 1f;
            /// <summary>
            /// Extra seconds added to timeToWaitOnGround when deciding to jump.
            /// </summary>
            public float timeOffset;

            public SpiderStateMachine(EnemySpider01 spider)
            {
                this.spider = spider;
                // All four states are registered up front, and Shift later selects one by its
                // type.
                AddState(new StateOnGround(this));
                AddState(new StateJumping(this));
                AddState(new StateHanging(this));
                AddState(new StateClimbing(this));
            }

            /// <summary>
            /// Base for the spider states; it keeps a typed reference to the machine so each state
            /// can reach the spider and its tuning fields.
            /// </summary>
            public class SpiderState : State
            {
                protected SpiderStateMachine machine;

                public SpiderState(SpiderStateMachine machine) : base(machine)
                {
                    this.machine = machine;
                }
            }

            public class StateOnGround : SpiderState
            {
                /// <summary>
                /// Grounded time accumulated toward the next jump; reset on each entry to the
                /// state.
                /// </summary>
                private float timeWaitingOnGround;
                public StateOnGround(SpiderStateMachine machine)  : base(machine)
                {
                }

                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);
                    // Only a jumping spider that enters this state is landing, so only it plays
                    // the landing transition, particle and sound; walking spiders enter silently.
                    if (machine.type == SpiderType.Jumping)
                    {
                        machine.spider.animation = machine.spider.fallToStand;
                        machine.spider.nextAnimation = machine.spider.stand;
                        TheGame.Get.ParticleManager.TriggerParticle(
                            "enemyLand",
                            machine.spider.world + machine.spider.collisionBox.center + new Vector3(0, 0, 0));
                        Level.Get.playSound("Player_Land1", machine.spider.WorldCenter);
                    }

                    timeWaitingOnGround = 0f;
                }

                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);

                    if(machine.type == SpiderType.Walking)
                    {
                        machine.spider.groundMoveHandler(Level.Get);
                    }
                    // A jumping spider stands still while grounded: speed and velocity are zeroed,
                    // but groundMoveHandler still runs every update.
                    if (machine.type == SpiderType.Jumping)
                    {
                        machine.spider.MOVE_SPEED = 0;
                        machine.spider.velocity = Vector2.Zero;
                        machine.spider.groundMoveHandler(Level.Get);
                    }

                    // check hit collision
                    if (machine.spider.isCollisionWithPlayer(Level.Get, new Vector3(machine.spider.StompBoxExtension, 0, 0)) && Level.Get.player.isStomping())
                    {
                        // Contact uses the collision box widened by StompBoxExtension on X. A
                        // stomping player triggers the stomp animation, a hit collision triggers
                        // the hit animation, and plain contact only deals damage; every branch
                        // goes through makeDamage.
                        machine.spider.animation = machine.spider.stomp;
                        machine.spider.makeDamage();
                    }
                    else if (machine.spider.isHitCollisionWithPlayer(Level.Get))
                    {
                        machine.spider.animation = machine.spider.hit;
                        machine.spider.makeDamage();
                    }
                    else if (machine.spider.isCollisionWithPlayer(Level.Get, new Vector3(machine.spider.StompBoxExtension, 0, 0)))
                    {
                        machine.spider.makeDamage();
                    }

                    // finish animtion from hit
                    if (machine.spider.animation == machine.spider.stomp || machine.spider.animation == machine.spider.hit)
                    {
                        // When a stomp or hit reaction finishes, the spider returns to its base
                        // animation: move for walkers, stand for all other types.
                        if (machine.spider.isAnimationFinished())
                        {
                            if (machine.type == SpiderType.Walking)
                            {
                                machine.spider.animation = machine.spider.move;
                            }
                            else
                            {
                                machine.spider.animation = machine.spider.stand;
                            }
                        }
                    }

                    // Grouped jumping spiders wait together. The ground timer advances only while
                    // every EnemySpider01 in _group is in StateOnGround, so one spider still in
                    // the air holds back the others.
                    if (machine.type == SpiderType.Jumping)
                    {
                        bool goright = true;
                        foreach (Enemy e in machine.spider._group)
                        {
                            if (e is EnemySpider01 && !((e as EnemySpider01).machine.CurrentState is SpiderStateMachine.StateOnGround))
                            {
                                goright = false;
                            }
                        }

                        if (goright)
                        {
                            timeWaitingOnGround += timeSpan.TotalSecondsF();
                        }

                        // Example: with timeToWaitOnGround 1 and timeOffset 0.5, the take-off
                        // starts once more than 1.5 s of all-grounded time has built up.
                        // standToJump is assigned each update until it finishes, then the take-off
                        // position is stored and the jump begins.
                        if (timeWaitingOnGround > machine.timeToWaitOnGround + machine.timeOffset)
                        {
                            machine.spider.animation = machine.spider.standToJump;
                            if (machine.spider.isAnimationFinished())
                            {
                                machine.spider.jumpInitialPosition = machine.spider.world;
                                Shift(typeof (StateJumping));
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Handles the airborne part of a jump cycle, both the launch from the ground and the
            /// drop from a hang.
            /// </summary>
            private class StateJumping : SpiderState
            {
                public StateJumping(SpiderStateMachine machine) : base(machine)
                {
                }

                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);
                    // Coming from the ground, the spider is launched with negative Y velocity.
                    // Coming from a hang, it keeps the downward velocity set by StateHanging and
                    // shows the fall animation.
                    if (previousState is StateOnGround)
                    {
                        machine.spider.animation = machine.spider.jump;
                        machine.spider.velocity = new Vector2(0, -machine.jumpVelocity);
                    }

                    if (previousState is StateHanging)
                    {
                        machine.spider.animation = machine.spider.fall;
                    }
                }

                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);

                    // Gravity is applied at 60% of Configuration.FORCE_GRAVITY, then the position
                    // is integrated over the frame and obslugaKolizji runs before the checks
                    // below.
                    machine.spider.velocity += new Vector2(0, timeSpan.TotalSecondsF() * Configuration.FORCE_GRAVITY * 0.6f);

                    machine.spider.world += machine.spider.velocity.toVector3() * timeSpan.TotalSecondsF();
                    machine.spider.obslugaKolizji();

                    // check hit collision
                    if (machine.spider.isCollisionWithPlayer(Level.Get, new Vector3(machine.spider.StompBoxExtension, 0, 0)))
                    {
                        machine.spider.makeDamage();
                    }

                    // Once vertical velocity turns positive, the jump animation changes to
                    // jump-to-fall and then loops fall.
                    if (machine.spider.velocity.Y > 0 && machine.spider.animation == machine.spider.jump)
                    {
                        machine.spider.animation = machine.spider.jumpToFall;
                        machine.spider.nextAnimation = machine.spider.fall;
                    }

                    // Collision results are ignored for the first 0.3 s in the state, so contact
                    // at the launch point cannot end the jump at once.
                    if (machine.TimeInActiveState > 0.3f)
                    {
                        if (machine.spider.velocity.Y > 0 && machine.spider.forceCollision.Y != 0)
                        {
                            // Hitting something while falling returns the spider to its stored
                            // take-off position and lands it; hitting something while rising makes
                            // it hang.
                            machine.spider.world = machine.spider.jumpInitialPosition;
                            Shift(typeof (StateOnGround));
                        }
                        if (machine.spider.velocity.Y < 0 && machine.spider.forceCollision.Y != 0)
                        {
                            Shift(typeof (StateHanging));
                        }
                    }
                }
            }

            private class StateHanging : SpiderState
            {
                public StateHanging(SpiderStateMachine machine) : base(machine)
                {
                }

                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);

                    // Hanging starts with the jump-to-hang transition and loops hang afterwards,
                    // with a particle and a landing sound.
                    machine.spider.animation = machine.spider.jumpToHang;
                    machine.spider.nextAnimation = machine.spider.hang;
                    TheGame.Get.ParticleManager.TriggerParticle(
                        "spiderHang",
                        machine.spider.world + machine.spider.collisionBox.center + new Vector3(0, 0, 0));
                    Level.Get.playSound("Player_Land1", machine.spider.WorldCenter);

                }

                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);
                    // check hit collision
                    if (machine.spider.isCollisionWithPlayer(Level.Get, new Vector3(machine.spider.StompBoxExtension, 0, 0)))
                    {
                        machine.spider.makeDamage();
                    }

                    // After timeToWaitHanging seconds the hang-to-fall animation plays. Only when
                    // it finishes does the spider get 200 units of downward velocity and return to
                    // StateJumping to fall.
                    if (machine.TimeInActiveState > machine.timeToWaitHanging)
                    {
                        machine.spider.animation = machine.spider.hangToFall;
                        if (machine.spider.isAnimationFinished())
                        {
                            machine.spider.velocity = new Vector2(0, 200);
                            Shift(typeof (StateJumping));
                        }
                    }
                }
            }

            /// <summary>
            /// Used only by the Climbing type. Movement comes from the sequence engine, so this
            /// state only deals contact damage and picks animations, and it reads engine, which
            /// exists for that type.
            /// </summary>
            public class StateClimbing : SpiderState
            {
                public StateClimbing(SpiderStateMachine machine) : base(machine)
                {
                }

                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);
                    
                    machine.spider.animation = machine.spider.moveDown;
                }

                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);

                    // check hit collision
                    if (machine.spider.isCollisionWithPlayer(Level.Get, new Vector3(machine.spider.StompBoxExtension, 0, 0)))
                    {
                        machine.spider.makeDamage();
                    }

                    // check direction
                    if (machine.spider.engine.sequence is SequenceMove)
                    {
                        // A positive Y step in the current SequenceMove turns an up-facing spider
                        // to face down, and a negative step does the reverse. Each turn plays its
                        // transition and queues the matching loop.
                        var move = machine.spider.engine.sequence as SequenceMove;

                        if (move.move.Y > 0 && machine.spider.animation == machine.spider.moveUp || 
                            machine.spider.animation == machine.spider.move)
                        {
                            machine.spider.animation = machine.spider.moveUpToMoveDown;
                            machine.spider.nextAnimation = machine.spider.moveDown;
                        }

                        if (move.move.Y < 0 && machine.spider.animation == machine.spider.moveDown || 
                            machine.spider.animation == machine.spider.move)
                        {
                            machine.spider.animation = machine.spider.moveDownToMoveUp;
                            machine.spider.nextAnimation = machine.spider.moveUp;
                        }
                    }
                }
            }
        }
    }
}
