/*
 * Runs a boss fight. The boss is an Enemy whose per-frame update drives a BossStateMachine through
 * these stages: a versus screen, rising in, idling, shooting pooled bullets, flying passes,
 * repeated stomps and a vulnerable window, until a third successful player stomp kills it.
 * UpdateForEnemy first advances the machine, then derives realPosition from the rendered mesh and
 * uses it for player contact, damage and particles. The states read and write the boss's fields
 * (animation, world, dealsDamage, realPosition) directly through machine.enemy. The shared counter
 * machine.cycle is reset on the versus screen and raised after each hit, and it scales stomp
 * counts, waits and fly passes.
 */
using System;
using System.Collections.Generic;
using IndieEngine;
using IndieEngine.Components;
using IndieEngine.Components.D2;
using Microsoft.Xna.Framework;
using Oozi.Model;

namespace Oozi
{
	public class EnemyBoss01 : Enemy, ISequence
	{
		/// <summary>
		/// Animation clips loaded by name in LoadContentForEnemy; the states put them into
		/// animation and nextAnimation to chain a one-shot clip into a follow-up.
		/// </summary>
		AnimationDefinition danger;
		AnimationDefinition dangerToIdle;
		AnimationDefinition deadAnimation;
		AnimationDefinition fly;
		AnimationDefinition hide;
		AnimationDefinition hit;
		AnimationDefinition idle;
		AnimationDefinition idleToDanger;
		AnimationDefinition shoot;
		AnimationDefinition show;
		AnimationDefinition stomp;
		AnimationDefinition stompFailedHide;
		AnimationDefinition stompFailedIdle;
		AnimationDefinition stompFailedStart;
		AnimationDefinition noHit;
		AnimationDefinition stompStart;
		AnimationDefinition stompStartIdle;

		BossStateMachine machine;
		/// <summary>
		/// Pool of Bullet enemies already present in the level's enemy layer; a bullet counts as
		/// free while dead is true, and StateShooting revives the first free one.
		/// </summary>
		List<Bullet> bullets = new List<Bullet>();
		/// <summary>
		/// Home point recorded at load, offset by (50, 25) from the placed position; Showing, Fly
		/// and reset all move the boss relative to it.
		/// </summary>
		Vector3 initialPosition;
		D2Component versusScreen;
		D2GameScreenElement versusScreenElement;
		/// <summary>
		/// Boss position derived each frame from the mesh in UpdateForEnemy; contact, aiming and
		/// particle checks use it instead of world.
		/// </summary>
		Vector3 realPosition;
		/// <summary>
		/// While true, touching the boss damages the player and the shield particle shows; only
		/// StateVulnerable (after 0.75 s) and StateDead clear it.
		/// </summary>
		bool dealsDamage;

		public EnemyBoss01(ModelGameObject gameObject)
			: base(gameObject)
		{
			// The machine is built here, so the StateVersusScreen constructor creates the versus
			// UI on Level.Get.levelUI while this object is being constructed.
			machine = new BossStateMachine(this);
			UpdateAlways = true;
		}

		public override void LoadContentForEnemy()
		{
			danger = loadAnimation("Danger");
			dangerToIdle = loadAnimation("Danger_to_Idle");
			deadAnimation = loadAnimation("Dead");
			// Clips that must play once are set not to loop, since states wait on
			// isAnimationFinished for them.
			deadAnimation.isLooped = false;
			fly = loadAnimation("Fly");
			hide = loadAnimation("Hide");
			hide.isLooped = false;
			hit = loadAnimation("Hit");
			hit.isLooped = false;
			noHit = loadAnimation("noHit");
			noHit.isLooped = false;
			stompStart = loadAnimation("stompStart");
			stompStart.isLooped = false;
			stompStartIdle = loadAnimation("stompStart_Idle");
			idle = loadAnimation("Idle");
			idleToDanger = loadAnimation("Idle_to_Danger");
			shoot = loadAnimation("Shoot");
			show = loadAnimation("Show");
			show.isLooped = false;
			stomp = loadAnimation("Stomp");
			stomp.isLooped = false;
			stompFailedHide = loadAnimation("StompFailed_Hide");
			stompFailedHide.isLooped = false;
			stompFailedIdle = loadAnimation("StompFailed_Idle");
			stompFailedStart = loadAnimation("StompFailed_Start");
			stompFailedStart.isLooped = false;
			startAnimation = idle;

			// Only bullets already in enemyLayer.enemies at this point join the pool.
			foreach (Enemy enemy in level.enemyLayer.enemies) {
				if (enemy is Bullet) {
					bullets.Add(enemy as Bullet);
				}
			}

			initialPosition = world + new Vector3(50, 25, 0);
		}


