/*
 * Runs a boss fight through a state machine: a versus screen, an entrance, idle pauses, then three
 * attacks. The attacks are aimed shots while patrolling, a sweeping beam, and a single large shot
 * that breaks the ground, and they repeat until the player has landed three stomps. UpdateForEnemy
 * runs every frame: it advances BossStateMachine by timeUnit, refreshes realPosition and tests
 * player proximity. Contact goes through makeDamage, which either hurts the player or shifts to
 * StateRetreat or StateDead. The states share the machine's cycle counter and directionFactor,
 * plus the boss's dealsDamage flag and bullet pool; cycle rises by one per stomp and scales
 * speeds, fire rates and repeat counts. reset clears the idle flags and shifts back to
 * StateVersusScreen, which restarts the fight from cycle 0.
 */
using System;
using Microsoft.Xna.Framework;
using IndieEngine;
using IndieEngine.Components;
using IndieEngine.Components.D2;
using System.Collections.Generic;
using Oozi.Model;

namespace Oozi
{
    public class EnemyBoss04 : Enemy, ISequence
    {
        /// <summary>
        /// Builds the state machine at once, so the states it registers, and the versus-screen
        /// objects that StateVersusScreen creates in its constructor, exist before reset looks
        /// states up by type.
        /// </summary>
        public EnemyBoss04(ModelGameObject gameObject)
            : base(gameObject)
        {
            machine = new BossStateMachine(this);
            UpdateAlways = true;
        }

        /// <summary>
        /// Clip handles loaded by LoadContentForEnemy; the states compare enemy.animation against
        /// these references to tell which phase of an attack is playing.
        /// </summary>
        AnimationDefinition attack01;
        AnimationDefinition attack01ToDead;
        AnimationDefinition attack01ToHit;
        AnimationDefinition attack01ToHitPlayer;
        AnimationDefinition attack01ToIdle;
        AnimationDefinition attack02;
        AnimationDefinition attack02ToHide;
        AnimationDefinition attack03;
        AnimationDefinition deadFall;
        AnimationDefinition deadFallToLand;
        AnimationDefinition hide;
        AnimationDefinition hit;
        AnimationDefinition idle;
        AnimationDefinition idleToAttack01;
        AnimationDefinition idleToAttack02;
        AnimationDefinition land;
        AnimationDefinition show;
        AnimationDefinition showToAttack01;
        AnimationDefinition showToAttack02;
        AnimationDefinition showToIdle;
        BossStateMachine machine;
        /// <summary>
        /// Home spot, set to (900, 1000, 0) in LoadContentForEnemy; StateShowing starts 500 less in
        /// Y than this, and the approaches in Showing and StateAttack02 snap back to its Y.
        /// </summary>
        Vector3 initialPosition;
        D2Component versusScreen;
        D2GameScreenElement versusScreenElement;
        /// <summary>
        /// Fixed pool of 20 bullets filled in LoadContentForEnemy; index 0 is the only one created
        /// with definition 1357, which SpawnBullet treats as the big bullet, and StateAttack03
        /// watches bullets[0] to know when that bullet has died.
        /// </summary>
        List<MachineBullet> bullets = new List<MachineBullet>();

        public override void LoadContentForEnemy()
        {
            attack01 = loadAnimation("attack01");
            attack01ToDead = loadAnimation("attack01_To_Dead");
            // Transition clips are set not to loop; the states wait on isAnimationFinished for
            // showToIdle, hit, attack01ToHitPlayer and land, and chain others into a follow-up
            // through nextAnimation.
            attack01ToDead.isLooped = false;
            attack01ToHit = loadAnimation("attack01_To_Hit");
            attack01ToHit.isLooped = false;
            attack01ToHitPlayer = loadAnimation("attack01_To_HitPlayer");
            attack01ToHitPlayer.isLooped = false;
            attack01ToIdle = loadAnimation("attack01_To_Idle");
            attack01ToIdle.isLooped = false;
            attack02 = loadAnimation("attack02");
            attack02ToHide = loadAnimation("attack02_To_Hide");
            attack02ToHide.isLooped = false;
            attack03 = loadAnimation("attack03");
            deadFall = loadAnimation("DeadFall");
            deadFallToLand = loadAnimation("deadFall_To_Land");
            deadFallToLand.isLooped = false;
            hide = loadAnimation("hide");
            hide.isLooped = false;
            hit = loadAnimation("hit");
            hit.isLooped = false;
            idle = loadAnimation("idle");
            idleToAttack01 = loadAnimation("idle_to_attack01");
            idleToAttack01.isLooped = false;
            idleToAttack02 = loadAnimation("idle_to_attack02");
            idleToAttack02.isLooped = false;
            land = loadAnimation("land");
            land.isLooped = false;
            show = loadAnimation("show");
            show.isLooped = false;
            showToAttack01 = loadAnimation("show_To_Attack01");
            showToAttack01.isLooped = false;
            showToAttack02 = loadAnimation("show_To_Attack02");
            showToAttack02.isLooped = false;
            showToIdle = loadAnimation("show_To_Idle");
            showToIdle.isLooped = false;

            // Creates the pool once: i == 0 gives definition 1357 and the other 19 get 1356, so
            // there is exactly one big bullet and nineteen small ones to recycle.
            for (int i = 0; i < 20; i++)
            {
                MachineBullet mb = MachineBullet.CreateBullet(level, gameObject, i == 0 ? 1357 : 1356);
                bullets.Add(mb);
            }
            isImmortal = true;

            // The boss starts in the looping idle clip; StateVersusScreen keeps it undrawn through
            // DrawEnabled until StateShowing turns drawing back on.
            startAnimation = idle;
            animation = idle;
            initialPosition = new Vector3(900, 1000, 0);
        }

