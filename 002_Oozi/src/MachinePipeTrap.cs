/*
 * Spawns enemies on a repeating schedule from a pool of six slots. Cannon definitions 756, 757 and
 * 758 fill the pool with energy-ball EnemyBullet instances and fire them along a fixed axis. Other
 * definitions fill it with the enemy type named by SPAWN_TYPE. Each update advances a timer
 * through the script's time sequence, switches to the action clip 0.35 s before each spawn, and on
 * expiry revives the first dead slot. Nothing runs before the level starts, and spawning stops
 * once it is completed.
 */
using System;
using Oozi.Model;
using IndieEngine;

namespace Oozi
{
  class MachinePipeTrap : Machine
  {
		private int spawnGameObjectId;
		private Direction startDiretion;
		private float[] timeSequence;
		private float[] speedSequence;
		/// <summary>
		/// Cleared by SPAWN_POSITION RANDOM, matched in any case, which places spawns at a random
		/// point in this box.
		/// </summary>
		private bool spawnOnCenter = true;

		int sequnceIndex;
		float time;
		private float timeOffset;

		/// <summary>
		/// When all six slots are alive, a due spawn is skipped.
		/// </summary>
		Enemy[] enemies = new Enemy[6];
		private AnimationDefinition idle;
		private AnimationDefinition action;
		private Boolean isCannon;

    public MachinePipeTrap(ModelGameObject modelGameObject)
      : base(modelGameObject)
    { }

    public override void LoadContentForMachine()
    {
			base.LoadContentForMachine();
			idle = loadAnimation("idle");

			isCannon = gameObject.definitionId == 758 || gameObject.definitionId == 756 || gameObject.definitionId == 757;

			spawnGameObjectId = 1207;
			if (Utils.findAction(script, ScriptCommands.SPAWN_TYPE) != null)
			{
				// The first argument is parsed with int.Parse, so a non-numeric value throws
				// FormatException.
				spawnGameObjectId = int.Parse(Utils.findAction(script, ScriptCommands.SPAWN_TYPE)[0]);
			}
			string[] spawnPos = Utils.findAction(script, ScriptCommands.SPAWN_POSITION);
			if (spawnPos != null  && "RANDOM".CompareTo(spawnPos[0].ToUpper())==0)
			{
					spawnOnCenter=false;
			}

			startDiretion = ScriptCommands.loadStartDirection(script);
			timeSequence = ScriptCommands.loadTimeSequence(script);
			speedSequence = ScriptCommands.loadSpeedSequence(script);
			timeOffset = Utils.findFloatValue(script, "TIME_OFFSET", 0f);
			// No time sequence means one spawn every 2 s.
			if (timeSequence == null)
				timeSequence = new float[] { 2f };
			for (int i = 0; i < enemies.Length; i++)
			{
				if (!isCannon)
					enemies[i] = (Enemy)(level.createEnemy(this.spawnGameObjectId, startDiretion, Microsoft.Xna.Framework.Vector3.Zero, new Microsoft.Xna.Framework.Vector3[] { Microsoft.Xna.Framework.Vector3.Zero, new Microsoft.Xna.Framework.Vector3(50f, 50f, 0.0f) }));
				else
				{
					enemies[i] = EnemyBullet.CreateBullet(level, gameObject, 1211);
					((EnemyBullet)enemies[i]).startParticle = "energyBallStart";
					((EnemyBullet)enemies[i]).flightParticle = "energyBallIdle";
					((EnemyBullet)enemies[i]).deathParticle = "energyBallRemove";
					((EnemyBullet)enemies[i]).removeSound = "CannonAmmo_Remove";
				}
				enemies[i].LoadContent(level);
				enemies[i].reset();
			}
			// reset marks every slot dead and starts the timer at TIME_OFFSET.
			reset();

			if (isCannon)
				action = loadAnimation("Fire");
			else
				action = loadAnimation("Action");
			lateDraw = true;
    }