		/// <summary>
		/// Contact is handled in UpdateForEnemy through the current state's PlayerCollision, so the
		/// generic handler does nothing.
		/// </summary>
		public override void collisionWithPlayerHandler(Level level)
		{
			// None
		}

		public override void UpdateForEnemy()
		{
			// The machine advances before the position and contact checks, so those see the state
			// and clip chosen this frame.
			updateProtectionTime();
			machine.SynchronousUpdate(TimeSpan.FromSeconds(timeUnit));

			// update
			regionCollisionHandler(level);

			// find enemy position
			Vector3 pos = Vector3.Zero;
			{
				// Takes the first non-zero vertex whose texture coordinates both exceed 0.9 and
				// averages it with the vertex two slots before. It then scales the result by 10
				// and mirrors X by the facing. For example, positions (3,4,0) and (1,2,0) average
				// to (2,3,0) and scale to (20,30,0) before the X flip.
				int verts = 0;
				for (int i = 0; i < vertexs.Length; ++i) {
					if (vertexs[i].Position != Vector3.Zero &&
						vertexs[i].TextureCoordinate.X > 0.9f && vertexs[i].TextureCoordinate.Y > 0.9f) {
						pos += vertexs[i].Position + vertexs[i - 2].Position;
						verts += 2;
						break;
					}
				}

				if (verts != 0) {
					pos /= verts;
					pos *= 10;
					pos *= new Vector3(getDirectionFactor() * -1f, 1, 1);
				} else {
					// With no matching vertex, the offset falls back to (0, -500).
					pos = new Vector3(0, -500, 0);
				}
			}

			realPosition = world + pos;
			// Facing left shifts the point 100 to the right, matching the 100 offset used for the
			// shield particle below.
			if (direction == Oozi.Model.Direction.Left) {
				realPosition += new Vector3(100, 0, 0);
			}

			// check player distance
			if ((realPosition - (level.player.world + level.player.collisionBox.center)).Length() < 140) {
				// Within 140 units of the player's collision centre, the state reacts first
				// (StateVulnerable may switch to Hit or Dead here). Damage follows only if
				// dealsDamage is still set and the state has run over 0.05 s.
				machine.CurrentState.As<BossStateMachine.BossState>().PlayerCollision();
				if (dealsDamage && machine.TimeInActiveState > 0.05f) {
					makeDamage();
				}
			}

			// The shield particle shows whenever the boss can damage, except during the versus
			// screen, where the boss is hidden.
			if (machine.TimeInActiveState > 0.05f && dealsDamage && !(machine.CurrentState is BossStateMachine.StateVersusScreen)) {
				Vector2 offset = Vector2.Zero;
				if (direction == Oozi.Model.Direction.Left) {
					offset = new Vector2(100, 0);
				}
				TheGame.Get.ParticleManager.TriggerParticle("w1BossImmortal", realPosition.toVector2() + offset);
			}
		}

		/// <summary>
		/// Damage is skipped while the player is protected; after a hit the boss's own protection
		/// timer is set to the configured hit protection time.
		/// </summary>
		void makeDamage()
		{
			if (!Level.Get.player.isProtected()) {
				Level.Get.player.makeDamage(this);
				machine.enemy._protectionTime = Configuration.ENEMY_HIT_PROTECTION_TIME;
			}
		}

