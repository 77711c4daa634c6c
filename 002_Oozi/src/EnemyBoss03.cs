/*
 * A stomp-to-defeat boss whose behavior runs in a nested state machine. Each frame UpdateForEnemy
 * advances the machine, locates the boss from its animated mesh, hands player contact to the
 * active state and may deal contact damage. The states steer each other through two shared things:
 * the machine's cycle counter, which counts successful stomps and raises speeds and bullet counts,
 * and the GoTo flags on StateIdle, which other states set before shifting so that Idle picks the
 * next attack. Bullets come from a pool of 20 built when content loads, and SpawnBullet reuses
 * dead ones.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using IndieEngine;
using ProjectMercury.Renderers;
using Oozi.Model;
using Oozi;
using IndieEngine.Components;
using IndieEngine.Components.D2;

namespace Oozi
{
    /// <summary>
    /// Fight order per cycle: Attack01 volleys, then an attack that depends on cycle (rolling at 0,
    /// Attack03 at 1, Attack02 at 2), rolling, a vulnerable stun, and a retreat that returns to
    /// Attack01. The third stomp kills the boss.
    /// </summary>
    public class EnemyBoss03: Enemy, ISequence
    {
        public EnemyBoss03(ModelGameObject gameObject)
            : base(gameObject)
        {
            // The state machine is built here, before LoadContentForEnemy runs.
            // StateVersusScreen's constructor therefore creates the versus overlay at construction
            // time, not when that state is entered.
            machine = new BossStateMachine(this);
            UpdateAlways = true;
        }


        AnimationDefinition attack01End;
        AnimationDefinition attack01Start;
        AnimationDefinition attack02;
        AnimationDefinition attack02Start;
        AnimationDefinition attack02ToIdle;
        AnimationDefinition attack03;
        AnimationDefinition deadAnimation;
        AnimationDefinition fall;
        AnimationDefinition hide;
        AnimationDefinition idle;
        AnimationDefinition idleToFall;
        AnimationDefinition jump;
        AnimationDefinition land;
        AnimationDefinition rolling;
        AnimationDefinition rollingStop;
        AnimationDefinition show;
        AnimationDefinition stun;
        AnimationDefinition stunToJump;
        AnimationDefinition stunStompToJump;

        /// <summary>
        /// Owns every state. SynchronousUpdate advances it once per UpdateForEnemy call.
        /// </summary>
        BossStateMachine machine;

        /// <summary>
        /// Spawn and reset point, set to (1200, 300) in LoadContentForEnemy. The versus screen,
        /// Showing and reset all move the boss back here.
        /// </summary>
        Vector3 initialPosition;

        /// <summary>
        /// Versus overlay shown while StateVersusScreen is active. It is disabled again once its
        /// animation ends.
        /// </summary>
        D2Component versusScreen;
        D2GameScreenElement versusScreenElement;

        /// <summary>
        /// Fixed pool of 20 bullets filled in LoadContentForEnemy. Attack02 waits until every
        /// bullet in it is dead before ending a pass, and Retreat and Dead kill them all.
        /// </summary>
        List<MachineBullet> bullets = new List<MachineBullet>();

        /// <summary>
        /// Loads every animation, clearing isLooped on all but idle, attack02, jump and rolling.
        /// Looped animations are left running or wound back by hand in the states. A non-looped one
        /// lets a state wait for isAnimationFinished before moving on.
        /// </summary>
        public override void LoadContentForEnemy()
        {
            attack01End = loadAnimation("attack01_End");
            attack01End.isLooped = false;
            attack01Start = loadAnimation("attack01_Start");
            attack01Start.isLooped = false;
            attack02 = loadAnimation("attack02");
            attack02Start = loadAnimation("attack02_Start");
            attack02Start.isLooped = false;
            attack02ToIdle = loadAnimation("attack02_To_Idle");
            attack02ToIdle.isLooped = false;
            attack03 = loadAnimation("attack03");
            attack03.isLooped = false;
            deadAnimation = loadAnimation("dead");
            deadAnimation.isLooped = false;
            fall = loadAnimation("fall");
            fall.isLooped = false;
            hide = loadAnimation("hide");
            hide.isLooped = false;
            idle = loadAnimation("idle");
            idleToFall = loadAnimation("idle_to_fall");
            idleToFall.isLooped = false;
            jump = loadAnimation("jump");
            land = loadAnimation("land");
            land.isLooped = false;
            rolling = loadAnimation("rolling");
            rollingStop = loadAnimation("rolling_Stop");
            rollingStop.isLooped = false;
            show = loadAnimation("show");
            show.isLooped = false;
            stun = loadAnimation("stun");
            stun.isLooped = false;
            stunToJump = loadAnimation("stun_to_jump");
            stunToJump.isLooped = false;
            stunStompToJump = loadAnimation("stunStomp_To_Jump");
            stunStompToJump.isLooped = false;

            // The pool size caps how many bullets can be airborne at once. SpawnBullet assigns its
            // own deathParticle and flightParticle on every spawn, replacing the ones set here.
            for (int i = 0; i < 20; i++)
            {
                var bullet = MachineBullet.CreateBullet(level, gameObject, 875);
                bullets.Add(bullet);
                bullet.deathParticle = "energyBall02Remove";
                bullet.flightParticle = "energyBall02Idle";
                bullet.startParticle = "energyBall02Start";
            }

            // Ordinary hits never kill the boss. Death comes only through the stomp in
            // StateVulnerable or through die().
            isImmortal = true;

            startAnimation = idle;
            initialPosition = new Vector3(1200, 300, 0);
        }

        /// <summary>
        /// Revives the first dead bullet in the pool with the given position and velocity. If all
        /// 20 are alive, the call does nothing and no bullet appears.
        /// </summary>
        private void SpawnBullet(Vector3 world, Vector3 velocity, bool isBouncing)
        {
            foreach (var bullet in bullets)
            {
                if (bullet.dead)
                {
                    bullet.reset();
                    bullet.isBouncing = isBouncing;
                    bullet.dead = false;
                    bullet.world = world;
                    // The Z part of velocity is dropped. Non-bouncing shots get a random speed
                    // factor between 0.9 and 1.1, so volleys spread slightly. Bouncing shots keep
                    // their exact speed.
                    bullet.velocity = (velocity.toVector2() * (isBouncing ? 1 : (0.9f + CommonTools.Random.randomFloat() * 0.2f)));
                    bullet.stage = 1;
                    bullet.latestDraw = true;
                    bullet.deathParticle = "w3BossAmmoCollision";
                    bullet.flightParticle = "w3BossAmmoIdle";
                    bullet.startSound = null;
                    bullet.removeSound = "CannonAmmo_Remove";
                    // Stop after one bullet, so each call spawns at most one.
                    break;
                }
            }
        }

        /// <summary>
        /// States read and write each other's public fields through FindStateByType. The order in
        /// which a flag is set relative to Shift matters wherever the target state's OnEnter reads
        /// it.
        /// </summary>
        private class BossStateMachine : StateMachineComponent
        {
            public EnemyBoss03 enemy;
            /// <summary>
            /// Number of stomps taken so far: 0, 1 or 2. It is set to 0 on the versus screen and
            /// increased in Retreat after a hit. Speeds, repeat counts and which attack follows
            /// Attack01 are chosen from it.
            /// </summary>
            public int cycle;

            public BossStateMachine(EnemyBoss03 boss)
            {
                enemy = boss;

                AddState(new StateVersusScreen(this));
                AddState(new StateShowing(this));
                AddState(new StateIdle(this));
                AddState(new StateAttack01(this));
                AddState(new StateAttack02(this));
                AddState(new StateAttack03(this));
                AddState(new StateAttackRolling(this));
                AddState(new StateVulnerable(this));
                AddState(new StateRetreat(this));
                AddState(new StateDead(this));
            }

            /// <summary>
            /// Base for all boss states. It caches the machine and the enemy so subclasses can
            /// reach both.
            /// </summary>
            public class BossState : State
            {
                protected EnemyBoss03 enemy;
                protected BossStateMachine machine;

                public BossState(BossStateMachine machine)
                    : base(machine)
                {
                    this.machine = machine;
                    this.enemy = machine.enemy;
                }

                /// <summary>
                /// Called by UpdateForEnemy whenever the player is within 160 units of
                /// realPosition. The default does nothing, and of the states shown only
                /// StateVulnerable overrides it.
                /// </summary>
                public virtual void PlayerCollision()
                {

                }
            }

            /// <summary>
            /// Opening state, entered from reset(). It shows the versus overlay while the boss is
            /// hidden, then hands off to Showing.
            /// </summary>
            public class StateVersusScreen : BossState
            {
                public StateVersusScreen(BossStateMachine machine)
                    : base(machine)
                {
                    // Reuses the versus component type from EnemyBoss01, pointed at this boss's
                    // own overlay skeleton.
                    machine.enemy.versusScreen = new EnemyBoss01.BossVersusComponent();
                    machine.enemy.versusScreenElement = new D2GameScreenElement(machine.enemy.versusScreen.Root, new GameScreenElement("skel/Gui/Boss_VersusScreen_03/Boss_VersusScreen_03_Idle"));
                    machine.enemy.versusScreen.Enabled = false;
                    machine.enemy.versusScreenElement.AlignToCenter();
                }

                /// <summary>
                /// Starts a fresh fight: cycle goes to 0, the boss returns to the start position
                /// invisibly, and the Idle flag queues Attack01 as the first attack after Showing.
                /// </summary>
                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);

                    machine.enemy.versusScreen.Enabled = true;
                    machine.enemy.versusScreenElement.GameScreenElement.PlayAnimation(0);
                    machine.cycle = 0;
                    machine.enemy.world = machine.enemy.initialPosition;
                    machine.enemy.DrawEnabled = false;
                    machine.enemy.animation = machine.enemy.idle;
                    machine.FindStateByType<StateIdle>().GoToAttack01 = true;
                    // Clears any leftover stomp so a later non-hit retreat does not take the stomp
                    // branch.
                    machine.FindStateByType<StateRetreat>().WasHit = false;
                }

                /// <summary>
                /// Polls the overlay each frame and leaves only once its animation has ended.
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
                /// Leaving the versus screen starts the player's level entry and resets the boss
                /// health UI, which assumes additionalUI is a D2BossInterface.
                /// </summary>
                public override void OnLeave(State nextState)
                {
                    base.OnLeave(nextState);
                    Level.Get.startLevelShowPlayer();
                    (Level.Get.additionalUI as D2BossInterface).reset();
                }
            }

            /// <summary>
            /// Plays the appearance animation at the start position facing left, then goes to Idle.
            /// States that end an attack set the Idle flag before or right after shifting here.
            /// </summary>
            private class StateShowing : BossState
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
                    enemy.world = enemy.initialPosition;
                    enemy.direction = Direction.Left;
                    TheGame.Get.ParticleManager.TriggerParticle("w3BossShow", enemy.world + new Vector3(enemy.collisionBox.center.X, 50, 0));
                }

                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);
                    // Rewritten every frame, so Idle always waits 2 seconds after an appearance,
                    // whatever the earlier state set.
                    machine.FindStateByType<StateIdle>().timeToWaitInState = 2;
                    if (machine.enemy.isAnimationFinished())
                        Shift(typeof(StateIdle));
                }
            }

            /// <summary>
            /// Waits, then dispatches on the GoTo flags. Other states set these flags to choose
            /// what follows.
            /// </summary>
            public class StateIdle : BossState
            {
                public bool GoToAttack01;
                public bool GoToAttack02;
                public bool GoToAttack03;
                public bool GoToAttackRolling;
                /// <summary>
                /// Seconds that must pass in Idle before any flag is acted on.
                /// </summary>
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

                /// <summary>
                /// Once the wait has passed and the player is alive, the first set flag in the
                /// order 01, 02, 03, rolling wins and is cleared. If no flag is set, the boss stays
                /// idle.
                /// </summary>
                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);
                    if (machine.TimeInActiveState > timeToWaitInState && !Level.Get.player.dead)
                    {
                        if (GoToAttack01)
                        {
                            GoToAttack01 = false;
                            enemy.level.playSound("Boss_Talk_01", enemy.realPosition);
                            // Attack01 counts its own re-entries, so the counter must be cleared
                            // here before each new series.
                            machine.FindStateByType<StateAttack01>().timesRepeated = 0;
                            Shift(typeof(StateAttack01));
                        }

                        else if (GoToAttack02)
                        {
                            GoToAttack02 = false;
                            enemy.level.playSound("Boss_Talk_02", enemy.realPosition);
                            Shift(typeof(StateAttack02));
                        }

                        else if (GoToAttack03)
                        {
                            GoToAttack03 = false;
                            enemy.level.playSound("Boss_Talk_03", enemy.realPosition);
                            Shift(typeof(StateAttack03));
                        }

                        else if (GoToAttackRolling)
                        {
                            GoToAttackRolling = false;
                            Shift(typeof(StateAttackRolling));
                        }
                    }
                }
            }

            /// <summary>
            /// Repeated volley attack. Each round the boss teleports between X 200 and 1200, fires
            /// an aimed fan of bullets, idles, hides, and re-enters this state with timesRepeated
            /// raised by one.
            /// </summary>
            public class StateAttack01 : BossState
            {
                /// <summary>
                /// Rounds already finished in this series. Idle resets it to 0, and the hide step
                /// in Update raises it.
                /// </summary>
                public int timesRepeated;

                public StateAttack01(BossStateMachine machine)
                    : base(machine)
                {
                }

                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);

                    // Odd rounds use X 200 and even rounds use X 1200. Example: entering from Idle
                    // at the start position (1200) with timesRepeated 0 needs no teleport, and
                    // round 1 then jumps to 200.
                    bool firstOption = timesRepeated % 2 == 1;

                    float distX = (firstOption ? 200 : 1200);

                    // When the new spot is more than 100 units away, the boss plays show first
                    // with attack01Start queued and flips its facing, so it faces back across the
                    // arena.
                    if (Math.Abs(distX - enemy.world.X) > 100)
                    {
                        enemy.animation = enemy.show;
                        enemy.nextAnimation = enemy.attack01Start;
                        enemy.direction = enemy.direction == Direction.Right ? Direction.Left : Direction.Right;
                    }
                    else
                        machine.enemy.animation = machine.enemy.attack01Start;

                    enemy.world = enemy.world.SetX(distX);

                    // The appearance particle is only needed when a teleport happened, which the
                    // show animation marks.
                    if (enemy.animation == enemy.show)
                    {
                        TheGame.Get.ParticleManager.TriggerParticle("w3BossShow", enemy.world + new Vector3(enemy.collisionBox.center.X, 50, 0));
                    }
                }

                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);

                    // Muzzle point relative to the boss, mirrored by facing. It is used both for
                    // the charge particle and as the spawn point of the volley.
                    var bulletPosition = enemy.world + new Vector3(100 + enemy.getDirectionFactor() * -25, 510, 0);

                    if (machine.enemy.animation == machine.enemy.attack01End)
                    {
                        if (machine.enemy.isAnimationFinished())
                            machine.enemy.animation = machine.enemy.idle;
                    }

                    if (enemy.animation == enemy.attack01Start)
                        TheGame.Get.ParticleManager.TriggerParticle("w3BossCharge", bulletPosition + enemy.bullets[0].collisionBox.center);

                    // The volley fires once, at the frame attack01Start finishes, because the
                    // animation is switched to attack01End in the same step.
                    if (enemy.animation == enemy.attack01Start)
                    {
                        if (machine.enemy.isAnimationFinished())
                        {
                            enemy.animation = enemy.attack01End;

                            // Bullet speed per cycle: 300, then 375, then 450.
                            float speedFactor = 300;
                            if (machine.cycle == 1)
                                speedFactor = 375;
                            if (machine.cycle == 2)
                                speedFactor = 450;

                            // The aim point keeps the player's X but forces Y to 1111, so bullets
                            // are aimed at that fixed height below the player's horizontal
                            // position rather than at the player.
                            var playerPosition = enemy.level.player.WorldCenter;
                            playerPosition.Y = 1111;

                            Level.playSound("Cannon_Shoot");
                            // Each bullet is aimed from the muzzle plus (50, 50) toward the aim
                            // point, normalized and scaled by the speed. The three base shots
                            // target the player's X, 300 units in front along the facing, and 200
                            // units behind.
                            enemy.SpawnBullet(
                                bulletPosition,
                                (playerPosition - (bulletPosition + new Vector3(50, 50, 0))).NormalizedSafeCopy() * speedFactor,
                                false);
                            enemy.SpawnBullet(
                                bulletPosition,
                                (playerPosition + new Vector3(enemy.getDirectionFactor() * 300, 0, 0) - (bulletPosition + new Vector3(50, 50, 0))).NormalizedSafeCopy() * speedFactor,
                                false);
                            enemy.SpawnBullet(
                                bulletPosition,
                                (playerPosition + new Vector3(enemy.getDirectionFactor() * -200, 0, 0) - (bulletPosition + new Vector3(50, 50, 0))).NormalizedSafeCopy() * speedFactor,
                                false);

                            // Extra shots appear from cycle 1 (300 units further along the facing,
                            // at 450) and from cycle 2 (at -400), and never in easy mode.
                            if (machine.cycle >= 1 && !TheGame.Get.GameState.IsEasy)
                            {
                                enemy.SpawnBullet(
                                    bulletPosition,
                                    (playerPosition + new Vector3(enemy.getDirectionFactor() * 450, 0, 0) - (bulletPosition + new Vector3(50, 50, 0))).NormalizedSafeCopy() * speedFactor,
                                    false);
                            }

                            if (machine.cycle >= 2 && !TheGame.Get.GameState.IsEasy)
                            {
                                enemy.SpawnBullet(
                                    bulletPosition,
                                    (playerPosition + new Vector3(enemy.getDirectionFactor() * -400, 0, 0) - (bulletPosition + new Vector3(50, 50, 0))).NormalizedSafeCopy() * speedFactor,
                                    false);
                            }
                        }
                    }

                    // After 2 seconds of idle following the volley, either end the series or hide
                    // for the next round. The series ends once timesRepeated reaches 2 + cycle, so
                    // cycle 0 fires three volleys.
                    if (machine.enemy.animation == machine.enemy.idle && enemy.animationTime > 2)
                    {
                        // The follow-up attack depends on cycle: rolling at 0, Attack03 at 1,
                        // Attack02 at 2.
                        if (timesRepeated >= 2 + machine.cycle)
                        {
                            if (machine.cycle == 0)
                                machine.FindStateByType<StateIdle>().GoToAttackRolling = true;
                            if (machine.cycle == 1)
                                machine.FindStateByType<StateIdle>().GoToAttack03 = true;
                            if (machine.cycle == 2)
                                machine.FindStateByType<StateIdle>().GoToAttack02 = true;

                            machine.FindStateByType<StateIdle>().timeToWaitInState = 2;
                            Shift(typeof(StateIdle));
                        }
                        else
                            enemy.animation = enemy.hide;
                    }

                    // After hiding, shifting to this same state runs OnEnter again for the next
                    // position.
                    if (enemy.animation == enemy.hide && enemy.isAnimationFinished())
                    {
                        timesRepeated++;
                        Shift(typeof(StateAttack01));
                    }
                }
            }

            /// <summary>
            /// Sweep attack. The boss crosses the arena at 400 units per second and drops bullets
            /// straight down on a fixed grid with one gap, for three passes.
            /// </summary>
            private class StateAttack02 : BossState
            {
                private float lastBulletX;
                private bool skipRight;
                private int numRepeats;
                private int holeOffset;

                public StateAttack02(BossStateMachine machine)
                    : base(machine)
                {
                }

                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);
                    machine.enemy.animation = machine.enemy.attack02Start;
                    machine.enemy.nextAnimation = machine.enemy.attack02;
                    // Grid origin for a leftward first pass. The first drop lands one section size
                    // left of this.
                    lastBulletX = 1540;
                    skipRight = enemy.level.player.WorldCenter.X < 750;
                    numRepeats = 0;
                    // Picks 0 to 3, which moves the gap on the grid in 100-unit steps.
                    holeOffset = CommonTools.Random.Next(4);
                }

                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);
                    if (enemy.animation == enemy.attack02)
                    {
                        enemy.world += new Vector3(400 * timeSpan.TotalSecondsF() * enemy.getDirectionFactor(), 0, 0);

                        // Drop point measured from the boss, offset differently for each facing.
                        var posX = enemy.world.X + (enemy.direction == Direction.Left ? 210 : -20);

                        // Distance between drops: 100 normally and 250 in easy mode, so easy gives
                        // fewer bullets.
                        int sectionSize = 100;

                        if (TheGame.Get.GameState.IsEasy)
                        {
                            sectionSize = 250;
                        }

                        // A drop is due once the boss has moved a full section past the last grid
                        // point in its direction of travel.
                        if ((enemy.direction == Direction.Left && posX < lastBulletX - sectionSize ||
                            enemy.direction == Direction.Right && posX > lastBulletX + sectionSize))
                        {
                            // Only drop inside the arena band. Outside it, lastBulletX is left
                            // unchanged.
                            if (posX > 170 && posX < 1450)
                            {
                                // Snap to the next grid point instead of the boss's exact
                                // position, so drop spacing does not depend on frame length.
                                posX = lastBulletX + sectionSize * enemy.getDirectionFactor();

                                bool skip = false;

                                // Leave a gap near the hole centre. Example: moving left with
                                // holeOffset 2, the centre is 430, so the grid points 540, 440 and
                                // 340 (all within 120) get no bullet.
                                if (enemy.direction == Direction.Right && Math.Abs(posX - (1400 - 100 * holeOffset)) < 120)
                                    skip = true;
                                if (enemy.direction == Direction.Left && Math.Abs(posX - (230 + 100 * holeOffset)) < 120)
                                    skip = true;

                                if (!skip)
                                {
                                    enemy.SpawnBullet(new Vector3(posX, enemy.world.Y + 320, 0), new Vector3(0, 300, 0), false);
                                    Level.Get.playSound("Cannon_Shoot", enemy.WorldCenter);
                                }

                                lastBulletX = posX;
                            }
                        }
                    }

                    // A pass only ends once every pooled bullet is dead, which covers bullets from
                    // earlier states too.
                    bool allBulletsDead = true;
                    foreach (var bullet in enemy.bullets)
                    {
                        if (!bullet.dead)
                            allBulletsDead = false;
                    }

                    if (allBulletsDead)
                    {
                        // The boss has to be well past the edge (X below -300 or above 1800)
                        // before the next pass starts.
                        if (enemy.direction == Direction.Left && enemy.world.X < -300 ||
                            enemy.direction == Direction.Right && enemy.world.X > 1800)
                        {
                            numRepeats++;

                            // After three passes, reappear through Showing and queue Attack03
                            // next. Returning right away stops the reposition below from running.
                            if (numRepeats >= 3)
                            {
                                Shift(typeof(StateShowing));
                                machine.FindStateByType<StateIdle>().GoToAttack03 = true;
                                machine.FindStateByType<StateIdle>().timeToWaitInState = 2;
                                return;
                            }

                            // Turn around, pick a new gap, reset the grid origin to the side the
                            // boss now starts from, and place it just off-screen on that side.
                            enemy.direction = enemy.direction == Direction.Right ? Direction.Left : Direction.Right;
                            skipRight = enemy.level.player.WorldCenter.X < 750;
                            holeOffset = CommonTools.Random.Next(4);
                            lastBulletX = enemy.direction == Direction.Left ? 1540 : 70;

                            if (enemy.direction == Direction.Right)
                            {
                                enemy.world = enemy.world.SetX(-100);
                            }
                            else
                                enemy.world = enemy.world.SetX(1600);
                        }
                    }
                }
            }

            /// <summary>
            /// Lob attack. It fires one bouncing bullet near the end of each play of attack03 and
            /// replays the animation until enough shots are out.
            /// </summary>
            private class StateAttack03 : BossState
            {
                private int numBulletsShot;
                private bool bulletShot;

                public StateAttack03(BossStateMachine machine)
                    : base(machine)
                {
                }

                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);
                    machine.enemy.animation = machine.enemy.attack03;
                    numBulletsShot = 0;
                    bulletShot = false;
                }

                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);

                    // This check runs before the firing check, so a shot due in the same frame as
                    // the finish fires after the count is tested.
                    if (machine.enemy.isAnimationFinished())
                    {
                        // Shots needed are 1 + cycle, minus 1 in easy mode. Normal cycle 1 needs
                        // two shots.
                        if (numBulletsShot >= 1 + machine.cycle - (TheGame.Get.GameState.IsEasy ? 1 : 0))
                        {
                            Shift(typeof(StateIdle));
                            machine.FindStateByType<StateIdle>().GoToAttackRolling = true;
                            machine.FindStateByType<StateIdle>().timeToWaitInState = 2;
                        }
                        else
                        {
                            // Winds the non-looped animation back by one full length so it plays
                            // again without resetting the state.
                            enemy.animationTime -= enemy.animation.totalAnimationTime;
                            bulletShot = false;
                        }
                    }

                    // Fires once per play, when less than 0.5 seconds of the animation remain.
                    // bulletShot blocks repeats until the rewind clears it.
                    if (enemy.animationTime > enemy.animation.totalAnimationTime - 0.5f && !bulletShot)
                    {
                        var bulletPosition = enemy.world + new Vector3(100 + enemy.getDirectionFactor() * 50, 260, 0);

                        float speed = 300;
                        if (machine.cycle == 1)
                            speed = 375;
                        if (machine.cycle == 2)
                            speed = 450;

                        // The direction is (facing × (1 + 0.25·n), -1), normalized. The first shot
                        // leaves at 45 degrees and later ones are flatter: n = 2 gives (1.5, -1).
                        enemy.SpawnBullet(bulletPosition, new Vector3(enemy.getDirectionFactor() * (1 + numBulletsShot * 0.25f), -1, 0).NormalizedSafeCopy() * speed, true);
                        Level.Get.playSound("Cannon_Shoot", bulletPosition);

                        numBulletsShot++;
                        bulletShot = true;
                    }
                }
            }

            /// <summary>
            /// The boss drops to the floor, rolls back and forth between the arena edges, and after
            /// enough turns stops near the middle to become vulnerable.
            /// </summary>
            private class StateAttackRolling : BossState
            {
                private int timesRepeated;
                private bool stunNow;

                public StateAttackRolling(BossStateMachine machine)
                    : base(machine)
                {
                }

                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);
                    enemy.animation = enemy.idleToFall;
                    enemy.nextAnimation = enemy.fall;
                    stunNow = false;

                    timesRepeated = 0;
                }

                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);

                    // The boss falls at 400 units per second until collision handling reports a
                    // push. That push counts as landing and starts the rolling loop.
                    if (machine.enemy.animation == machine.enemy.fall)
                    {
                        enemy.world += new Vector3(0, 400 * timeSpan.TotalSecondsF(), 0);
                        if (enemy.forceCollision != Vector2.Zero)
                        {
                            enemy.animation = enemy.land;
                            enemy.nextAnimation = enemy.rolling;
                            // Applies the collision push and lifts the boss 10 units so it starts
                            // rolling clear of the floor.
                            enemy.world += enemy.forceCollision.toVector3() + new Vector3(0, -10, 0);

                            TheGame.Get.ParticleManager.TriggerParticle("w3BossLand", machine.enemy.realPosition + new Vector3(0, 130, 0));
                            enemy.level.playSound("W3_Boss_Land", enemy.realPosition);
                        }

                        TheGame.Get.ParticleManager.TriggerParticle("w3BossFall", machine.enemy.realPosition);
                    }

                    if (enemy.animation == enemy.rolling)
                    {
                        Level.Get.playContinuousSound("Boss_Rolling", enemy.WorldCenter);
                        // Turns at X 280 and 1420 based on realPosition, and each turn counts as
                        // one repeat.
                        if (enemy.realPosition.X < 280 && enemy.direction == Direction.Left)
                        {
                            timesRepeated++;
                            enemy.direction = Direction.Right;
                        }

                        if (enemy.realPosition.X > 1420 && enemy.direction == Direction.Right)
                        {
                            timesRepeated++;
                            enemy.direction = Direction.Left;
                        }

                        enemy.world += new Vector3(enemy.getDirectionFactor() * 400 * timeSpan.TotalSecondsF(), 0, 0);

                        // The looped rolling time is wrapped by hand so animationTime stays within
                        // one loop, which the stun timing below needs.
                        if (enemy.animationTime > enemy.animation.totalAnimationTime)
                            enemy.animationTime -= enemy.animation.totalAnimationTime;

                        TheGame.Get.ParticleManager.TriggerParticle("w3BossRolling", machine.enemy.realPosition + new Vector3(0, 115, 0));
                    }

                    // After 3 + cycle turns, stopping becomes allowed while the boss is within 200
                    // units of X 850. Once set, stunNow stays set even if the boss rolls out of
                    // that range.
                    if (timesRepeated >= 3 + machine.cycle)
                    {
                        if (Math.Abs(enemy.realPosition.X - 850) < 200)
                        {
                            stunNow = true;
                        }
                    }

                    // The switch to Vulnerable waits for the start of a rolling loop, so the stop
                    // always begins at the same point of the animation.
                    if (stunNow && enemy.animationTime < 0.1f)
                    {
                        Shift(typeof(StateVulnerable));
                    }
                }
            }

            /// <summary>
            /// The only window for damaging the boss. It stops rolling, drops its contact damage
            /// and shield, and if not stomped before stun ends, retreats unharmed.
            /// </summary>
            public class StateVulnerable : BossState
            {
                private Vector3 initialOffset;

                public StateVulnerable(BossStateMachine machine)
                    : base(machine)
                {
                }

                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);
                    enemy.animation = enemy.rollingStop;
                    enemy.nextAnimation = enemy.stun;

                    enemy.dealsDamage = false;

                    TheGame.Get.ParticleManager.TriggerParticle("w3BossShieldOut", machine.enemy.realPosition);
                    // A new vulnerable window always starts as not hit, so a timeout takes the
                    // shielded retreat.
                    machine.FindStateByType<StateRetreat>().WasHit = false;
                }

                public override void OnLeave(State nextState)
                {
                    base.OnLeave(nextState);
                }

                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);

                    // The stun ran out without a stomp, and Retreat's WasHit is still false.
                    if (enemy.animation == enemy.stun && enemy.isAnimationFinished())
                        Shift(typeof(StateRetreat));
                }

                /// <summary>
                /// The stomp must come from above realPosition. An airborne player who is not
                /// stomping is bounced off, and a player on the ground is hurt even though contact
                /// damage is off here.
                /// </summary>
                public override void PlayerCollision()
                {
                    base.PlayerCollision();

                    if (Level.Get.player.isStomping() && (Level.Get.player.world + Level.Get.player.collisionBox.center).Y < machine.enemy.realPosition.Y)
                    {
                        TheGame.Get.ParticleManager.TriggerParticle("w3BossHit", machine.enemy.realPosition);
                        // The first two stomps (cycle 0 and 1) retreat. The third, at cycle 2,
                        // kills the boss.
                        if (machine.cycle <= 1)
                        {
                            // WasHit is set before the shift, which enters Retreat at once, so its
                            // OnEnter takes the stomp branch.
                            machine.FindStateByType<StateRetreat>().WasHit = true;
                            Shift(typeof(StateRetreat));
                        }
                        else
                        {
                            Shift(typeof(StateDead));
                        }
                        Level.Get.player.makeBounce();
                        TheGame.Get.level.playSound("W3_Boss_Hit", enemy.realPosition);
                    }
                    else if (!Level.Get.player.isOnGround())
                    {
                        // Skipping an already-bouncing player keeps bounce and particle from
                        // firing again every frame during contact.
                        if (!Level.Get.player.isBouncing())
                        {
                            Level.Get.player.makeBounce();
                            TheGame.Get.ParticleManager.TriggerParticle("w3BossBounce", machine.enemy.realPosition + new Vector3(0, -130, 0));
                        }
                    }
                    else
                        Level.Get.player.makeDamage(this);
                }
            }

            /// <summary>
            /// Clears the arena of bullets and jumps the boss off the top of the screen, then
            /// reappears through Showing with Attack01 queued.
            /// </summary>
            public class StateRetreat : BossState
            {
                /// <summary>
                /// Set by Vulnerable before a stomp shift and cleared by VersusScreen and
                /// Vulnerable on entry. It selects the animation and bookkeeping in OnEnter and the
                /// jump particle in Update.
                /// </summary>
                public bool WasHit = false;

                public StateRetreat(BossStateMachine machine)
                    : base(machine)
                {
                }

                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);

                    foreach (var bullet in enemy.bullets)
                    {
                        bullet.Kill("w3BossAmmoRemove");
                    }

                    // After a stomp, hide one health segment, give 1000 points and raise cycle.
                    // The cycle <= 1 test always holds here, since cycle 2 goes to Dead instead.
                    if (WasHit)
                    {
                        machine.enemy.animation = machine.enemy.stunStompToJump;
                        if (machine.cycle <= 1)
                            (Level.Get.additionalUI as D2BossInterface).hideHealth(machine.cycle);

                        Level.Get.player.score += 1000;
                        machine.cycle++;
                    }
                    else
                    {
                        // The unhurt branch turns contact damage and the shield back on at once.
                        enemy.dealsDamage = true;

                        TheGame.Get.ParticleManager.TriggerParticle("w3BossShieldIn", machine.enemy.realPosition);
                        machine.enemy.animation = machine.enemy.stunToJump;
                    }
                }

                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);

                    // Either stun-to-jump animation leads into the jump.
                    if (enemy.animation == enemy.stunToJump || enemy.animation == enemy.stunStompToJump)
                    {
                        if (enemy.isAnimationFinished())
                            enemy.animation = machine.enemy.jump;
                    }

                    if (machine.enemy.animation == enemy.jump)
                    {
                        TheGame.Get.ParticleManager.TriggerParticle(WasHit ? "w3BossStompJump" : "w3BossJump", machine.enemy.realPosition);
                        enemy.world += new Vector3(0, -800, 0) * timeSpan.TotalSecondsF();
                        // The boss rises at 800 units per second and is gone from view once Y
                        // drops below -700.
                        if (enemy.world.Y < -700)
                        {
                            machine.FindStateByType<StateIdle>().GoToAttack01 = true;
                            Shift(typeof(StateShowing));
                        }
                    }
                }
            }

            /// <summary>
            /// Final state. It stops the player, clears bullets, and shows level complete once the
            /// death animation has played.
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
                    machine.enemy.animation = machine.enemy.deadAnimation;

                    (Level.Get.additionalUI as D2BossInterface).hideHealth(2);
                    // The kill bonus is only given when StoryModeLevel is 5 or lower.
                    if (TheGame.Get.GameState.StoryModeLevel <= 5)
                    {
                        Level.Get.player.score += 1000;
                    }

                    Level.Get.player.DisableInput = true;
                    Level.Get.player.DisableMovement = true;
                    machine.enemy.dealsDamage = false;
                    foreach (var bullet in enemy.bullets)
                    {
                        bullet.Kill("w3BossAmmoRemove");
                    }
                }

                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);
                    // Checked every frame after the non-looped death animation finishes, so
                    // showLevelComplete is called repeatedly from then on.
                    if (machine.enemy.isAnimationFinished())
                        Level.Get.showLevelComplete();
                }
            }
        }

        /// <summary>
        /// Forces the death sequence from outside the state machine, whatever state is active.
        /// </summary>
        public void die()
        {
            machine.Shift(typeof(BossStateMachine.StateDead));
        }
        
        /// <summary>
        /// Left empty, so player contact is handled only by the distance check in UpdateForEnemy.
        /// </summary>
        public override void collisionWithPlayerHandler(Level level)
        {
        }

        /// <summary>
        /// World point used for player contact, turn limits, particles and sounds. It is recomputed
        /// from the animated mesh in every UpdateForEnemy.
        /// </summary>
        Vector3 realPosition;
        public override void UpdateForEnemy()
        {
            updateProtectionTime();

            // The machine steps first, so the movement each state makes this frame is seen by the
            // region and collision handlers that follow.
            machine.SynchronousUpdate(TimeSpan.FromSeconds(timeUnit));
            regionCollisionHandler(level);

            obslugaKolizji();

            var average = Vector3.Zero;
            var count = 0;
            for (var i = 0; i < vertexs.Length; i++)
            {
                if (vertexs[i].Position != Vector3.Zero)
                {
                    if ((vertexs[i]).TextureCoordinate.X > 0.9f && (vertexs[i]).TextureCoordinate.Y > 0.9f)
                    {
                        average += vertexs[i].Position + vertexs[i - 2].Position;
                        count += 2;
                        break;
                    }
                }
            }

            if (count != 0)
            {
                average /= count;
                average *= 10;
                average *= new Vector3(getDirectionFactor() * -1, 1, 1);
            }
            else
            {
                average = new Vector3(0, -500, 0);
            }

            realPosition = world + collisionBox.center + new Vector3(getDirectionFactor() * (-20) - 20, 10, 0);
            if (animation == rolling || animation == rollingStop || animation == stun)
                realPosition += new Vector3(0, 40, 0);

            var realPosition2 = AnimationUtil.findTextureWorld(verticesList, new Vector2(0, 0), new Vector2(0.48f, 0.49f));
            // The final value comes from the current animation's vertices through
            // AnimationUtil.findTextureWorld, transformed by the enemy layer's world translation.
            // It replaces the estimate built just above.
            realPosition = Vector3.Transform(realPosition2, level.enemyLayer.getWorldTranslation(this));

            // Contact is a simple radius test: within 160 units of the player's collision centre.
            if ((realPosition - (level.player.world + level.player.collisionBox.center)).Length() < 160)
            {
                (machine.CurrentState as BossStateMachine.BossState).PlayerCollision();
                // Contact damage needs dealsDamage and at least 0.05 seconds in the current state,
                // so a state that has just begun cannot hurt on its first frames.
                if (dealsDamage && machine.TimeInActiveState > 0.05f)
                    makeDamage();
            }

            // The shield particle shows in all states except the versus screen, vulnerable, dead,
            // and a retreat after a stomp.
            if (!(machine.CurrentState is BossStateMachine.StateVersusScreen) && !(machine.CurrentState is BossStateMachine.StateVulnerable) && !(machine.CurrentState is BossStateMachine.StateDead))
            {
                if (!(machine.CurrentState is BossStateMachine.StateRetreat) || !(machine.FindStateByType<BossStateMachine.StateRetreat>().WasHit))
                    TheGame.Get.ParticleManager.TriggerParticle("w3BossShield", machine.enemy.realPosition);
            }
        }
        /// <summary>
        /// True while touching the boss hurts the player. Idle and the unhurt retreat turn it on,
        /// and Vulnerable and Dead turn it off.
        /// </summary>
        private bool dealsDamage;

        /// <summary>
        /// Skips the hit while the player is protected. Otherwise it damages the player and sets
        /// the boss's own hit protection timer to the configured value.
        /// </summary>
        private void makeDamage()
        {
            if (Level.Get.player.isProtected())
                return;
            Level.Get.player.makeDamage(this);
            machine.enemy._protectionTime = Configuration.ENEMY_HIT_PROTECTION_TIME;

        }

        /// <summary>
        /// Puts the boss back at the start and replays the versus screen. The Idle flags are
        /// cleared before the shift, whose OnEnter then sets GoToAttack01 for the opening attack.
        /// </summary>
        public override void reset()
        {
            base.reset();
            world = initialPosition;

            // All four attack flags are cleared so no queued attack survives into the new fight.
            machine.FindStateByType<BossStateMachine.StateIdle>().GoToAttack01 = false;
            machine.FindStateByType<BossStateMachine.StateIdle>().GoToAttack02 = false;
            machine.FindStateByType<BossStateMachine.StateIdle>().GoToAttack03 = false;
            machine.FindStateByType<BossStateMachine.StateIdle>().GoToAttackRolling = false;

            // The shift runs the versus screen's OnEnter, which resets cycle, position, visibility
            // and the opening flag.
            machine.Shift(typeof(BossStateMachine.StateVersusScreen));

            dead = false;
        }
    }
}