    public override void UpdateForMachine()
    {
			if (!level.HasLevelStarted()) 
			{
				return;
			}
			time += timeUnit;
			if (!level.isCompleted())
			{
				// Trace with times {2, 3} and no offset: the action clip starts at 1.65 s, and the
				// first spawn comes past 2 s. The index then moves to 1 and time restarts; the
				// next spawn comes past 3 s and the index wraps to 0. An offset of 1.5 s brings
				// the first spawn after 0.5 s.
				if (timeSequence[sequnceIndex] - time < 0.35f && this.animation == this.idle)
					animation = action;
				if (time > this.timeSequence[sequnceIndex])
				{
					float speed = 0;
					// The speed sequence shares the index, so it needs at least as many entries as
					// the time sequence.
					if (speedSequence != null)
						speed = speedSequence[sequnceIndex];

					this.sequnceIndex++;
					sequnceIndex %= timeSequence.Length;
					time = 0;
					this.spawnEnemy(level, speed);
				}
			}
			// The action clip returns to idle once it finishes.
			if (this.animation == this.action && this.isAnimationFinished())
			{
				this.animation = this.idle;
			}
    }

    public override void reset()
    {
			base.reset();
			sequnceIndex = 0;
			for (int i = 0; i < enemies.Length; i++)
			{
				if (enemies[i] != null)
					enemies[i].dead = true;
			}
			time = timeOffset;
    }

    private void spawnEnemy(ILevel level, float speed)
    {
			for (int i = 0; i < enemies.Length; i++)
			{
				// Only the first dead slot is revived; the break ends the search.
				if (this.enemies[i].dead)
				{
					this.enemies[i].reset();
					this.enemies[i].dead = false;
					// Default spawn offset; each cannon id replaces it with a 20-unit nudge along
					// its firing axis.
					var offset = new Microsoft.Xna.Framework.Vector3(-1f, 51f, 0.0f);
					if (this.gameObject.definitionId == 756) // Shot left
					{
						offset = new Microsoft.Xna.Framework.Vector3(-20, 0, 0);
					}
					if (this.gameObject.definitionId == 757) // Shot right
					{
						offset = new Microsoft.Xna.Framework.Vector3(20, 0, 0);
					}
					if (this.gameObject.definitionId == 758) // Shot up
					{
						offset = new Microsoft.Xna.Framework.Vector3(0, 20, 0);
					}
					// Centered spawns align the two box centers; with RANDOM, a random point from
					// this box is added instead.
					this.enemies[i].world = this.world + offset + 
					(spawnOnCenter ? 															// spawn : offset by center
					this.collisionBox.center - enemies[i].collisionBox.center :			// RANDOM: spawn randomly
					Utils.getRandomVector3FromBoundingBox(this.collisionBox.boundingBox));	// bounding box 
					this.enemies[i].direction = this.startDiretion;
					this.level.addEnemyToEnemyLayer(this.enemies[i]);
					if (isCannon)
					{
						EnemyBullet bullet = (EnemyBullet)this.enemies[i];

						if (gameObject.definitionId == 756) // Shot left
						{
							bullet.velocity = new Microsoft.Xna.Framework.Vector2(-300f, 0f);
						}
						if (gameObject.definitionId == 757) // Shot right
						{
							bullet.velocity = new Microsoft.Xna.Framework.Vector2(300f, 0f);
						}
						if (this.gameObject.definitionId == 758) // Shot up
						{
							bullet.velocity = new Microsoft.Xna.Framework.Vector2(0f, 300f);
						}
						// A nonzero speed keeps the direction but rescales it: (-300, 0) with
						// speed 450 becomes (-450, 0).
						if (speed != 0)
						{
							bullet.velocity = enemies[i].velocity.normalizedSafeCopy() * speed;
						}
						TheGame.Get.level.playSound("Cannon_Shoot", WorldCenter);
					}
					else
					{
						TheGame.Get.ParticleManager.TriggerParticle("radioactiveBallStart", enemies[i].world + enemies[i].collisionBox.center);
					}
					break;
				}
			}
    }
  }
}