		/// <summary>
		/// Restarts the fight: back to the home point and into the versus screen, which resets
		/// cycle, the idle flags and the bullet pool.
		/// </summary>
		public override void reset()
		{
			base.reset();
			world = initialPosition;
			machine.Shift(typeof(BossStateMachine.StateVersusScreen));
			dead = false;
		}

		#region Subclasses

		/// <summary>
		/// UI layer for the versus screen, attached to the level UI; its Draw adds nothing to the
		/// base.
		/// </summary>
		public class BossVersusComponent : D2Component
		{
			public BossVersusComponent()
				: base(Level.Get.levelUI, true)
			{
			}

			#region Overrides

			public override void Draw(Vector2 screenOffset)
			{
				base.Draw(screenOffset);
			}
			#endregion
		}

		/// <summary>
		/// Boss projectile: moves in a straight line at the velocity StateShooting gives it, and
		/// dies on player contact or any tilemap push, which makes it reusable in the pool.
		/// </summary>
		public class Bullet : Enemy
		{
			AnimationDefinition idle;

			public Bullet(ModelGameObject gameObject)
				: base(gameObject)
			{
			}

			public override void LoadContentForEnemy()
			{
				base.LoadContentForEnemy();
				idle = loadAnimation("Idle");
				startAnimation = idle;
				UpdateAlways = true;
			}

			public override void UpdateForEnemy()
			{
				base.UpdateForEnemy();
				// forceCollision is checked after obslugaKolizji runs on this frame's new
				// position.
				world += velocity.toVector3() * timeUnit;
				obslugaKolizji();

				TheGame.Get.ParticleManager.TriggerParticle("w1BossAmmoFall", world + collisionBox.center);

				// Player contact uses an 18-unit X offset and is ignored while the player is
				// protected; the bullet is then marked dead and hidden rather than removed, so the
				// boss can reuse it.
				if (isCollisionWithPlayer(Level.Get, new Vector3(18, 0, 0)) && !level.player.isProtected()) {
					Level.Get.player.makeDamage(this);
					dead = true;
					this.visible = false;
					TheGame.Get.ParticleManager.TriggerParticle("w1BossAmmoRemove", world + collisionBox.center);
				}

				// remove by tilemap
				if (forceCollision != Vector2.Zero) {
					// Any non-zero tilemap push ends the bullet, with a removal effect and sound.
					dead = true;
					this.visible = false;
					TheGame.Get.ParticleManager.TriggerParticle("w1BossAmmoRemove", world + collisionBox.center);
					Level.playSound("W1_Boss_AmmoRemove");
				}
			}
		}

		/// <summary>
		/// Holds the boss and the cycle counter read by the states; cycle counts hits taken (0 to
		/// 2), is set to 0 on the versus screen and is raised in StateHit.
		/// </summary>
		private class BossStateMachine : StateMachineComponent
		{
			public EnemyBoss01 enemy;
			public int cycle;

			public BossStateMachine(EnemyBoss01 boss)
			{
				enemy = boss;
				// Eleven states are registered; transitions name them by type through Shift and
				// FindStateByType.
				AddState(new StateVersusScreen(this));
				AddState(new StateShowing(this));
				AddState(new StateIdle(this));
				AddState(new StateShooting(this));
				AddState(new StateHiding(this));
				AddState(new StateStomping(this));
				AddState(new StateVulnerable(this));
				AddState(new StateHit(this));
				AddState(new StateNotHit(this));
				AddState(new StateDead(this));
				AddState(new StateFly(this));
			}

			#region Subclasses

			public class BossState : State
			{
				protected BossStateMachine machine;

				public BossState(BossStateMachine machine)
					: base(machine)
				{
					this.machine = machine;
				}

				/// <summary>
				/// Called from UpdateForEnemy when the player is within 140 units; of the shown
				/// states only StateVulnerable overrides it.
				/// </summary>
				public virtual void PlayerCollision()
				{
				}
			}