        public override void collisionWithPlayerHandler(Level level)
        {

        }

        /// <summary>
        /// Point used for shot, idle and landing particles; realPosition is refreshed to
        /// WorldCenter each update, so this is WorldCenter plus (10, 140).
        /// </summary>
        private Vector3 ShootPosition()
        {
            return realPosition + new Vector3(10, 140, 0);
        }

        public override void UpdateForEnemy()
        {
            // Order matters: protection time ticks first, then the state machine advances by one
            // frame of timeUnit seconds, and only after it has moved the boss do region collision
            // and obslugaKolizji run against the new position.
            updateProtectionTime();
            machine.SynchronousUpdate(TimeSpan.FromSeconds(timeUnit));
            regionCollisionHandler(level);
            obslugaKolizji();

            // Scans vertexs for the first vertex with a nonzero position and both texture
            // coordinates above 0.9, averages it with the vertex two slots earlier, scales by 10
            // and multiplies X by the negated getDirectionFactor(); positions (2,4,0) and (6,8,0)
            // give (4,6,0), then (40,60,0), then X sign set by the factor. With no such vertex it
            // falls back to (0, -500, 0).
            Vector3 exitPosition = Vector3.Zero;
            int count = 0;
            for (int i = 0; i < vertexs.Length; i++)
            {
                if (vertexs[i].Position != Vector3.Zero && vertexs[i].TextureCoordinate.X > 0.9f && vertexs[i].TextureCoordinate.Y > 0.9f)
                {
                    exitPosition += vertexs[i].Position + vertexs[i - 2].Position;
                    count += 2;
                    break;
                }
            }
            if (count != 0)
            {
                exitPosition /= count;
                exitPosition *= 10;
                exitPosition *= new Vector3(getDirectionFactor() * -1, 1, 1);
            }
            else
            {
                exitPosition = new Vector3(0, -500, 0);
            }

            realPosition = world + collisionBox.center + new Vector3(getDirectionFactor() * -20 - 20, 10, 0);
            // realPosition ends each frame equal to WorldCenter; ShootPosition and the attack
            // sounds in StateIdle read it.
            realPosition = WorldCenter;

            // The idle particle runs every frame except while dead or while the versus screen is
            // up and the boss is undrawn.
            if (!(machine.CurrentState is BossStateMachine.StateDead) && !(machine.CurrentState is BossStateMachine.StateVersusScreen))
            {
                TheGame.Get.ParticleManager.TriggerParticle("W4_Boss_Idle", ShootPosition());
            }

            // Contact is a plain 160-unit radius between the boss's WorldCenter and the player's
            // collision-box center. The current state gets PlayerCollision first; damage is then
            // resolved only if dealsDamage is on and the state has been active over 0.05 s, so the
            // first 0.05 s after any state change never resolve contact.
            if ((WorldCenter - (level.player.world + level.player.collisionBox.center)).Length() < 160)
            {
                (machine.CurrentState as BossStateMachine.BossState).PlayerCollision();
                if (dealsDamage && machine.TimeInActiveState > 0.05f)
                {
                    makeDamage();
                }
            }
        }

        /// <summary>
        /// Turns the arena's bubble machines on or off. Spawners get cooldownTime 0 when enabled
        /// and 999999 when disabled, with a start particle on enable; on disable, flying bubbles
        /// still in their idle clip are sent to idleToHide with a removal particle, except while
        /// StateVersusScreen is current.
        /// </summary>
        private void ToggleBubbles(bool enable)
        {
            foreach (var item in level.machineLayer.machines)
            {
                if (item is MachineSpawnBubble)
                {
                    (item as MachineSpawnBubble).cooldownTime = enable ? 0 : 999999;
                    if (enable)
                    {
                        TheGame.Get.ParticleManager.TriggerParticle("W4_Boss_Bubble_Start", item.WorldCenter);
                    }
                }
                // flying bubbles
                if (item is MachineFlyingBubble && !enable)
                {
                    MachineFlyingBubble bubble = item as MachineFlyingBubble;
                    if (bubble.animation == bubble.idle && !(machine.CurrentState is BossStateMachine.StateVersusScreen))
                    {
                        bubble.animation = bubble.idleToHide;
                        TheGame.Get.ParticleManager.TriggerParticle("W4_BubbleAir_Remove", item.WorldCenter);
                    }
                }
            }
        }

