/*
 * Runs a staged boss fight in which a state machine nested in the enemy drives its animations,
 * attacks and arena changes. Each frame, UpdateForEnemy steps the machine and then checks how
 * close the boss is to the player to decide contact damage. States pass control through shared
 * flags on StateIdle, the WasHit flag on StateRetreat, the reversed flags on StateAttack03 and
 * StateAttack04, and the machine's cycle counter. The boss, its pool of bombs, the falling rocks,
 * the movable ground segments and the lava layers form the shared state that every attack reads or
 * moves. After two successful bomb hits in vulnerable phases, a third hit leads to StateDead and
 * the level-complete screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using IndieEngine.Components;
using Oozi.Model;
using IndieEngine;
using IndieEngine.Components.D2;
namespace Oozi
{
    public class EnemyBoss02 : Enemy, ISequence
    {
        /// <summary>
        /// Moving the boss to or from the background switches three things together: while on the
        /// background it is not drawn, deals no contact damage and is scaled to 0.85; in front it
        /// is drawn, deals damage and has scale 1.
        /// </summary>
        public bool IsOnBackground { 
            get { return isOnBackground; }
            set
            { 
                isOnBackground = value;
                DrawEnabled = !value;
                dealsDamage = !value;
                Scale = value ? 0.85f : 1;
            }
        }
        private bool isOnBackground;
        /// <summary>
        /// Set only through IsOnBackground, except in StateDead, which clears it directly so that a
        /// dead boss cannot hurt the player.
        /// </summary>
        private bool dealsDamage;

        #region Animations definitions
        private AnimationDefinition attack01;
        private AnimationDefinition attack02;
        private AnimationDefinition attack03Start;
        private AnimationDefinition attack03End;
        private AnimationDefinition attack04Start;
        private AnimationDefinition attack04End;
        private AnimationDefinition attack05Start;
        private AnimationDefinition attack05End;
        private AnimationDefinition attack06;
        private AnimationDefinition fall;
        private AnimationDefinition fallToIdle;
        private AnimationDefinition idle;
        private AnimationDefinition idleToJump;
        private AnimationDefinition impactFall;
        private AnimationDefinition impactFallToStun;
        private AnimationDefinition jump;
        private AnimationDefinition stun;
        private AnimationDefinition stunToJump;
        private AnimationDefinition stunDead;
        private AnimationDefinition stunHit;
        #endregion

        /// <summary>
        /// Owns all boss behaviour; the constructor creates it, UpdateForEnemy steps it, and reset,
        /// die and the states themselves shift it.
        /// </summary>
        private BossStateMachine machine;
        private Vector3 initialPosition;
        /// <summary>
        /// A fixed pool filled in LoadContentForEnemy; bombs are recycled by SpawnBomb rather than
        /// created during the fight.
        /// </summary>
        private List<MachineBomb> bombs = new List<MachineBomb>();
        /// <summary>
        /// Reuses the first dead bomb in the pool and places it falling at the given point; if all
        /// 20 are alive, the call does nothing and no bomb appears.
        /// </summary>
        private void SpawnBomb(Vector3 world, bool isBroken)
        {
            foreach (MachineBomb bomb in bombs)
            {
                if (bomb.dead == true)
                {
                    bomb.reset();
                    bomb.dead = false;
                    bomb.world = world;
                    bomb.isBroken = isBroken;
                    // The fuse is 10 in the first cycle and on easy; on normal it drops to 7 from
                    // the second cycle onward.
                    bomb.timeLeft = machine.cycle == 0 ? 10 : (TheGame.Get.GameState.IsEasy) ? 10 : 7;
                    bomb.stage = MachineCarriedItem.Stage.Falling;
                    bomb.maxFallSpeed = 500;
                    break;
                }
            }
        }
        /// <summary>
        /// Created once in StateVersusScreen's constructor and only switched on and off afterward.
        /// </summary>
        private D2Component versusScreen;
        private D2GameScreenElement versusScreenElement;

        /// <summary>
        /// Filled lazily on the first UpdateForEnemy call that finds it empty; StateAttack02 resets
        /// these rocks and watches the first one.
        /// </summary>
        private List<EnemyFall> fallingRocks = new List<EnemyFall>();
        /// <summary>
        /// Held in reverse of the machine layer's order because LoadContentForEnemy inserts each
        /// segment at index 0; the attack states index it from 0 to 8, so the level needs at least
        /// nine segments.
        /// </summary>
        private List<MachineMovingGround> movingGrounds = new List<MachineMovingGround>();
  
        /// <summary>
        /// The boss's collision-box centre shifted 80 down; recomputed near the end of
        /// UpdateForEnemy, so states read the previous frame's value for sounds, bomb hits and the
        /// player-distance test.
        /// </summary>
        private Vector3 realPosition;
        public EnemyBoss02(ModelGameObject gameObject) : base(gameObject)
        {

            // Building the machine also builds every state, which in turn creates the versus
            // screen UI.
            machine = new BossStateMachine(this);
            UpdateAlways = true;
        }
        /// <summary>
        /// Applies the same offset to the four water and lava tile layers and forces them to draw
        /// every tile; layers with other names are left alone.
        /// </summary>
        public void SetLavaOffset(Vector3 offset)
        {
            foreach (DrawableGameComponent dr in level.layers)
            {
                if (dr is LevelLayerTile)
                {
                    LevelLayerTile tile = dr as LevelLayerTile;
                    if (tile.name.Equals("Tiles_Water_Back") || tile.name.Equals("Tiles_Water_Front") || tile.name.Equals("Tiles_Lava_Back") || tile.name.Equals("Tiles_Lava_Front"))
                    {
                        tile.DrawAllTiles = true;
                        tile.TilesOffset = offset;
                    }
                }
            }
        }
        /// <summary>
        /// Loads every animation clip, fills the bomb pool, collects the moving ground segments and
        /// fixes the start position used by reset and the states.
        /// </summary>
        public override void LoadContentForEnemy()
        {
            attack01 = this.loadAnimation("attack_01");
            attack02 = this.loadAnimation("attack_02");
            attack03Start = this.loadAnimation("attack_03_Start");
            attack03End = this.loadAnimation("attack_03_End");
            attack04Start = this.loadAnimation("attack_04_Start");
            attack04End = this.loadAnimation("attack_04_End");
            attack05Start = this.loadAnimation("attack_05_Start");
            attack05End = this.loadAnimation("attack_05_End");
            attack06 = this.loadAnimation("attack_06");
            fall = this.loadAnimation("fall");
            fallToIdle = this.loadAnimation("fall_To_Idle");
            // Not looping, because StateRetreat waits for this clip to finish before going back to
            // idle.
            fallToIdle.isLooped = false;
            idleToJump = this.loadAnimation("idle_To_Jump");
            impactFall = this.loadAnimation("impactFall");
            impactFallToStun = this.loadAnimation("impactFall_To_Stun");
            jump = this.loadAnimation("jump");
            stun = this.loadAnimation("stun");
            stunToJump = this.loadAnimation("stun_To_Jump");
            stunDead = this.loadAnimation("stunDead");
            // Not looping, because StateDead waits for this clip to finish before showing the
            // level-complete screen.
            stunDead.isLooped = false;
            stunHit = this.loadAnimation("stunHit");

            idle = loadAnimation("Idle");
            
            // The boss never takes normal damage; it is beaten only by the bomb hits counted in
            // StateVulnerable and StateRetreat.
            isImmortal = true;

            startAnimation = idle;
            // A pool of 20 bombs bounds how many can be alive at once during StateAttack01.
            for (int i = 0; i < 20; i++)
                bombs.Add(MachineBomb.CreateBomb(level, gameObject, 976));
            
            foreach(Machine machine in level.machineLayer.machines)
            {
                if(machine is MachineMovingGround)
                {
                    movingGrounds.Insert(0, (machine as MachineMovingGround));
                    movingGrounds.Last().GoToOffset(Vector3.Zero, 0);
                }
            }
            // Both reset and StateVersusScreen move the boss here; StateRetreat lands it back at
            // this point after each fall.
            initialPosition = new Vector3(950, 1510, 0.000f);
        }
        /// <summary>
        /// Left empty because contact damage is handled by the distance check in UpdateForEnemy.
        /// </summary>
        public override void collisionWithPlayerHandler(Level level)
        {
        }
        /// <summary>
        /// Order per frame: find the rocks if needed, count down protection, advance the state
        /// machine by one time unit, handle collisions, then test the player's distance for contact
        /// damage.
        /// </summary>
        public override void UpdateForEnemy()
        {
            // If the level holds no EnemyFall, the list stays empty and this scan runs again every
            // frame.
            if(fallingRocks.Count == 0)
            {
                foreach(Enemy en in level.enemyLayer.enemies)
                {
                    if(en is EnemyFall)
                    {
                        fallingRocks.Add(en as EnemyFall);
                    }
                }
            }
            
            updateProtectionTime();
            machine.SynchronousUpdate(TimeSpan.FromSeconds(timeUnit));

            regionCollisionHandler(level);
            obslugaKolizji();
            Vector3 laserPosition = Vector3.Zero;
            int vertCount = 0;
            for (int i = 0; i < vertexs.Length; i++)
            {
                if (vertexs[i].Position != Vector3.Zero)
                {
                    if (vertexs[i].TextureCoordinate.X > 0.9f && vertexs[i].TextureCoordinate.Y > 0.9f)
                    {
                        laserPosition += (vertexs[i].Position + vertexs[i - 2].Position);
                        vertCount += 2;
                        break;
                    }
                }
            }
            if (vertCount != 0)
            {
                laserPosition /= vertCount;
                laserPosition *= 10;
                laserPosition *= new Vector3(getDirectionFactor() * -1, 1, 1);
            }
            else
                laserPosition = new Vector3(0, -500, 0);

            // Example: with world (950,1510,0) and a box centre of (100,200,0), realPosition is
            // (1050,1790,0).
            realPosition = world + collisionBox.center + new Vector3(0, 80, 0);
            // Contact means the distance between the two collision-box centres is under 220 units.
            if ((realPosition - (level.player.world + level.player.collisionBox.center)).Length() < 220)
            {
                (machine.CurrentState as BossStateMachine.BossState).PlayerCollision();
                // Damage is held back during the first 0.05 seconds of each state and whenever the
                // boss is on the background or dead.
                if (dealsDamage && machine.TimeInActiveState > 0.05f)
                    makeDamage();
            }
        }
        
        /// <summary>
        /// Hurts the player only when they are not protected, then sets the boss's protection time
        /// to the configured hit value.
        /// </summary>
        private void makeDamage()
        {
            if (!Level.Get.player.isProtected())
            {
                Level.Get.player.makeDamage(this);
                
                machine.enemy._protectionTime = Configuration.ENEMY_HIT_PROTECTION_TIME;
            }
        }

        /// <summary>
        /// Public way to end the fight at once, skipping the vulnerable phases.
        /// </summary>
        public void die()
        {
            machine.Shift(typeof(BossStateMachine.StateDead));
        }
        /// <summary>
        /// Restarts the fight: the boss goes back to its start point, the machine re-enters the
        /// versus screen and every ground segment snaps back to zero offset with a zero duration.
        /// </summary>
        public override void reset()
        {
            base.reset();
            world = initialPosition;
            machine.Shift(typeof(BossStateMachine.StateVersusScreen));
            foreach (MachineMovingGround mm in movingGrounds)
            {
                mm.GoToOffset(Vector3.Zero, 0);
            }
            dead = false;
        }
        #region BossStateMachine & states
        /// <summary>
        /// Holds the states and the cycle counter; states are registered once here and later found
        /// by type through Shift and FindStateByType.
        /// </summary>
        class BossStateMachine : StateMachineComponent
        {
            public EnemyBoss02 enemy;
            /// <summary>
            /// Counts successful hits in earlier phases: set to 0 when the versus screen starts and
            /// raised in StateRetreat after a hit; StateVulnerable only goes to StateRetreat while
            /// it is 0 or 1, so it never goes above 2.
            /// </summary>
            public int cycle;
            public BossStateMachine(EnemyBoss02 boss)
            {
                enemy = boss;
                AddState(new StateVersusScreen(this));
                AddState(new StateShowing(this));
                AddState(new StateIdle(this));
                AddState(new StateAttack01(this));
                AddState(new StateAttack02(this));
                AddState(new StateAttack03(this));
                AddState(new StateAttack04(this));
                AddState(new StateAttack05(this));
                AddState(new StateAttack06(this));
                AddState(new StateAttack07(this));
                AddState(new StateImpact(this));
                AddState(new StateVulnerable(this));
                AddState(new StateRetreat(this));
                AddState(new StateDead(this));
            }
            /// <summary>
            /// Base for all boss states; keeps typed references to the machine and the boss so
            /// states can reach each other's flags.
            /// </summary>
            public class BossState : State
            {
                protected BossStateMachine machine;
                protected EnemyBoss02 enemy;
                public BossState(BossStateMachine machine) : base(machine)
                {
                    this.machine = machine;
                    this.enemy = machine.enemy;
                }
                /// <summary>
                /// Called by UpdateForEnemy whenever the player is within 220 units; does nothing
                /// unless a state overrides it.
                /// </summary>
                public virtual void PlayerCollision()
                {
                }
            }
            /// <summary>
            /// Plays the intro versus screen, then resets the arena and the counters for a fresh
            /// fight.
            /// </summary>
            public class StateVersusScreen : BossState
            {
                /// <summary>
                /// Runs while the machine is being built, so the versus UI exists before any state
                /// is entered and starts disabled.
                /// </summary>
                public StateVersusScreen(BossStateMachine machine)
                    : base(machine)
                {
                    machine.enemy.versusScreen = new EnemyBoss01.BossVersusComponent();
                    machine.enemy.versusScreenElement = new D2GameScreenElement(machine.enemy.versusScreen.Root, new GameScreenElement("skel/Gui/Boss_VersusScreen_02/Boss_VersusScreen_02_Idle"));
                    machine.enemy.versusScreen.Enabled = false;
                    machine.enemy.versusScreenElement.AlignToCenter();
                }
                /// <summary>
                /// Restores the whole fight to its start: cycle 0, boss at its start position on
                /// the background, lava at rest, no pending hit and every fish killed.
                /// </summary>
                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);
                    machine.enemy.versusScreen.Enabled = true;
                    machine.enemy.versusScreenElement.GameScreenElement.PlayAnimation(0);
                    machine.cycle = 0;

                    machine.enemy.world = machine.enemy.initialPosition;
                    machine.enemy.visible = true;
                    machine.enemy.animation = machine.enemy.idle;
                    machine.enemy.IsOnBackground = true;
                    enemy.SetLavaOffset(Vector3.Zero);
                    machine.FindStateByType<StateRetreat>().WasHit = false;
                    foreach (Enemy fish in Level.Get.enemyLayer.enemies)
                    {
                        if (fish is EnemyFish01) fish.dead = true;
                    }
                }
                /// <summary>
                /// Waits for the versus animation to end, then hides it and moves on to the reveal.
                /// </summary>
                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);
                    if (machine.enemy.versusScreenElement.GameScreenElement.isEnded())
                    {
                        machine.enemy.versusScreen.Enabled = false;
                        Shift(typeof(StateShowing));
                    }
                }
                /// <summary>
                /// Leaving the intro starts the level's player reveal and resets the boss health
                /// UI.
                /// </summary>
                public override void OnLeave(State nextState)
                {
                    base.OnLeave(nextState);
                   Level.Get.startLevelShowPlayer();
                    (Level.Get.additionalUI as D2BossInterface).reset();
                }
            }
            /// <summary>
            /// Waits for the current animation to finish, meanwhile setting up the first idle
            /// period.
            /// </summary>
            class StateShowing : BossState
            {
                public StateShowing(BossStateMachine machine) : base(machine) { }
                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);
                }
                /// <summary>
                /// Each update queues the bomb attack with a 5-second wait, so StateIdle always
                /// opens the fight with StateAttack01.
                /// </summary>
                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);
                    machine.FindStateByType<StateIdle>().GoToAttack01 = true;
                    machine.FindStateByType<StateIdle>().timeToWaitInState = 5;
                    if (machine.enemy.isAnimationFinished())
                    {
                        Shift(typeof(StateIdle));
                    }
                }
            }
            /// <summary>
            /// A dispatcher: other states queue the next attack by setting one flag and a wait
            /// time, then shift here.
            /// </summary>
            public class StateIdle : BossState
            {
                public StateIdle(BossStateMachine machine) : base(machine) { }
                /// <summary>
                /// Pending-attack flags; checked in declaration order, so if several are set the
                /// lowest-numbered runs first and the others stay set for later idles.
                /// </summary>
                public bool GoToAttack01;
                public bool GoToAttack02;
                public bool GoToAttack03;
                public bool GoToAttack04;
                public bool GoToAttack05;
                public bool GoToAttack06;
                public bool GoToAttack07;
                public bool GoToImpact;

                /// <summary>
                /// Seconds the boss must stay idle before dispatching; states set it to 0 for
                /// chained attacks and to 5 after the intro or a retreat.
                /// </summary>
                public float timeToWaitInState;

                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);
                    machine.enemy.animation = machine.enemy.idle;
                }
                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);
                    // Nothing is dispatched while the player is dead, so the boss stays idle until
                    // they respawn.
                    if (machine.TimeInActiveState > timeToWaitInState && !Level.Get.player.dead)
                    {
                        // Each attack branch clears its flag and plays one of two attack sounds
                        // chosen at random; the impact branch plays none.
                        if (GoToAttack01)
                        {
                            GoToAttack01 = false;
                            enemy.level.playSound((CommonTools.Random.Next(2) == 0) ? "W2_Boss_Attack_01" : "W2_Boss_Attack_02", enemy.realPosition);
                            Shift(typeof(StateAttack01));
                        }
                        else if (GoToAttack02)
                        {
                            GoToAttack02 = false;
                            enemy.level.playSound((CommonTools.Random.Next(2) == 0) ? "W2_Boss_Attack_01" : "W2_Boss_Attack_02", enemy.realPosition);
                            Shift(typeof(StateAttack02));
                        }
                        else if (GoToAttack03)
                        {
                            GoToAttack03 = false;
                            enemy.level.playSound((CommonTools.Random.Next(2) == 0) ? "W2_Boss_Attack_01" : "W2_Boss_Attack_02", enemy.realPosition);
                            Shift(typeof(StateAttack03));
                        }
                        else if (GoToAttack04)
                        {
                            GoToAttack04 = false;
                            enemy.level.playSound((CommonTools.Random.Next(2) == 0) ? "W2_Boss_Attack_01" : "W2_Boss_Attack_02", enemy.realPosition);
                            Shift(typeof(StateAttack04));
                        }
                        else if (GoToAttack05)
                        {
                            GoToAttack05 = false;
                            enemy.level.playSound((CommonTools.Random.Next(2) == 0) ? "W2_Boss_Attack_01" : "W2_Boss_Attack_02", enemy.realPosition);
                            Shift(typeof(StateAttack05));
                        }
                        else if (GoToAttack06)
                        {
                            GoToAttack06 = false;
                            enemy.level.playSound((CommonTools.Random.Next(2) == 0) ? "W2_Boss_Attack_01" : "W2_Boss_Attack_02", enemy.realPosition);
                            Shift(typeof(StateAttack06));
                        }
                        else if (GoToAttack07)
                        {
                            GoToAttack07 = false;
                            enemy.level.playSound((CommonTools.Random.Next(2) == 0) ? "W2_Boss_Attack_01" : "W2_Boss_Attack_02", enemy.realPosition);
                            Shift(typeof(StateAttack07));
                        }
                        else if (GoToImpact)
                        {
                            GoToImpact = false;
                            Shift(typeof(StateImpact));
                        }
                    }
                }
            }
            /// <summary>
            /// Rains bombs onto nine columns, aiming one at the player's column every 4 seconds,
            /// then hands over once the bombs have been gone long enough.
            /// </summary>
            public class StateAttack01 : BossState
            {
                /// <summary>
                /// Seconds since the last spawn, compared with the spawn interval of the current
                /// cycle.
                /// </summary>
                private float lastSpawnedBombTime;
                /// <summary>
                /// Adds up the frames with no live bomb and is never reset when bombs reappear, so
                /// the exit comes after 3 seconds of no live bomb in total.
                /// </summary>
                private float allBombsDeadTime;
                private bool particle1Played, particle2Played;
                private float timeToSendTargetedBomb;
                public StateAttack01(BossStateMachine machine)
                    : base(machine)
                {
                }
                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);
                    machine.enemy.animation = machine.enemy.attack01;
                    lastSpawnedBombTime = 0;
                    allBombsDeadTime = 0;
                    // The first targeted bomb comes 4 seconds after entering.
                    timeToSendTargetedBomb = 4;
                }
                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);
                    if (allBombsDeadTime > 3)
                    {
                        // Normal difficulty moves on to the lava attack from the second cycle,
                        // easy only from the third; otherwise the rock attack follows. Example: on
                        // normal in cycle 1, StateAttack06 is queued.
                        if ((TheGame.Get.GameState.IsEasy == false && machine.cycle != 0) || (TheGame.Get.GameState.IsEasy == true && machine.cycle >= 2))
                            machine.FindStateByType<StateIdle>().GoToAttack06 = true;
                        else    
                            machine.FindStateByType<StateIdle>().GoToAttack02 = true;
                        // A zero wait makes StateIdle dispatch the queued attack on its first
                        // update.
                        machine.FindStateByType<StateIdle>().timeToWaitInState = 0;
                        Shift(typeof(StateIdle));
                    }

                    // After 20 seconds the punching loop is allowed to end and the boss goes back
                    // to idle while the remaining bombs fall.
                    if (machine.enemy.animation == machine.enemy.attack01 && machine.TimeInActiveState > 20 && machine.enemy.isAnimationFinished())
                        machine.enemy.animation = machine.enemy.idle;

                    // The punch clip loops by hand: when it finishes, its time is rewound by the
                    // clip length and both effect flags are cleared, so the two ground punches
                    // fire again on every loop.
                    if (enemy.animation == enemy.attack01)
                    {
                        if (enemy.isAnimationFinished())
                        {
                            particle1Played = particle2Played = false;
                            enemy.animationTime -= enemy.animation.totalAnimationTime;
                        }
                        // Effects at two points of the clip: the punch 380 to the right fires at
                        // 0.34 seconds and the one 73 to the right at 0.74 seconds.
                        if (!particle1Played && enemy.animationTime > 0.74f)
                        {
                            particle1Played = true;
                            TheGame.Get.ParticleManager.TriggerParticle("bossPunchGround", enemy.world + new Vector3(73, 273, 0));
                            TheGame.Get.ParticleManager.TriggerParticle("shockWaveSmall", enemy.world + new Vector3(73, 273, 0));
                            enemy.level.playSound("W2_Boss_PunchGround", enemy.realPosition);
                        }
                        if (!particle2Played && enemy.animationTime > 0.34f)
                        {
                            particle2Played = true;
                            TheGame.Get.ParticleManager.TriggerParticle("bossPunchGround", enemy.world + new Vector3(380, 273, 0));
                            TheGame.Get.ParticleManager.TriggerParticle("shockWaveSmall", enemy.world + new Vector3(380, 273, 0));
                            enemy.level.playSound("W2_Boss_PunchGround", enemy.realPosition);
                        }
                    }
                    lastSpawnedBombTime += timeSpan.TotalSecondsF();
                    // Spawn interval of 0.5, 0.4 and 0.3 seconds for cycles 0, 1 and 2, doubled on
                    // easy.
                    float spawnTime = 0;
                    if (machine.cycle == 0) spawnTime = 0.5f;
                    if (machine.cycle == 1) spawnTime = 0.4f;
                    if (machine.cycle == 2) spawnTime = 0.3f;
                    if (TheGame.Get.GameState.IsEasy) spawnTime *= 2;

                    timeToSendTargetedBomb -= timeSpan.TotalSecondsF();

                    // Spawning stops after 20 seconds on normal; on easy it stops after 10, 15 or
                    // 20 seconds for cycles 0, 1 and 2.
                    float switchTime = 20;
                    if (TheGame.Get.GameState.IsEasy)
                        switchTime = 10 + machine.cycle * 5;

                    if (lastSpawnedBombTime > spawnTime && machine.TimeInActiveState < switchTime)
                    {
                        lastSpawnedBombTime = 0;

                        // When the targeted-bomb timer runs out, this spawn goes to the player's
                        // column; any other spawn picks one of the nine columns at random.
                        if (timeToSendTargetedBomb < 0)
                        {
                            timeToSendTargetedBomb = 4;
                            // Columns are 200 wide starting at X 230, clamped to 0..8. Example:
                            // player X 1000 gives (1000-230)/200 = 3.85, truncated to 3, so the
                            // bomb spawns at X 290 + 3*1600/8 = 890.
                            int column = (int)(((Level.Get.player.world.X-230) / 200));
                            if (column < 0)
                                column = 0;
                            if (column > 8)
                                column = 8;
                            machine.enemy.SpawnBomb(new Vector3(290 + column * 1600 / 8, 1000, 0), true);
                        }
                        else
                            machine.enemy.SpawnBomb(new Vector3(290 + CommonTools.Random.Next(9) * 1600 / 8, 1000, 0), true);
                    }
                    // A bomb counts as gone once it is dead; the check covers the whole pool,
                    // including bombs left over from earlier states.
                    bool allDead = true;
                    foreach (MachineBomb bomb in machine.enemy.bombs)
                        if (!bomb.dead) allDead = false;
                    if (allDead)
                        allBombsDeadTime += timeSpan.TotalSecondsF();
                }
            }

            /// <summary>
            /// Drops the rocks, lowers every other ground segment and then queues a ground sweep
            /// that starts on the side away from the player.
            /// </summary>
            class StateAttack02 : BossState
            {
                public StateAttack02(BossStateMachine machine) : base(machine) { }
                private bool attackLaunched;
                private bool groundFalling;
                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);
                    machine.enemy.animation = machine.enemy.attack02;
                    attackLaunched = false;
                    groundFalling = false;
                }
                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);
                    // At 1.4 seconds into the clip the camera shakes and every falling rock is
                    // reset, revived and given stronger gravity.
                    if (machine.enemy.animationTime > 1.4f && !attackLaunched)
                    {
                        attackLaunched = true;
                        Level.Get.levelScreenCamera.shaking = 1;

                        foreach(EnemyFall fall in machine.enemy.fallingRocks)
                        {
                            fall.reset();
                            fall.dead = false;
                            fall.FORCE_GRAVITY = 750;
                        }
                    }
                    if (machine.enemy.isAnimationFinished() && machine.enemy.animation == machine.enemy.attack02)
                        machine.enemy.animation = machine.enemy.idle;
                    // Once the first rock has died, the odd-indexed segments sink 300 units over a
                    // duration of 1, and this is done only once per entry.
                    if (attackLaunched && machine.enemy.fallingRocks[0].dead && !groundFalling)
                    {
                        for (int i = 1; i < machine.enemy.movingGrounds.Count; i+=2)
                        {
                            machine.enemy.movingGrounds[i].GoToOffset(new Vector3(0, 300, 0), 1);
                        }
                        groundFalling = true;
                        enemy.level.levelScreenCamera.shaking = 1;
                        // Only in the final cycle on normal difficulty does the rock drop also
                        // revive the fish.
                        if (machine.cycle == 2 && !TheGame.Get.GameState.IsEasy)
                        {
                            foreach (Enemy fish in Level.Get.enemyLayer.enemies)
                            {
                                if (fish is EnemyFish01)
                                    fish.dead = false;
                            }
                        }
                    }

                    // On easy this condition holds on every update, so the state leaves at once;
                    // on normal it waits for the clip to finish.
                    if (enemy.isAnimationFinished() || TheGame.Get.GameState.IsEasy)
                    {
                        machine.FindStateByType<StateIdle>().timeToWaitInState = 0;
                        // A player right of X 1090 gets StateAttack03, which starts from the far
                        // end of the ground list. Otherwise StateAttack04 runs, and both sweep
                        // states are marked reversed so that they chain 04, then 03, then 05.
                        if (Level.Get.player.world.X > 1090)
                            machine.FindStateByType<StateIdle>().GoToAttack03 = true;
                        else
                        {
                            machine.FindStateByType<StateIdle>().GoToAttack04 = true;
                            machine.FindStateByType<StateAttack03>().reversed = true;
                            machine.FindStateByType<StateAttack04>().reversed = true;
                        }
                        Shift(typeof(StateIdle));
                    }
                }
            }
            /// <summary>
            /// Sinks ground segments one after another from index 8 down to index 1, then queues
            /// the next sweep and raises the segments back.
            /// </summary>
            class StateAttack03 : BossState
            {
                /// <summary>
                /// Set by StateAttack02; when true this sweep is followed by StateAttack05 instead
                /// of StateAttack04, and it is cleared on exit.
                /// </summary>
                public bool reversed;
                private float attackTime;
                private int numAttackedGrounds;

                public StateAttack03(BossStateMachine machine) : base(machine) { }
                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);
                    machine.enemy.animation = machine.enemy.attack03Start;
                    attackTime = 0;
                    numAttackedGrounds = 0;
                }
                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);

                    if (machine.enemy.animation == machine.enemy.attack03Start && enemy.isAnimationFinished())
                        enemy.animation = enemy.attack03End;
                    // The attack clock starts only after the start clip has finished, so the sweep
                    // timing follows the wind-up.
                    if(enemy.animation != enemy.attack03Start)
                        attackTime += timeSpan.TotalSecondsF();
                    if (enemy.animation == enemy.attack03End && enemy.isAnimationFinished())
                        enemy.animation = enemy.idle;
                    if(AfterOnce(0.8f))
                    {
                        TheGame.Get.ParticleManager.TriggerParticle("bossAttack01", enemy.world + new Vector3(420, 123, 0));
                        enemy.level.playSound("W2_Boss_MagicAttack", enemy.realPosition);
                    }

                    // Step n fires once attackTime passes n*0.35 seconds, for eight steps (0 to
                    // 2.45 seconds). Normal sinks only the even steps, segments 8, 6, 4 and 2;
                    // easy sinks all of segments 8 to 1.
                    if(attackTime > numAttackedGrounds*0.35f && numAttackedGrounds < 8)
                    {
                        MachineMovingGround mmg = enemy.movingGrounds[8 - numAttackedGrounds];
                        if (numAttackedGrounds % 2 == 0 || TheGame.Get.GameState.IsEasy)
                        {
                            mmg.GoToOffset(new Vector3(0, 200, 0), 3);
                            TheGame.Get.ParticleManager.TriggerParticle("bossArenaGroundWarning", mmg.world + new Vector3(150, 330, 0));
                        }
                        numAttackedGrounds++;
                    }
                    // After 6 seconds the next attack is queued and the segments come back up over
                    // a duration of 1: the even segments 0 to 8 on normal, all nine on easy.
                    if(attackTime > 6)
                    {
                        machine.FindStateByType<StateIdle>().timeToWaitInState = 0;
                        if (!reversed)
                            machine.FindStateByType<StateIdle>().GoToAttack04 = true;
                        else
                            machine.FindStateByType<StateIdle>().GoToAttack05 = true;
                            
                        reversed = false;
                        Shift(typeof(StateIdle));
                        for (int i = 0; i <= 8; i+=(TheGame.Get.GameState.IsEasy ? 1 : 2))
                        {
                            enemy.movingGrounds[i].GoToOffset(Vector3.Zero, 1);
                        }
                    }
                }
            }
            /// <summary>
            /// The mirror of StateAttack03: it sinks segments from index 0 upward to index 7.
            /// </summary>
            class StateAttack04 : BossState
            {
                /// <summary>
                /// Set by StateAttack02; when true this sweep leads to StateAttack03 instead of
                /// StateAttack05, and it is cleared on exit.
                /// </summary>
                public bool reversed;
                private float attackTime;
                private int numAttackedGrounds;

                public StateAttack04(BossStateMachine machine) : base(machine) { }
                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);
                    machine.enemy.animation = machine.enemy.attack04Start;
                    attackTime = 0;
                    numAttackedGrounds = 0;
                }
                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);

                    if (machine.enemy.animation == machine.enemy.attack04Start && enemy.isAnimationFinished())
                        enemy.animation = enemy.attack04End;
                    if (enemy.animation != enemy.attack04Start)
                        attackTime += timeSpan.TotalSecondsF();
                    if (AfterOnce(0.8f))
                    {
                        TheGame.Get.ParticleManager.TriggerParticle("bossAttack01", enemy.world + new Vector3(33, 123, 0));
                        enemy.level.playSound("W2_Boss_MagicAttack", enemy.realPosition);
                    }
                    if (enemy.animation == enemy.attack04End && enemy.isAnimationFinished())
                        enemy.animation = enemy.idle;

                    // Step n fires once attackTime passes n*0.35 seconds; normal sinks segments 0,
                    // 2, 4 and 6, easy sinks segments 0 to 7.
                    if (attackTime > numAttackedGrounds * 0.35f && numAttackedGrounds < 8)
                    {
                        MachineMovingGround mmg = enemy.movingGrounds[numAttackedGrounds];
                        if (numAttackedGrounds % 2 == 0 || TheGame.Get.GameState.IsEasy)
                        {
                            mmg.GoToOffset(new Vector3(0, 200, 0), 3);
                            TheGame.Get.ParticleManager.TriggerParticle("bossArenaGroundWarning", mmg.world + new Vector3(150, 330, 0));
                        }
                        numAttackedGrounds++;
                    }
                    // Queues StateAttack05 normally, or StateAttack03 when reversed, then raises
                    // segments the same way StateAttack03 does.
                    if (attackTime > 6)
                    {
                        machine.FindStateByType<StateIdle>().timeToWaitInState = 0;
                        if (!reversed)
                            machine.FindStateByType<StateIdle>().GoToAttack05 = true;
                        else
                            machine.FindStateByType<StateIdle>().GoToAttack03 = true;
                        reversed = false;
                        Shift(typeof(StateIdle));
                        for (int i = 0; i <= 8; i+=(TheGame.Get.GameState.IsEasy ? 1 : 2))
                        {
                            enemy.movingGrounds[i].GoToOffset(Vector3.Zero, 1);
                        }
                    }
                }
            }
            /// <summary>
            /// Sinks segments in pairs from both ends toward the middle, then queues the jump
            /// attack.
            /// </summary>
            class StateAttack05 : BossState
            {
                private float attackTime;
                private int numAttackedGrounds;

                public StateAttack05(BossStateMachine machine) : base(machine) { }
                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);
                    machine.enemy.animation = machine.enemy.attack05Start;
                    attackTime = 0;
                    numAttackedGrounds = 0;
                }
                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);

                    if (machine.enemy.animation == machine.enemy.attack05Start && enemy.isAnimationFinished())
                        enemy.animation = enemy.attack05End;
                    if (enemy.animation != enemy.attack05Start)
                        attackTime += timeSpan.TotalSecondsF();
                    if(AfterOnce(0.8f))
                    {
                        TheGame.Get.ParticleManager.TriggerParticle("bossAttack01", enemy.world + new Vector3(33, 123, 0));
                        TheGame.Get.ParticleManager.TriggerParticle("bossAttack01", enemy.world + new Vector3(420, 123, 0));
                        enemy.level.playSound("W2_Boss_MagicAttack", enemy.realPosition);
                    }
                    if (enemy.animation == enemy.attack05End && enemy.isAnimationFinished())
                        enemy.animation = enemy.idle;

                    // Four steps 0.25 seconds apart. Normal sinks the pairs (0,8) and (2,6); easy
                    // adds (1,7) and (3,5). Segment 4 is never sunk here.
                    if (attackTime > numAttackedGrounds * 0.25f && numAttackedGrounds < 4)
                    {
                        MachineMovingGround mmg = enemy.movingGrounds[numAttackedGrounds];
                        if (numAttackedGrounds % 2 == 0 || TheGame.Get.GameState.IsEasy)
                        {
                            mmg.GoToOffset(new Vector3(0, 200, 0), 2);
                            TheGame.Get.ParticleManager.TriggerParticle("bossArenaGroundWarning", mmg.world + new Vector3(150, 330, 0));
                            mmg = enemy.movingGrounds[8 - numAttackedGrounds];
                            mmg.GoToOffset(new Vector3(0, 200, 0), 2);
                            TheGame.Get.ParticleManager.TriggerParticle("bossArenaGroundWarning", mmg.world + new Vector3(150, 330, 0));
                        }
                        numAttackedGrounds++;
                    }
                    // The shorter 3-second limit ends this state sooner than the 6 seconds of the
                    // single-ended sweeps.
                    if (attackTime > 3)
                    {
                        machine.FindStateByType<StateIdle>().timeToWaitInState = 0;
                        machine.FindStateByType<StateIdle>().GoToImpact = true;
                        Shift(typeof(StateIdle));
                        for (int i = 0; i <= 8; i+=(TheGame.Get.GameState.IsEasy ? 1 : 2))
                        {
                            enemy.movingGrounds[i].GoToOffset(Vector3.Zero, 1);
                        }
                    }
                }
            }
            /// <summary>
            /// Raises one or two ground segments, lifts the lava and sends any player below the
            /// lava line into it; it repeats a few times and then moves to the rock attack.
            /// </summary>
            class StateAttack06 : BossState
            {
                /// <summary>
                /// The segments chosen on the previous entry; the next choice avoids both. Both
                /// start at 0, so the first choice in a fight never uses segment 0.
                /// </summary>
                private int randomGround, randomGround2;
                /// <summary>
                /// Counts back-to-back runs; cleared only when the state is entered from a
                /// different state.
                /// </summary>
                private int numRepeats;
                public StateAttack06(BossStateMachine machine) : base(machine) { }
                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);
                    if(!(previousState is StateAttack06))
                    {
                        numRepeats = 0;
                    }
                    machine.enemy.animation = machine.enemy.attack06;
                    int random=0, random2=0;
                    // Normal picks two distinct random segments from 0..8; easy picks an adjacent
                    // pair, a random start 0..7 and the one after it. Draws repeat until neither
                    // overlaps the previous pair.
                    do
                    {
                        if (!TheGame.Get.GameState.IsEasy)
                        {
                            random = CommonTools.Random.Next(9);
                            random2 = CommonTools.Random.Next(9);
                        }
                        else
                        {
                            random = CommonTools.Random.Next(8);
                            random2 = random + 1;
                        }
                    } while (random == randomGround || random2 == randomGround || random == randomGround2 || random2 == randomGround2 || random == random2);
                    randomGround = random;
                    randomGround2 = random2;
                }
                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);
                    if (machine.enemy.animation == machine.enemy.attack06 && enemy.isAnimationFinished())
                        enemy.animation = enemy.idle;

                    Vector3 laverOffset = Vector3.Zero;
                    float upDuration = 2.5f;
                    float downDuration = 1.5f;
                    float stayDuration=1;
                    if(AfterOnce(0))
                    {
                        // Two segments rise in cycle 1 or on easy; in any other case only the
                        // first segment rises, over the same 2.5-second duration.
                        if (enemy.machine.cycle == 1 || TheGame.Get.GameState.IsEasy)
                        {
                            enemy.movingGrounds[randomGround].GoToOffset(new Vector3(0, -250, 0), upDuration);
                            TheGame.Get.ParticleManager.TriggerParticle("bossArenaGroundWarning2", enemy.movingGrounds[randomGround].world + new Vector3(150, 330, 0));
                            enemy.movingGrounds[randomGround2].GoToOffset(new Vector3(0, -250, 0), upDuration);
                            TheGame.Get.ParticleManager.TriggerParticle("bossArenaGroundWarning2", enemy.movingGrounds[randomGround2].world + new Vector3(150, 330, 0));
                        }
                        else
                        {
                            enemy.movingGrounds[randomGround].GoToOffset(new Vector3(0, -250, 0), upDuration);
                            TheGame.Get.ParticleManager.TriggerParticle("bossArenaGroundWarning2", enemy.movingGrounds[randomGround].world + new Vector3(150, 330, 0));
                        }
                    }
                    // Lava timeline, measured in seconds in the state: at rest until 1, rising to
                    // 200 up by 3.5, held until 4.5, falling back by 6, and at rest after that.
                    float lavaHeight = 200;
                    float startTime = 1;
                    if (machine.TimeInActiveState < startTime)
                        laverOffset = new Vector3(0, 0, 0);
                    else if(machine.TimeInActiveState-startTime < upDuration)
                    {
                        // Example: at 2.25 seconds the offset is -(1.25/2.5)*200 = -100, halfway
                        // up.
                        laverOffset = new Vector3(0, -(machine.TimeInActiveState-startTime)/upDuration * lavaHeight, 0);
                    }
                    else if(machine.TimeInActiveState-startTime < upDuration + stayDuration)
                    {
                        laverOffset = new Vector3(0, -lavaHeight, 0);
                    }
                    else if(machine.TimeInActiveState-startTime < upDuration + stayDuration + downDuration)
                    {
                        laverOffset = new Vector3(0, -lavaHeight+(machine.TimeInActiveState-startTime - upDuration - stayDuration)/downDuration * lavaHeight, 0);
                    }
                    // The lava line starts at Y 2100 and moves up with the offset; a player lower
                    // than that line enters it.
                    if (Level.Get.player.world.Y > 2100 + laverOffset.Y)
                        Level.Get.player.EnterWater();

                    // At 4.5 seconds the raised segments head back to zero. A pair uses the
                    // 1.5-second down duration, while a single segment reuses the 2.5-second up
                    // duration.
                    if(AfterOnce(startTime + upDuration + stayDuration))
                    {
                        if (enemy.machine.cycle == 1 || TheGame.Get.GameState.IsEasy)
                        {
                            enemy.movingGrounds[randomGround].GoToOffset(new Vector3(0, 0, 0), downDuration);
                            enemy.movingGrounds[randomGround2].GoToOffset(new Vector3(0, 0, 0), downDuration);
                        }
                        else
                        {
                            enemy.movingGrounds[randomGround].GoToOffset(new Vector3(0, 0, 0), upDuration);
                        }
                    }
                    enemy.SetLavaOffset(laverOffset);
                    // At 7 seconds the state ends: in cycles 0 and 1 it repeats until three runs
                    // in total; in cycle 2 it runs five times on normal and three on easy, then
                    // goes to StateAttack02.
                    if(After(startTime+upDuration + stayDuration + downDuration + 1))
                    {
                        numRepeats++;
                        if ((machine.cycle <= 1 && numRepeats <= 2) || (machine.cycle == 2 && numRepeats <= (TheGame.Get.GameState.IsEasy ? 2 : 4)))
                            Shift(typeof(StateAttack06));
                        else
                        {
                            Shift(typeof(StateAttack02));
                        }
                    }
                }
            }
            /// <summary>
            /// Revives all fish, plays the rock-attack clip with a shake near its end, then goes
            /// straight into the bomb attack.
            /// </summary>
            class StateAttack07 : BossState
            {
                public StateAttack07(BossStateMachine machine) : base(machine) { }
                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);
                    machine.enemy.animation = machine.enemy.attack02;
                    foreach (Enemy fish in Level.Get.enemyLayer.enemies)
                    {
                        if (fish is EnemyFish01)
                            fish.dead = false;
                    }
                }
                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);
                    // The shake comes 0.3 seconds before the end of the clip.
                    if(AfterOnce(machine.enemy.animation.totalAnimationTime - 0.3f))
                    {
                        machine.enemy.level.levelScreenCamera.shaking = 1;
                    }
                    if (enemy.isAnimationFinished())
                    {
                        Shift(typeof(StateAttack01));
                    }

                }
            }
            /// <summary>
            /// Jumps off the background, comes down onto the arena front, flattens the ground on
            /// impact and drops the two bombs the player must steer into the boss.
            /// </summary>
            class StateImpact : BossState
            {
                public StateImpact(BossStateMachine machine) : base(machine) { }
                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);
                    machine.enemy.animation = machine.enemy.idleToJump;
                }
                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);
                    if (enemy.animation == enemy.idleToJump && enemy.isAnimationFinished())
                        enemy.animation = enemy.jump;

                    // Rises at 400 units per second; above Y 800 it switches to the falling clip,
                    // moves in front of the background and shifts 100 to the left.
                    if(enemy.animation == enemy.jump)
                    {
                        enemy.world -= new Vector3(0, 400, 0) * timeSpan.TotalSecondsF();
                        if(enemy.world.Y < 800)
                        {
                            enemy.animation = enemy.impactFall;
                            enemy.IsOnBackground = false;
                            enemy.world -= new Vector3(100, 0, 0);
                        }
                    }
                    // Falls at 900 units per second, with a trail effect emitted every frame until
                    // it lands.
                    if(enemy.animation == enemy.impactFall)
                    {
                        enemy.world += new Vector3(0, 900, 0) * timeSpan.TotalSecondsF();
                        TheGame.Get.ParticleManager.TriggerParticle("bossImpactFall", enemy.world + enemy.collisionBox.center + new Vector3(0, -100, 0));
                    }
                    // A non-zero collision force marks the landing, and the landing handling below
                    // runs from this frame.
                    if (enemy.animation == enemy.impactFall && enemy.forceCollision != Vector2.Zero)
                    {
                        enemy.level.playSound("W2_Boss_ImpactLand", enemy.realPosition);
                        Shift(typeof(StateVulnerable));
                        for (int i = 0; i < enemy.movingGrounds.Count; i++)
                        {
                            MachineMovingGround mmg = enemy.movingGrounds[i];
                            // Shapes the ground around segment 4 with offset 100 - 1.6^|i-4| * 50.
                            // Example: i 4 gives 50, i 3 or 5 gives 20, i 2 or 6 gives -28, i 0 or
                            // 8 gives about -228, so the middle sinks and the ends rise.
                            mmg.GoToOffset(new Vector3(0, 100 - (float)Math.Pow(1.6f, Math.Abs(i - 4.0f))*50, 0), 0.3f);
                        }
                        // Two bombs that are not broken drop at the far left and far right columns
                        // (X 290 and 1890).
                        enemy.SpawnBomb(new Vector3(290, 1000, 0), false);
                        enemy.SpawnBomb(new Vector3(290+1600, 1000, 0), false);
                        TheGame.Get.ParticleManager.TriggerParticle("bossImpactLand", enemy.world + enemy.collisionBox.center + new Vector3(40, 120, 0));
                    }
                }
            }
            /// <summary>
            /// The boss lies stunned on the middle ground segment; a live bomb coming close enough
            /// counts as a hit, while running out of time lets it retreat unharmed.
            /// </summary>
            public class StateVulnerable : BossState
            {
                public StateVulnerable(BossStateMachine machine) : base(machine) { }
                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);
                    enemy.animation = enemy.impactFallToStun;
                    enemy.nextAnimation = enemy.stun;
                    // Records the boss's offset from segment 4 so that Update can keep the boss
                    // riding that segment as it moves.
                    initialOffset = enemy.movingGrounds[4].world - enemy.world;
                    enemy.level.levelScreenCamera.shaking = 1;
                }
                private Vector3 initialOffset;
                public override void OnLeave(State nextState)
                {
                    base.OnLeave(nextState);

                }
                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);
                    enemy.world = enemy.movingGrounds[4].world - initialOffset;

                    foreach (MachineBomb bomb in enemy.bombs)
                    {
                        if(!bomb.dead)
                        {
                            // A bomb hits when its collision-box centre comes within 220 of
                            // realPosition; the hit explodes it and every other live bomb and
                            // marks the retreat as caused by a hit.
                            if((enemy.realPosition - (bomb.world + bomb.collisionBox.center)).Length() < 220)
                            {
                                bomb.explode();                               
                                enemy.level.playSound("W2_Boss_Hit", enemy.realPosition);
                                machine.FindStateByType<StateRetreat>().WasHit = true;
                                foreach (MachineBomb bomb2 in enemy.bombs)
                                {
                                    if (!bomb2.dead)
                                    {
                                        bomb2.explode();
                                    }
                                }
                                // The hit effect appears on the side the bomb came from: a bomb
                                // moving right puts it 100 to the left.
                                TheGame.Get.ParticleManager.TriggerParticle("bossHit", enemy.realPosition + new Vector3(bomb.velocity.X > 0 ? -100 : 100, -60, 0));
                                // Hits in cycles 0 and 1 lead to a retreat that raises the cycle;
                                // a hit in cycle 2 ends the fight.
                                if (machine.cycle <= 1)
                                    Shift(typeof(StateRetreat));
                                else
                                    Shift(typeof(StateDead));
                                }
                        }
                    }

                    AfterOnce(0);
                    AfterOnce(1.35f);
                    // With no hit after 11 seconds the boss retreats, and because WasHit is still
                    // false the cycle does not advance.
                    if (machine.TimeInActiveState > 11)
                        Shift(typeof(StateRetreat));
                }
            }
            /// <summary>
            /// Gets the boss back to its start spot on the background, counting a hit if one
            /// happened, then queues a new bomb attack.
            /// </summary>
            public class StateRetreat : BossState
            {
                public StateRetreat(BossStateMachine machine) : base(machine) { }
                /// <summary>
                /// Set by StateVulnerable on a hit and read and cleared in OnEnter;
                /// StateVersusScreen also clears it.
                /// </summary>
                public bool WasHit;
                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);
                    // A hit plays the hit clip, hides one health segment for cycles 0 and 1, adds
                    // 1000 points and advances the cycle; no hit plays the recovery clip and the
                    // no-hit sound.
                    if (!WasHit)
                    {
                        machine.enemy.animation = machine.enemy.stunToJump;
                        enemy.level.playSound("W2_Boss_NoHit", enemy.realPosition);
                    }
                    else
                    {
                        machine.enemy.animation = machine.enemy.stunHit;
                        if (machine.cycle <= 1)
                            (Level.Get.additionalUI as D2BossInterface).hideHealth(machine.cycle);
                        Level.Get.player.score += 1000;
                        machine.cycle++;
                    }
                    // Every retreat goes back to StateAttack01 after a 5-second idle.
                    machine.FindStateByType<StateIdle>().GoToAttack01 = true;
                    machine.FindStateByType<StateIdle>().timeToWaitInState = 5;
                    WasHit = false;
                }
                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);
                    // Once the stun clip ends, the boss starts its jump and every ground segment
                    // returns to zero offset over a duration of 1.
                    if (enemy.animation == enemy.stunToJump || enemy.animation == enemy.stunHit)
                    {
                        if(enemy.isAnimationFinished())
                        {
                            enemy.animation = machine.enemy.jump;
                            foreach(MachineMovingGround mmg in enemy.movingGrounds)
                            {
                                mmg.GoToOffset(Vector3.Zero, 1);
                            }
                        }
                    }
                    // Rises at 800 units per second; above Y 800 it moves to the background and
                    // reappears 900 above its start point, falling.
                    if(machine.enemy.animation == enemy.jump)
                    {
                        enemy.world += new Vector3(0, -800, 0) * timeSpan.TotalSecondsF();
                        if(enemy.world.Y < 800)
                        {
                            enemy.IsOnBackground = true;
                            enemy.world = enemy.initialPosition - new Vector3(0, 900, 0);
                            enemy.animation = enemy.fall;
                        }
                    }
                    if(enemy.animation == enemy.fall)
                    {
                        enemy.world += new Vector3(0, 600, 0) * timeSpan.TotalSecondsF();
                        // Falls at 600 units per second and snaps to the start point once below
                        // it, so it never lands lower than that point.
                        if(enemy.world.Y > enemy.initialPosition.Y)
                        {
                            enemy.world = enemy.initialPosition;
                            enemy.animation = enemy.fallToIdle;
                            TheGame.Get.ParticleManager.TriggerParticle("bossLand", enemy.world + new Vector3(235, 273, 0));
                            enemy.level.playSound("W2_Boss_Land", enemy.realPosition);
                        }
                    }
                    if (enemy.animation == enemy.fallToIdle && enemy.isAnimationFinished())
                        Shift(typeof(StateIdle));

                    // In the final cycle, fish at or below Y 2300 are killed every frame of the
                    // retreat.
                    if(machine.cycle == 2)
                        foreach (Enemy en in Level.Get.enemyLayer.enemies)
                        {
                            if (en is EnemyFish01)
                                if (en.world.Y >= 2300)
                                    en.dead = true;
                        }
                }
            }
            /// <summary>
            /// Final state: plays the death clip, locks the player and shows level complete once
            /// the clip ends.
            /// </summary>
            public class StateDead : BossState
            {
                public StateDead(BossStateMachine machine) : base(machine) { }
                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);
                    machine.enemy.animation = machine.enemy.stunDead;
                    (Level.Get.additionalUI as D2BossInterface).hideHealth(2);
                    // The 1000-point bonus is added only when the story mode level value is 5 or
                    // lower.
                    if(TheGame.Get.GameState.StoryModeLevel <= 5)
                        Level.Get.player.score += 1000;
                    Level.Get.player.DisableInput = true;
                    Level.Get.player.DisableMovement = true;
                    machine.enemy.dealsDamage = false;
                }
                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);
                    // The death clip does not loop, so this fires once it reaches its end.
                    if (machine.enemy.isAnimationFinished())
                    {
                        Level.Get.showLevelComplete();
                    }
                }
            }
        }
        #endregion
    }
}