			/// <summary>
			/// Intro stage: plays the versus animation with the boss hidden, then moves on to
			/// StateShowing. Its constructor builds the versus UI once, disabled and centred.
			/// </summary>
			public class StateVersusScreen : BossState
			{
				public StateVersusScreen(BossStateMachine machine)
					: base(machine)
				{
					machine.enemy.versusScreen = new BossVersusComponent();
					machine.enemy.versusScreenElement = new D2GameScreenElement(machine.enemy.versusScreen.Root, new GameScreenElement("skel/Gui/Boss_VersusScreen_01/Boss_VersusScreen_01_Idle"));
					machine.enemy.versusScreen.Enabled = false;
					machine.enemy.versusScreenElement.AlignToCenter();
				}

				public override void OnEnter(State previousState)
				{
					base.OnEnter(previousState);

					machine.enemy.versusScreen.Enabled = true;
					machine.enemy.versusScreenElement.GameScreenElement.PlayAnimation(0);
					// Entering resets the fight: the hit count, the pending idle branches, and
					// every pooled bullet, each marked dead so none stays in flight.
					machine.cycle = 0;
					machine.enemy.world += new Vector3(0, 25, 0);

					machine.FindStateByType<StateIdle>().GoToFly = false;
					machine.FindStateByType<StateIdle>().GoToStomping = false;

					foreach (Bullet bullet in machine.enemy.bullets) {
						bullet.dead = true;
					}
				}

				public override void Update(TimeSpan timeSpan)
				{
					base.Update(timeSpan);

					// Hidden each frame; StateShowing is what makes the boss visible again.
					machine.enemy.visible = false;

					if (machine.enemy.versusScreenElement.GameScreenElement.isEnded()) {
						machine.enemy.versusScreen.Enabled = false;
						Shift(typeof(StateShowing));
					}
				}

				public override void OnLeave(State nextState)
				{
					base.OnLeave(nextState);

					// Leaving the intro starts the level's player reveal and resets the boss UI.
					Level.Get.startLevelShowPlayer();
					Level.Get.additionalUI.As<D2BossInterface>().reset();
				}
			}


			/// <summary>
			/// Places the boss at the home point minus 150 in Y, plays the show clip, and moves to
			/// idle when it ends.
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

					machine.enemy.visible = true;
					machine.enemy.animation = machine.enemy.show;

					machine.enemy.world = machine.enemy.initialPosition;
					machine.enemy.world -= new Vector3(0, 150, 0);

					machine.enemy.dealsDamage = true;
				}

				public override void Update(TimeSpan timeSpan)
				{
					base.Update(timeSpan);
					if (machine.enemy.isAnimationFinished()) {
						Shift(typeof(StateIdle));
					}
				}
			}

			/// <summary>
			/// Waits 2.5 s, and not while the player is dead. A pending GoToStomping or GoToFly
			/// flag then leads to StateHiding and is cleared; otherwise the next state is
			/// StateShooting. StateShooting sets GoToFly, so idle alternates between shooting and
			/// hiding.
			/// </summary>
			public class StateIdle : BossState
			{
				public bool GoToStomping;
				public bool GoToFly;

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