        /// <summary>
        /// Recycles the first dead pool bullet of the requested size: big requests skip definition
        /// 1356 and small ones skip 1357, and if every bullet of that size is alive nothing is
        /// fired. Small bullets get their speed scaled by 0.9 plus 0.2 times randomFloat, so 400 at
        /// a random value of 0.5 stays 400; big bullets keep the given velocity and are set not to
        /// be removed on player hit.
        /// </summary>
        private void SpawnBullet(Vector3 world, Vector3 velocity, bool isBig)
        {
            foreach (MachineBullet bullet in bullets)
            {
                if (bullet.dead)
                {
                    if (bullet.gameObject.definitionId == 1356 && isBig)
                    {
                        continue;
                    }

                    if (bullet.gameObject.definitionId == 1357 && !isBig)
                    {
                        continue;
                    }
                    if (isBig)
                    {
                        bullet.removeOnPlayerHit = false;
                    }
                    // reset runs before the assignments below so the per-shot settings overwrite
                    // whatever it restores; the break stops after one bullet.
                    bullet.reset();
                    bullet.latestDraw = true;
                    bullet.dead = false;
                    bullet.world = world;
                    bullet.velocity = velocity.toVector2() * (isBig ? 1 : 0.9f + CommonTools.Random.randomFloat() * 0.2f);
                    bullet.stage = 1;
                    bullet.latestDraw = true;
                    bullet.startParticle = null;
                    bullet.deathParticle = "w3BossAmmoCollision";
                    bullet.flightParticle = "w3BossAmmoIdle";
                    break;
                }
            }
        }

        /// <summary>
        /// A contact counts against the boss only in StateAttack01 when the player's center Y is
        /// less than the boss's and the player's Y velocity is positive. Any other contact damages
        /// the player and sets the boss's _protectionTime to ENEMY_HIT_PROTECTION_TIME.
        /// </summary>
        private void makeDamage()
        {
            if (!Level.Get.player.isProtected())
            {
                if (level.player.WorldCenter.Y < WorldCenter.Y && level.player.velocity.Y > 0 && machine.CurrentState is BossStateMachine.StateAttack01)
                {
                    // Before cycle 2, or without a stomp, the boss retreats and WasHit records
                    // whether it was a stomp; a stomp at cycle 2 kills it. Stomps at cycles 0 and
                    // 1 each reach StateRetreat with WasHit true, which raises cycle, and the next
                    // stomp in cycle 2 reaches StateDead.
                    if (machine.cycle < 2 || !level.player.isStomping())
                    {
                        if (level.player.isStomping())
                        {
                            machine.FindStateByType<BossStateMachine.StateRetreat>().WasHit = true;
                        }
                        else
                        {
                            machine.FindStateByType<BossStateMachine.StateRetreat>().WasHit = false;
                        }
                        machine.Shift(typeof(BossStateMachine.StateRetreat));
                    }
                    else
                    {
                        machine.Shift(typeof(BossStateMachine.StateDead));
                    }


                }
                else
                {
                    Level.Get.player.makeDamage(this);
                    machine.enemy._protectionTime = Configuration.ENEMY_HIT_PROTECTION_TIME;
                }
            }
        }

        /// <summary>
        /// External kill path; goes straight to StateDead without the stomp checks.
        /// </summary>
        public void die()
        {
            machine.Shift(typeof(BossStateMachine.StateDead));
        }

        /// <summary>
        /// World-space reference point, overwritten with WorldCenter on every update.
        /// </summary>
        Vector3 realPosition;
        /// <summary>
        /// Gate for contact damage in UpdateForEnemy: StateIdle and StateAttack01 turn it on,
        /// StateRetreat and StateDead turn it off.
        /// </summary>
        bool dealsDamage;

        /// <summary>
        /// Returns the boss to its home position and restarts the fight. The idle flags are cleared
        /// before the shift, and StateVersusScreen.OnEnter then sets GoToAttack01, so only that
        /// flag is pending when the first idle after the intro ends.
        /// </summary>
        public override void reset()
        {
            base.reset();
            world = initialPosition;
            machine.FindStateByType<BossStateMachine.StateIdle>().GoToAttack01 = false;
            machine.FindStateByType<BossStateMachine.StateIdle>().GoToAttack02 = false;
            machine.FindStateByType<BossStateMachine.StateIdle>().GoToAttack03 = false;
            machine.FindStateByType<BossStateMachine.StateIdle>().GoToAttackRolling = false;
            machine.Shift(typeof(BossStateMachine.StateVersusScreen));
            dead = false;
        }

        /// <summary>
        /// Holds the fight's shared state: enemy is the owning boss, cycle counts stomp hits (0 to
        /// 2 while alive) and scales difficulty, and directionFactor is +1 or -1 for horizontal
        /// travel.
        /// </summary>
        class BossStateMachine : StateMachineComponent
        {
            public EnemyBoss04 enemy;
            public int cycle;
            public float directionFactor;

            /// <summary>
            /// enemy must be assigned before AddState, since each BossState constructor copies
            /// machine.enemy and StateVersusScreen's constructor writes to it.
            /// </summary>
            public BossStateMachine(EnemyBoss04 boss)
            {
                enemy = boss;
                AddState(new StateVersusScreen(this));
                AddState(new StateShowing(this));
                AddState(new StateIdle(this));
                AddState(new StateAttack01(this));
                AddState(new StateAttack02(this));
                AddState(new StateAttack03(this));
                AddState(new StateRetreat(this));
                AddState(new StateDead(this));
            }

            /// <summary>
            /// Moves by speed times directionFactor per timeUnit and turns at the arena edges:
            /// comparing X * d with (1000 + 700d) * d flips factor 1 once WorldCenter.X exceeds
            /// 1700, and factor -1 once it drops below 300. Callers detect a turn by comparing the
            /// factor before and after the call.
            /// </summary>
            void KeepMoving(float speed)
            {
                enemy.world += new Vector3(speed * directionFactor, 0, 0) * enemy.timeUnit;
                if (enemy.WorldCenter.X * directionFactor > (1000 + 700 * directionFactor) * directionFactor)
                {
                    directionFactor *= -1;
                }
            }

            /// <summary>
            /// Moves Y up toward home at 500 per time unit and returns true only once arrived,
            /// snapping Y exactly to initialPosition.Y; from StateShowing's start 500 less in Y
            /// this takes one second of accumulated timeUnit.
            /// </summary>
            bool Showing()
            {
                if (enemy.world.Y < enemy.initialPosition.Y)
                {
                    enemy.world += new Vector3(0, 500, 0) * enemy.timeUnit;
                    return false;
                }
                enemy.world = enemy.world.SetY(enemy.initialPosition.Y);
                return true;
            }

            /// <summary>
            /// Common base for every state, giving typed access to the machine and boss;
            /// UpdateForEnemy casts CurrentState to this type to call PlayerCollision, which does
            /// nothing unless overridden.
            /// </summary>
            public class BossState : State
            {
                protected EnemyBoss04 enemy;
                protected BossStateMachine machine;

                public BossState(BossStateMachine machine)
                    : base(machine)
                {
                    this.machine = machine;
                    enemy = machine.enemy;
                }

                public virtual void PlayerCollision()
                {

                }
            }

            /// <summary>
            /// Intro phase: shows the versus overlay while the boss is undrawn, then hands over to
            /// StateShowing once the overlay animation ends.
            /// </summary>
            public class StateVersusScreen : BossState
            {
                public StateVersusScreen(BossStateMachine machine)
                    : base(machine)
                {
                    // Built once when the machine is constructed; OnEnter only re-enables and
                    // replays it.
                    machine.enemy.versusScreen = new EnemyBoss01.BossVersusComponent();
                    machine.enemy.versusScreenElement = new D2GameScreenElement(machine.enemy.versusScreen.Root, new GameScreenElement("skel/Gui/Boss_VersusScreen_04/Boss_VersusScreen_04_Idle"));
                    machine.enemy.versusScreen.Enabled = false;

                    machine.enemy.versusScreenElement.AlignToCenter();
                }

                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);
                    machine.enemy.versusScreen.Enabled = true;
                    machine.enemy.versusScreenElement.GameScreenElement.PlayAnimation(0);
                    // Entering resets the fight: cycle 0, home position, direction 1, Attack01
                    // queued for the first idle, WasHit cleared and bubbles off.
                    machine.cycle = 0;
                    machine.enemy.world = machine.enemy.initialPosition;
                    machine.enemy.DrawEnabled = false;
                    machine.enemy.animation = machine.enemy.idle;
                    machine.FindStateByType<StateIdle>().GoToAttack01 = true;
                    machine.FindStateByType<StateRetreat>().WasHit = false;
                    machine.directionFactor = 1;
                    enemy.ToggleBubbles(false);
                }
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
                /// UI, which StateRetreat and StateDead later hide piece by piece.
                /// </summary>
                public override void OnLeave(State nextState)
                {
                    base.OnLeave(nextState);
                    Level.Get.startLevelShowPlayer();
                    (Level.Get.additionalUI as D2BossInterface).reset();
                }
            }