					if (machine.TimeInActiveState > 2.5f && !Level.Get.player.dead) {
						if (GoToStomping) {
							GoToStomping = false;
							Shift(typeof(StateHiding));
						} else if (GoToFly) {
							GoToFly = false;
							Shift(typeof(StateHiding));
						} else {
							Shift(typeof(StateShooting));
						}
					}
				}
			}

			/// <summary>
			/// Plays a shoot clip every 1.2 s and fires a bullet 0.6 s after each, then returns to
			/// idle with GoToFly set. Exit time is (N + 0.9) * 1.2, with N = 3 before the first hit
			/// or on easy, else 5. For N = 3 it leaves at 4.68 s, after shots at 1.2, 2.4 and 3.6 s
			/// and bullets at 1.8, 3.0 and 4.2 s; for N = 5 it leaves at 7.08 s with five of each.
			/// </summary>
			class StateShooting : BossState
			{
				int timesShot;
				int spidersLaunched;

				public StateShooting(BossStateMachine machine)
					: base(machine)
				{
				}

				public override void OnEnter(State previousState)
				{
					base.OnEnter(previousState);
					machine.enemy.animation = machine.enemy.idleToDanger;
					machine.enemy.nextAnimation = machine.enemy.danger;
					timesShot = 0;
					spidersLaunched = 0;
					machine.enemy.dealsDamage = true;
				}

				public override void Update(TimeSpan timeSpan)
				{
					base.Update(timeSpan);

					if (machine.TimeInActiveState > (timesShot + 1) * 1.2f) {
						machine.enemy.animation = machine.enemy.shoot;
						machine.enemy.nextAnimation = machine.enemy.danger;

						timesShot++;
					}

					// shoot every 1.2 seconds, .6 seconds after each attack animation
					if (machine.TimeInActiveState > (spidersLaunched + 1) * 1.2f + 0.6f) {
						// find one unactive
						foreach (Bullet bullet in machine.enemy.bullets) {
							// If no bullet is free, the launch is still counted, so a full pool
							// simply skips that shot.
							if (bullet.dead) {
								// send bullet
								bullet.dead = false;
								bullet.visible = true;
								// Spawns 180 left of the boss and heads toward the player's X,
								// with Y fixed at 1170, at 700 units per second.
								bullet.world = machine.enemy.realPosition + new Vector3(-180, 0, 0);
								TheGame.Get.ParticleManager.TriggerParticle("w1BossAmmoShow", bullet.world + bullet.collisionBox.center);

								Vector3 heading = (Level.Get.player.world + Level.Get.player.collisionBox.center);
								heading.Y = 1170; // aim at the floor
								bullet.velocity = ((heading - (bullet.world + bullet.collisionBox.center)).toVector2().normalizedSafeCopy()) * 700f;

								Level.playSound("W1_Boss_Shoot");
								break;
							}
						}

						spidersLaunched++;
					}

					if (machine.TimeInActiveState >= ((((machine.cycle < 1 || TheGame.Get.GameState.IsEasy) ? 3f : 5f) + 0.9f) * 1.2f)) {
						machine.FindStateByType<StateIdle>().GoToFly = true;
						machine.Shift(typeof(StateIdle));
					}
				}
			}

			/// <summary>
			/// Repeated stomps: each entry snaps the boss over the player on a 300-unit grid, plays
			/// the start clip and waits in stompStartIdle. It then stomps and re-enters itself.
			/// After 3 stomps (5 from cycle 2), the next wait ends in StateVulnerable. Only X is
			/// set here; Y is left as found.
			/// </summary>
			public class StateStomping : BossState
			{
				int numStompsDone;
				float stompIdleTime;
				bool landParticlePlayed;

				public StateStomping(BossStateMachine machine)
					: base(machine)
				{
				}

				public override void OnEnter(State previousState)
				{
					base.OnEnter(previousState);

					// move to a new position
					if (Level.Get.player.dead) {
						Shift(typeof(StateShowing));
						return;
					}

					// every 300 px, -63
					float worldx = ((int)Math.Floor((Level.Get.player.world.X + Level.Get.player.collisionBox.center.X - 100) / 300f)) * 300f - 63 + 100;
					machine.enemy.world = machine.enemy.world.SetX(worldx);
					machine.enemy.animation = machine.enemy.stompStart;
					machine.enemy.animationTime = 0;
					machine.enemy.nextAnimation = machine.enemy.stompStartIdle;
					stompIdleTime = 0;

					// Re-entering from itself keeps the stomp count; entering from another state
					// starts it at zero.
					if (!(previousState is StateStomping)) {
						numStompsDone = 0;
					}

					TheGame.Get.ParticleManager.TriggerParticle("w1BossStomp", new Vector2(machine.enemy.world.X + 235, 610));

					landParticlePlayed = false;

					machine.enemy.dealsDamage = true;
					machine.enemy.velocity = Vector2.Zero;
				}

				public override void Update(TimeSpan timeSpan)
				{
					base.Update(timeSpan);

					// move a bit
					machine.enemy.world += machine.enemy.velocity.toVector3() * timeSpan.TotalSecondsF();

					if (machine.enemy.animation == machine.enemy.stompStartIdle) {
						// wait 1 second
						stompIdleTime += timeSpan.TotalSecondsF();

						// The wait shrinks by 0.5 s per hit: 1 s at cycle 0, 0.5 s at cycle 1, 0 s
						// at cycle 2.
						if (stompIdleTime >= 1f - machine.cycle * 0.5f) {
							// stomp
							if (numStompsDone >= (machine.cycle < 2 ? 3 : 5)) {
								Shift(typeof(StateVulnerable));
								numStompsDone = 0;
							} else {
								machine.enemy.animation = machine.enemy.stomp;
							}
						}
					}

					// Slide sound at 1.9 s minus 0.5 s per hit, gated by AfterOnce.
					if (AfterOnce(1.9f - machine.cycle * 0.5f)) {
						Level.playSound("W1_Boss_SlideDown");
					}

					// Landing effect plays once per entry, when the derived position reaches Y
					// 1100.
					if (machine.enemy.realPosition.Y >= 1100 && !landParticlePlayed) {
						TheGame.Get.ParticleManager.TriggerParticle("w1BossLand", new Vector2(machine.enemy.realPosition.X, 1225));
						Level.playSound("W1_Boss_Land");
						landParticlePlayed = true;
					}

					// A finished stomp is counted, then the state re-enters itself to reposition
					// over the player, or goes back to showing if the player died.
					if (machine.enemy.animation == machine.enemy.stomp && machine.enemy.isAnimationFinished()) {
						numStompsDone++;
						if (Level.Get.player.dead) {
							Shift(typeof(StateShowing));
						} else {
							Shift(typeof(StateStomping));
						}

					}
				}
			}

			class StateHiding : BossState
			{
				public StateHiding(BossStateMachine machine)
					: base(machine)
				{
				}

				public override void OnEnter(State previousState)
				{
					base.OnEnter(previousState);

					machine.enemy.animation = machine.enemy.hide;

					machine.enemy.dealsDamage = true;
				}

				public override void Update(TimeSpan timeSpan)
				{
					base.Update(timeSpan);

					if (machine.enemy.isAnimationFinished()) {
						Shift(typeof(StateFly));
					}
				}
			}

			/// <summary>
			/// Window after the stomps: the shield drops at 0.75 s (no more contact damage) and a
			/// landing effect plays at 1.35 s. After 5 s without a stomp, the state moves to
			/// StateNotHit.
			/// </summary>
			public class StateVulnerable : BossState
			{
				public StateVulnerable(BossStateMachine machine)
					: base(machine)
				{
				}

				bool shieldOutParticlePlayerPlayed;
				public override void OnEnter(State previousState)
				{
					base.OnEnter(previousState);

					machine.enemy.animation = machine.enemy.stompFailedStart;
					machine.enemy.nextAnimation = machine.enemy.stompFailedIdle;
					Level.playSound("W1_Boss_SlideDownShort");
				}

				public override void OnLeave(State nextState)
				{
					base.OnLeave(nextState);
				}

				public override void Update(TimeSpan timeSpan)
				{
					base.Update(timeSpan);

					if (AfterOnce(0.75f)) {
						TheGame.Get.ParticleManager.TriggerParticle("w1BossShieldOut", machine.enemy.realPosition);
						machine.enemy.dealsDamage = false;
					}

					if (AfterOnce(1.35f)) {
						TheGame.Get.ParticleManager.TriggerParticle("w1BossLand", new Vector2(machine.enemy.realPosition.X, 1225));
						Level.playSound("W1_Boss_Land");
					}

					if (machine.TimeInActiveState > 5f) {
						Shift(typeof(StateNotHit));
					}
				}

				public override void PlayerCollision()
				{
					base.PlayerCollision();

					// A hit needs the player to be stomping with their centre at a smaller Y than
					// the boss. The first two hits go to StateHit, and the one at cycle 2 goes to
					// StateDead.
					if (Level.Get.player.isStomping() &&
						(Level.Get.player.world + Level.Get.player.collisionBox.center).Y < machine.enemy.realPosition.Y) {
						TheGame.Get.ParticleManager.TriggerParticle("w1BossHit", machine.enemy.realPosition);

						if (machine.cycle <= 1) {
							Shift(typeof(StateHit));
						} else {
							Shift(typeof(StateDead));
						}
					} else {
						// Any other touch bounces the player unless already bouncing and, if the
						// boss is idling, plays the no-hit clip before returning to idle.
						if (!Level.Get.player.isBouncing()) {
							Level.Get.player.makeBounce();

							if (machine.enemy.animation == machine.enemy.stompFailedIdle) {
								machine.enemy.animation = machine.enemy.noHit;
								machine.enemy.nextAnimation = machine.enemy.stompFailedIdle;
							}
						}
					}
				}
			}

			/// <summary>
			/// Hides the health piece indexed by cycle, adds 1000 points on story levels up to 5
			/// and bounces the player. After the clip ends, it raises cycle and restarts from
			/// StateShowing.
			/// </summary>
			public class StateHit : BossState
			{
				public StateHit(BossStateMachine machine)
					: base(machine)
				{
				}

				public override void OnEnter(State previousState)
				{
					base.OnEnter(previousState);
					machine.enemy.animation = machine.enemy.hit;

					// only on first 2 hits
					if (machine.cycle <= 1) {
						Level.Get.additionalUI.As<D2BossInterface>().hideHealth(machine.cycle);
						if (TheGame.Get.GameState.StoryModeLevel <= 5)
						{
							Level.Get.player.score += 1000;
						}
						Level.Get.player.makeBounce();
						Level.playSound("W1_Boss_Hit");
					}
				}

				public override void Update(TimeSpan timeSpan)
				{
					base.Update(timeSpan);
					if (machine.enemy.isAnimationFinished()) {
						machine.cycle++;
						Shift(typeof(StateShowing));
					}
				}
			}

			/// <summary>
			/// Shield back up after a missed window: at cycle 0 or 1 the boss returns to stomping,
			/// otherwise it flies.
			/// </summary>
			public class StateNotHit : BossState
			{
				public StateNotHit(BossStateMachine machine)
					: base(machine)
				{
				}

				public override void OnEnter(State previousState)
				{
					base.OnEnter(previousState);
					machine.enemy.animation = machine.enemy.stompFailedHide;
					machine.enemy.nextAnimation = machine.enemy.stompStart;

					TheGame.Get.ParticleManager.TriggerParticle("w1BossShieldIn", machine.enemy.realPosition);
					machine.enemy.dealsDamage = true;
				}

				public override void Update(TimeSpan timeSpan)
				{
					base.Update(timeSpan);
					if (machine.enemy.isAnimationFinished()) {
						if (machine.cycle == 0 || machine.cycle == 1) {
							Shift(typeof(StateStomping));
						} else {
							Shift(typeof(StateFly));
						}
					}
				}
			}

			/// <summary>
			/// Final state: hides the last health piece and adds points as StateHit does. It also
			/// freezes the player's input and movement, then shows level complete once the death
			/// clip ends.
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
					Level.Get.additionalUI.As<D2BossInterface>().hideHealth(2);

					if (TheGame.Get.GameState.StoryModeLevel <= 5)
					{
						Level.Get.player.score += 1000;
					}
					Level.Get.player.makeBounce();
					Level.Get.player.DisableInput = true;
					Level.Get.player.DisableMovement = true;
					machine.enemy.dealsDamage = false;
					Level.playSound("W1_Boss_Hit");
				}

				public override void Update(TimeSpan timeSpan)
				{
					base.Update(timeSpan);
					if (machine.enemy.isAnimationFinished()) {
						Level.Get.showLevelComplete();
					}
				}
			}

			/// <summary>
			/// Fly passes: starts at X -300 with home Y + 55, facing right, waits 0.5 s, then
			/// crosses at 800 units per second. Past X 2100 it turns left; past -500 it turns right
			/// and counts one round trip. It moves to StateStomping once round trips reach cycle,
			/// so at cycle 0 it leaves on its first update. On easy it leaves after one round trip,
			/// or at cycle 1 as soon as the first rightward pass ends.
			/// </summary>
			class StateFly : BossState
			{
				const float initialDelayTime = .5f;
				public StateFly(BossStateMachine machine)
					: base(machine)
				{
				}

				public override void OnEnter(State previousState)
				{
					base.OnEnter(previousState);

					machine.enemy.animation = machine.enemy.fly;
					flyIndex = 0;
					machine.enemy.world = machine.enemy.initialPosition;
					machine.enemy.world = machine.enemy.world.SetX(-300);
					machine.enemy.world += new Vector3(0, 55, 0);
					machine.enemy.direction = Oozi.Model.Direction.Right;
					delayTime = initialDelayTime; // 0.5 sec (initial is 0.5 sec)

					machine.enemy.dealsDamage = true;
					soundPlayed = false;
				}

				int flyIndex;
				float delayTime;
				bool soundPlayed;

				public override void Update(TimeSpan timeSpan)
				{
					base.Update(timeSpan);

					// delayTime equals its initial value only on the first frame of each pass, so
					// the edge warning fires once per pass, from cycle 1 on.
					if (delayTime == initialDelayTime && machine.cycle > 0) {
						if (machine.enemy.direction == Oozi.Model.Direction.Right) {
							TheGame.Get.ParticleManager.TriggerParticle("w1BossFlyWarningLeft", new Vector2(0f, 1100f));
						} else {
							TheGame.Get.ParticleManager.TriggerParticle("w1BossFlyWarningRight", new Vector2(1700f, 1100f));
						}
					}

					delayTime -= timeSpan.TotalSecondsF();

					if (delayTime < 0) {
						machine.enemy.world += new Vector3(800, 0, 0) * timeSpan.TotalSecondsF() * machine.enemy.getDirectionFactor();

						if (!soundPlayed) {
							Level.playSound("W1_Boss_Attack_02");
							soundPlayed = true;
						}
					}

					if (machine.enemy.direction == Oozi.Model.Direction.Right && machine.enemy.realPosition.X > 2100) {
						machine.enemy.direction = Oozi.Model.Direction.Left;
						delayTime = initialDelayTime;

						soundPlayed = false;

						// easy mode, attack on first one happens sooner
						if (TheGame.Get.GameState.IsEasy && machine.cycle == 1) {
							Shift(typeof(StateStomping));
							machine.enemy.direction = Oozi.Model.Direction.Right;
						}
					}

					if (machine.enemy.direction == Oozi.Model.Direction.Left && machine.enemy.realPosition.X < -500) {
						machine.enemy.direction = Oozi.Model.Direction.Right;
						delayTime = initialDelayTime;
						soundPlayed = false;
						flyIndex++;
					}

					if (flyIndex >= machine.cycle || ( TheGame.Get.GameState.IsEasy && flyIndex >= 1)) {
						Shift(typeof(StateStomping));
					}
				}

				/// <summary>
				/// Restores the home point, so the stomping that follows keeps the home Y and
				/// changes only X.
				/// </summary>
				public override void OnLeave(State nextState)
				{
					base.OnLeave(nextState);
					machine.enemy.world = machine.enemy.initialPosition;
				}
			}
			#endregion
		}

		#endregion
	}
}