            /// <summary>
            /// Entrance: places the boss 500 less in Y than home, facing right, and lets Showing
            /// move it in; once in place it plays showToIdle and moves to StateIdle when that clip
            /// finishes.
            /// </summary>
            class StateShowing : BossState
            {
                public StateShowing(BossStateMachine machine)
                    : base(machine)
                {
                }

                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);
                    enemy.animation = enemy.show;
                    machine.enemy.DrawEnabled = true;
                    enemy.world = enemy.initialPosition + new Vector3(0, -500, 0);
                    enemy.direction = Direction.Right;
                }

                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);
                    // Sets the idle pause to 2 seconds; it is not assigned elsewhere in this
                    // class, so every later idle also waits 2.
                    machine.FindStateByType<StateIdle>().timeToWaitInState = 2;
                    if (machine.Showing())
                    {
                        enemy.world = enemy.initialPosition;
                        enemy.animation = enemy.showToIdle;
                        if (enemy.isAnimationFinished())
                        {
                            Shift(typeof(StateIdle));
                        }
                    }
                }
            }

            /// <summary>
            /// Pause between attacks. After timeToWaitInState seconds, and only while the player is
            /// alive, it consumes the first set flag in the order GoToAttack01, GoToAttack02,
            /// GoToAttack03 and shifts to that attack, resetting the attack's repeat counter; with
            /// no flag set it stays idle.
            /// </summary>
            public class StateIdle : BossState
            {
                public bool GoToAttack01;
                public bool GoToAttack02;
                public bool GoToAttack03;
                public bool GoToAttackRolling;
                public float timeToWaitInState;

                public StateIdle(BossStateMachine machine)
                    : base(machine)
                {

                }

                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);
                    machine.enemy.animation = machine.enemy.idle;
                    machine.enemy.dealsDamage = true;
                }

                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);
                    if (machine.TimeInActiveState > timeToWaitInState && !Level.Get.player.dead)
                    {
                        if (GoToAttack01)
                        {
                            GoToAttack01 = false;
                            machine.FindStateByType<BossStateMachine.StateAttack01>().timesRepeated = 0;
                            Shift(typeof(BossStateMachine.StateAttack01));
                        }
                        else if (GoToAttack02)
                        {
                            GoToAttack02 = false;
                            enemy.level.playSound(CommonTools.Random.Next(2) == 0 ? "W2_Boss_Attack_01" : "W2_Boss_Attack_02", enemy.realPosition);
                            machine.FindStateByType<BossStateMachine.StateAttack02>().numRepeats = 0;
                            Shift(typeof(BossStateMachine.StateAttack02));
                        }
                        else if (GoToAttack03)
                        {
                            GoToAttack03 = false;
                            enemy.level.playSound(CommonTools.Random.Next(2) == 0 ? "W2_Boss_Attack_01" : "W2_Boss_Attack_02", enemy.realPosition);
                            Shift(typeof(BossStateMachine.StateAttack03));
                        }

                    }
                }
            }

            /// <summary>
            /// Main vulnerable phase: the boss patrols and fires aimed small bullets, and
            /// makeDamage lets a stomp hurt it only in this state.
            /// </summary>
            public class StateAttack01 : BossState
            {
                public int timesRepeated;
                float bulletCooldown;
                bool wasRetreat;
                bool wasAttack02;

                public StateAttack01(BossStateMachine machine)
                    : base(machine)
                {
                }

                /// <summary>
                /// The entry clip depends on the previous state: after a retreat it resumes
                /// attack01 at once, after StateAttack02 it plays show to come back from the hidden
                /// spot, otherwise it starts in idle and winds up after 5 seconds.
                /// </summary>
                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);
                    wasRetreat = previousState is StateRetreat;
                    wasAttack02 = previousState is StateAttack02;
                    if (wasRetreat)
                    {
                        enemy.animation = enemy.attack01;
                    }
                    else if (wasAttack02)
                    {
                        enemy.animation = enemy.show;
                    }
                    else
                    {
                        enemy.animation = enemy.idle;
                    }
                    enemy.dealsDamage = true;
                }

                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);
                    // While showing, the boss does not patrol; Showing brings it back to home Y
                    // and showToAttack01 then leads into attack01. In other clips it patrols at
                    // 200, 300 or 400 for cycle 0, 1 and 2.
                    if (enemy.animation == enemy.show || enemy.animation == enemy.showToAttack01)
                    {
                        if (machine.Showing())
                        {
                            enemy.animation = enemy.showToAttack01;
                            if (enemy.isAnimationFinished())
                            {
                                enemy.animation = enemy.attack01;
                            }
                        }
                    }
                    else
                    {
                        machine.KeepMoving(machine.cycle == 0 ? 200 : machine.cycle == 1 ? 300 : 400);
                    }


                    Vector3 shootPosition = enemy.WorldCenter + new Vector3(-50, 100, 0);

                    // Wind-up after 5 seconds of idle; bulletCooldown 0 makes the first shot fire
                    // on the first attack01 frame.
                    if (machine.TimeInActiveState > 5 && enemy.animation == enemy.idle)
                    {
                        enemy.animation = enemy.idleToAttack01;
                        enemy.nextAnimation = enemy.attack01;
                        bulletCooldown = 0;
                    }


                    // Shots aim at the player's X with Y pinned at 1700, from shootPosition offset
                    // by (50, 50), normalized and scaled to 400. From shootPosition (950, 1100)
                    // the aim origin is (1000, 1150); a player at X 1000 gives (0, 550), so
                    // velocity (0, 400).
                    Vector3 bulletDestination = enemy.level.player.WorldCenter;
                    bulletDestination.Y = 1700;

                    if (enemy.animation == enemy.attack01)
                    {
                        bulletCooldown -= enemy.timeUnit;

                        if (bulletCooldown < 0)
                        {
                            float velocity = 400;
                            // Fire interval shrinks with cycle: 3, 2.5 and 2 normally, and 3, 2.75
                            // and 2.5 on easy.
                            bulletCooldown = machine.cycle == 0 ? 3f : machine.cycle == 1 ? 2.5f : 2;
                            if (TheGame.Get.GameState.IsEasy)
                            {
                                bulletCooldown = machine.cycle == 0 ? 3 : machine.cycle == 1 ? 2.75f : 2.5f;
                            }
                            enemy.SpawnBullet(shootPosition, (bulletDestination - (shootPosition + new Vector3(50, 50, 0))).NormalizedSafeCopy() * velocity, false);
                            Level.playSound("W4_Boss_Shoot");
                            TheGame.Get.ParticleManager.TriggerParticle("W4_Boss_Shoot_01", enemy.ShootPosition());
                        }
                    }

                    // Unless the boss came from StateAttack02, the AfterOnce(25) check turns
                    // bubbles on in cycle 0 and, in later cycles, queues StateAttack02 through
                    // StateIdle. After StateAttack02, bubbles come back through AfterOnce(2)
                    // instead and no switch is queued.
                    if (AfterOnce(25) && !wasAttack02)
                    {
                        if (machine.cycle == 0)
                        {
                            enemy.ToggleBubbles(true);
                        }
                        else
                        {
                            machine.FindStateByType<StateIdle>().GoToAttack02 = true;
                            machine.Shift(typeof(StateIdle));
                        }

                    }

                    if (wasAttack02 && AfterOnce(2))
                    {
                        enemy.ToggleBubbles(true);
                    }
                }
            }

            /// <summary>
            /// Sweep attack: the boss runs to an arena edge, turns, and drags a damaging beam
            /// across to the other side, then hides and either repeats from the opposite edge or
            /// returns to StateAttack01. numRepeats is zeroed only by StateIdle, so it counts
            /// across repeated entries.
            /// </summary>
            class StateAttack02 : BossState
            {
                public int numRepeats;

                public StateAttack02(BossStateMachine machine)
                    : base(machine)
                {

                }

                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);
                    // An entry while the hide clip is still current is a repeat: the boss is
                    // placed 500 less in Y than home at its next starting edge, and
                    // directionFactor flips. With collisionBox.center.X of 0 and factor 1 it lands
                    // at X 1750 and faces left; with factor -1 it lands at X -50 and faces right.
                    if (enemy.animation == enemy.hide)
                    {
                        enemy.animation = enemy.show;
                        enemy.world = new Vector3(850 + (900 - enemy.collisionBox.center.X) * machine.directionFactor, enemy.initialPosition.Y - 500, 0);
                        machine.directionFactor *= -1;
                        if (machine.directionFactor < 0)
                        {
                            enemy.direction = Direction.Left;
                        }
                        else
                        {
                            enemy.direction = Direction.Right;
                        }
                    }
                    else
                    {
                        // On the first entry the boss heads in idle toward the edge on the
                        // player's side of X 1000, so the sweep starts from there.
                        enemy.animation = enemy.idle;
                        if (enemy.level.player.WorldCenter.X < 1000)
                        {
                            machine.directionFactor = -1;
                        }
                        else
                        {
                            machine.directionFactor = 1;
                        }
                    }

                }

                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);
                    // Moves in at 1000 per second of timeSpan until home Y, then snaps and chains
                    // showToAttack02 into attack02.
                    if (enemy.animation == enemy.show)
                    {
                        if (enemy.world.Y < enemy.initialPosition.Y)
                        {
                            enemy.world += new Vector3(0, 1000, 0) * timeSpan.TotalSecondsF();
                        }
                        else
                        {
                            enemy.world = enemy.world.SetY(enemy.initialPosition.Y);
                            enemy.animation = enemy.showToAttack02;
                            enemy.nextAnimation = enemy.attack02;
                        }
                    }

                    // Runs toward the edge at 600; the turn KeepMoving makes there is the cue to
                    // face the new way and wind up the beam.
                    if (enemy.animation == enemy.idle)
                    {
                        float oldDirectionFactor = machine.directionFactor;
                        machine.KeepMoving(600);
                        if (oldDirectionFactor * machine.directionFactor < 0)
                        {
                            if (machine.directionFactor < 0)
                            {
                                enemy.direction = Direction.Left;
                            }
                            else
                            {
                                enemy.direction = Direction.Right;
                            }

                            enemy.animation = enemy.idleToAttack02;
                            enemy.nextAnimation = enemy.attack02;
                        }
                    }

                    // The beam pass moves at 400 per time unit and ends past X 1550 going right or
                    // below X 450 going left, chaining attack02ToHide into hide.
                    if (enemy.animation == enemy.attack02)
                    {
                        enemy.world += new Vector3(400, 0, 0) * machine.directionFactor * enemy.timeUnit;
                        if (enemy.WorldCenter.X * machine.directionFactor > (1000 + 550 * machine.directionFactor) * machine.directionFactor)
                        {
                            enemy.animation = enemy.attack02ToHide;
                            enemy.nextAnimation = enemy.hide;
                        }

                        // The player is hurt while its center lies within 110 on either side of
                        // the boss center in X and between 0 and 600 beyond it in Y, checked on
                        // every frame of the pass.
                        if (CommonTools.IsInside(enemy.level.player.WorldCenter.toVector2(), enemy.WorldCenter.toVector2() + new Vector2(-110, 0), enemy.WorldCenter.toVector2() + new Vector2(110, 600)))
                        {
                            enemy.level.player.makeDamage(this);
                        }

                        TheGame.Get.ParticleManager.TriggerParticle("W4_Boss_Beam", enemy.ShootPosition() + new Vector3(0, 340, 0));
                        Level.playContinuousSound("W4_Boss_Beam");
                    }

                    // Rises at 1000 per time unit until Y is under initialPosition.Y - 1000.
                    // Cycles 0 and 1 allow 2 passes (1 on easy) and cycle 2 allows 4 (2 on easy).
                    // In cycle 1 on normal, numRepeats is 1 after the first pass, so the sweep
                    // repeats; after the second it is 2 and the boss goes to StateAttack01.
                    if (enemy.animation == enemy.hide)
                    {
                        enemy.world += new Vector3(0, -1000, 0) * enemy.timeUnit;
                        if (enemy.world.Y < enemy.initialPosition.Y - 1000)
                        {
                            numRepeats++;
                            if ((machine.cycle < 2 && numRepeats < (TheGame.Get.GameState.IsEasy ? 1 : 2)) || (machine.cycle == 2 && numRepeats < (TheGame.Get.GameState.IsEasy ? 2 : 4)))
                            {
                                Shift(typeof(StateAttack02));
                            }
                            else
                            {
                                Shift(typeof(StateAttack01));
                            }

                        }
                    }
                }
            }

            /// <summary>
            /// Ground slam, reached after the second stomp. The boss walks across X 1000, idles 2
            /// seconds, plays attack03 and launches the big bullet along +Y; when that bullet dies
            /// it triggers every MachineGround and queues StateAttack01 through StateIdle.
            /// </summary>
            class StateAttack03 : BossState
            {
                float waitTime;
                bool bulletLaunched;
                bool groundExploded;

                public StateAttack03(BossStateMachine machine)
                    : base(machine)
                {

                }

                /// <summary>
                /// The direction points toward X 1000 from the current side, and the flags reset so
                /// each entry launches exactly one bullet.
                /// </summary>
                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);
                    machine.enemy.animation = machine.enemy.idle;
                    if (enemy.WorldCenter.X > 1000)
                    {
                        machine.directionFactor = -1;
                    }
                    else
                    {
                        machine.directionFactor = 1;
                    }
                    waitTime = 0;
                    bulletLaunched = false;
                    groundExploded = false;
                }

                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);
                    if (enemy.animation == enemy.idle && !bulletLaunched)
                    {

                        // Past the center in the travel direction the boss waits; waitTime
                        // accumulates timeUnit, so the slam starts after about 2 seconds there.
                        if (enemy.WorldCenter.X * machine.directionFactor > 1000 * machine.directionFactor)
                        {
                            enemy.animation = enemy.idle;
                            waitTime += enemy.timeUnit;
                            if (waitTime > 2)
                            {
                                enemy.animation = enemy.attack03;
                                enemy.nextAnimation = enemy.idle;
                            }
                        }
                        else
                        {
                            machine.KeepMoving(600);
                        }
                    }

                    // The launch happens once, after attack03's animationTime passes 0.9;
                    // bulletLaunched also stops the idle branch from restarting the walk or the
                    // slam once attack03 chains back to idle.
                    if (enemy.animation == enemy.attack03 && enemy.animationTime > 0.9f && !bulletLaunched)
                    {
                        bulletLaunched = true;
                        enemy.SpawnBullet(enemy.WorldCenter + new Vector3(-50, 50, 0), new Vector3(0, 500, 0), true);
                        TheGame.Get.ParticleManager.TriggerParticle("W4_Boss_Shoot_02", enemy.ShootPosition());
                    }

                    // bullets[0] is the only big bullet, so its death ends the slam shot;
                    // groundExploded keeps this block from running a second time before the shift
                    // takes effect.
                    if (bulletLaunched && enemy.bullets[0].dead && !groundExploded)
                    {
                        groundExploded = true;
                        foreach (var item in enemy.level.machineLayer.machines)
                        {
                            if (item is MachineGround)
                            {
                                (item as MachineGround).execute(null, null);
                            }
                        }
                        enemy.level.playSound("Ground_Break", enemy.world);
                        Level.Get.levelScreenCamera.shaking = 0.7f;
                        InputModule.Get.MainController.SetVibration(0.85f);

                        machine.FindStateByType<StateIdle>().GoToAttack01 = true;
                        Shift(typeof(StateIdle));
                    }

                }
            }

            /// <summary>
            /// Recoil after contact in StateAttack01; WasHit is set by makeDamage before the shift.
            /// A stomp costs the boss a health segment and raises cycle; otherwise the player is
            /// bounced and damaged after a short delay. All bullets are cleared and contact damage
            /// stays off for the whole state.
            /// </summary>
            public class StateRetreat : BossState
            {
                public bool WasHit;
                public StateRetreat(BossStateMachine machine)
                    : base(machine)
                {

                }

                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);
                    foreach (var item in enemy.bullets)
                    {
                        item.Kill("w3BossAmmoRemove");
                    }
                    enemy.dealsDamage = false;
                    if (WasHit)
                    {
                        machine.enemy.animation = machine.enemy.attack01ToHit;
                        enemy.nextAnimation = enemy.hit;
                        // hideHealth gets the cycle before it is raised, so the first two stomps
                        // hide segments 0 and 1 here and StateDead hides 2.
                        if (machine.cycle < 2)
                        {
                            (Level.Get.additionalUI as D2BossInterface).hideHealth(machine.cycle);
                        }
                        Level.Get.player.score += 1000;
                        machine.cycle++;
                        Level.Get.player.makeBounce();
                        enemy.ToggleBubbles(false);
                        TheGame.Get.ParticleManager.TriggerParticle("W4_Boss_Hit", enemy.WorldCenter);
                        Level.playSound("W4_Boss_Hit");
                    }
                    else
                    {
                        Level.Get.player.makeBounce();
                        machine.enemy.animation = enemy.attack01ToHitPlayer;
                    }
                }

                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);

                    // Non-stomp contact damages the player once AfterOnce(0.4) reports true, not
                    // on entry.
                    if (!WasHit && AfterOnce(0.4f))
                    {
                        enemy.level.player.makeDamage(this);
                    }
                    if (WasHit)
                    {
                        // Speed reads the already raised cycle: 200 after the first stomp and 300
                        // after the second, since cycle 0 cannot occur here when WasHit is true.
                        machine.KeepMoving(machine.cycle == 0 ? 200 : machine.cycle == 1 ? 200 : 300);
                    }

                    // The stomp case waits for the hit clip that attack01ToHit chains into.
                    // Afterwards, no stomp returns to StateAttack01 resuming attack01; a stomp
                    // with cycle now 1 goes back through StateIdle to StateAttack01; cycle 2 moves
                    // on to StateAttack03.
                    if (machine.enemy.animation == machine.enemy.hit || machine.enemy.animation == machine.enemy.attack01ToHitPlayer)
                    {
                        if (machine.enemy.isAnimationFinished())
                        {
                            if (!WasHit)
                            {
                                Shift(typeof(StateAttack01));
                            }
                            else
                            {
                                if (machine.cycle < 2)
                                {
                                    machine.FindStateByType<StateIdle>().GoToAttack01 = true;
                                    Shift(typeof(StateIdle));
                                }
                                else
                                {
                                    Shift(typeof(StateAttack03));
                                }
                            }

                        }
                    }
                }
            }

            /// <summary>
            /// Defeat: plays the death clips, moves the boss to Y 1450, plays the landing and then
            /// shows level completion. Entering freezes player input and movement, turns off
            /// bubbles and contact damage, and clears all bullets.
            /// </summary>
            public class StateDead : BossState
            {
                public StateDead(BossStateMachine machine)
                    : base(machine)
                {

                }

                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);
                    machine.enemy.animation = machine.enemy.attack01ToDead;
                    enemy.nextAnimation = enemy.deadFall;
                    (Level.Get.additionalUI as D2BossInterface).hideHealth(2);
                    // The defeat bonus is added only when StoryModeLevel is 5 or less, while the
                    // stomp bonuses in StateRetreat have no such check.
                    if (TheGame.Get.GameState.StoryModeLevel <= 5)
                    {
                        Level.Get.player.score += 1000;
                    }
                    Level.Get.player.makeBounce();
                    Level.Get.player.DisableInput = true;
                    Level.Get.player.DisableMovement = true;
                    enemy.ToggleBubbles(false);
                    Level.playSound("W4_Boss_Hit");
                    machine.enemy.dealsDamage = false;

                    foreach (var item in enemy.bullets)
                    {
                        item.Kill("w3BossAmmoRemove");
                    }
                }

                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);

                    // Moves with Y increasing at 750 per second of timeSpan until 1450, then
                    // chains deadFallToLand into land with a particle and sound.
                    if (enemy.animation == enemy.deadFall)
                    {
                        if (enemy.world.Y < 1450)
                        {
                            enemy.world += new Vector3(0, 750, 0) * timeSpan.TotalSecondsF();
                        }
                        else
                        {
                            enemy.animation = enemy.deadFallToLand;
                            enemy.nextAnimation = enemy.land;
                            TheGame.Get.ParticleManager.TriggerParticle("W4_Boss_Land", enemy.ShootPosition());
                            Level.playSound("W2_Boss_Land");
                        }
                    }

                    // showLevelComplete is reached once the non-looping land clip has finished.
                    if ((enemy.animation == enemy.land) && (machine.enemy.isAnimationFinished()))
                    {
                        Level.Get.showLevelComplete();
                    }
                }
            }
        }
    }
}
