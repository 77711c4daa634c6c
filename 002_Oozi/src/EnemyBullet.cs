/*
 * A projectile enemy that flies under its own velocity and acceleration, optionally steers toward
 * the player, and dies on the first terrain contact, player hit, fall below the level or timeout.
 * CreateBullet builds one at runtime next to an owner object, adds it to the enemy layer and
 * leaves it dead until its fields are set and it is revived. Each update runs handleFall
 * (integration, terrain collision, player damage, flight particles) and then checks the death
 * conditions. reset rewinds the flight timer and speeds, so a bullet can be reused.
 */
using Oozi.Model;
using IndieEngine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Oozi
{
	internal class EnemyBullet : Enemy
	{
		/// <summary>
		/// Death limit on movementTime. The default is positive infinity, so the bullet never times
		/// out unless a caller sets this.
		/// </summary>
		public float maxMovementTime = float.PositiveInfinity;
        /// <summary>
        /// Seconds of flight since the last reset, advanced by Fall. Zero marks the first update of
        /// a flight.
        /// </summary>
        public float movementTime;
		public Vector2 acceleration;
		private AnimationDefinition idle;
		private AnimationDefinition start;
		public string deathParticle;
		public string flightParticle;
		public string startParticle;
		public Vector3 deathParticleOffset;
		public string startSound;
		public string removeSound;
		private bool playerHit;
		/// <summary>
		/// Counts down by timeUnit and is clamped back to 0 after going negative, so with a
		/// positive timeUnit the flight particle fires on every update.
		/// </summary>
		private float particleCooldown;
		public bool isHomingMissile;

		public EnemyBullet(ModelGameObject gameObject)
			: base(gameObject)
		{
		}

		public override void LoadContentForEnemy()
		{
			base.LoadContentForEnemy();
			this.idle = base.loadAnimation("Idle");
			base.animation = this.idle;
			base.vertexs = this.animation.GetVerticesForFrame(0);
			base.texture = this.animation.texture;
			this.deathParticleOffset = new Vector3(0f, 40f, 0f);
			base.isReallyEnemy = false;
			base.UpdateAlways = true;
			// Definition 1349 also loads a "start" animation, which reset plays once before idle.
			if (base.gameObject.definitionId == 1349)
			{
				this.start = base.loadAnimation("start");
			}
		}

		/// <summary>
		/// Runtime objects get negative ids so they do not clash with level-authored ids. For
		/// example, dynamicObjectCount 3 gives id -20003 and leaves the counter at 4. The bullet
		/// spawns at the owner's position plus (64, 18), starts dead, gives no score, and has its
		/// death particle at the collision box centre.
		/// </summary>
		public static EnemyBullet CreateBullet(Level level, ModelGameObject ownerGameObject, int definitionID)
		{
			ModelGameObject modelGameObject = new ModelGameObject();
		    int dynamicObjectCount = level.dynamicObjectCount;
		    level.dynamicObjectCount = dynamicObjectCount + 1;
		    modelGameObject.id = -(20000 + dynamicObjectCount);
			modelGameObject.definitionId = definitionID;
			modelGameObject.world = ownerGameObject.world + new Vector3(64f, 18f, 0f);
			modelGameObject.type = RegionType.Object;
			EnemyBullet enemyBullet = new EnemyBullet(modelGameObject);
			enemyBullet.LoadContent(level);
			enemyBullet.dead = true;
			enemyBullet.deathParticleOffset = Vector3.Zero;
			enemyBullet.score = 0;
			level.enemyLayer.AddEnemy(enemyBullet);
			return enemyBullet;
		}

		public override void UpdateForEnemy()
		{
			base.UpdateForEnemy();
			base.forceCollision = Vector2.Zero;
			// True only before the first Fall of a flight, because Fall adds timeUnit to
			// movementTime. Start effects and the playerHit clear therefore run once per flight
			// after reset.
			if (movementTime == 0f)
			{
				if (startParticle != null)
				{
					TheGame.Get.ParticleManager.TriggerParticle(startParticle, world + collisionBox.center);
				}
				if (startSound != null)
				{
					level.playSound(startSound, world);
				}
				playerHit = false;
			}

			// The homing missile always faces left and is not turnable, so its sprite orientation
			// stays fixed while only its velocity rotates.
			if (isHomingMissile)
			{
				//Can't turn around for this
				IsTurnable = false;
				direction = Direction.Left;

				// Steering applies only while the player is alive and within 800 units. Otherwise
				// the missile keeps its current velocity.
				if ((this.WorldCenter - level.player.WorldCenter).Length() < 800f && !level.player.dead)
				{
					// The current speed is saved so the turned velocity keeps the same magnitude.
					float num = this.velocity.Length();
					// Multiplying by (1, -1) flips Y into a y-up frame for the angle helpers, and
					// the second multiply flips it back.
					var rotation = new Vector2( 1, -1 );

					// Using the flipped Y, and taking the angles that the objects are in reference to 0, calculate how the missile should turn towards the player.
					var angleFromOwnVelocity = CommonTools.angleFrom(velocity * rotation);
					var angleToRotateTo = CommonTools.angleFrom(IndieEngine.Extensions.toVector2(level.player.WorldCenter - WorldCenter) * rotation);
					
					// Rotate.
					float toAngle = CommonTools.blendToAngle(angleFromOwnVelocity, angleToRotateTo,  1.5f * timeUnit);
					velocity = CommonTools.fromAngle(toAngle) * rotation * num;
				}
			}

			handleFall();
			level.collisionManager.obslugaKolizjiZRegionami(this);
			// The bullet dies on any terrain push-back, a player hit, falling 200 units below the
			// level's lower bound, or running longer than maxMovementTime.
			if (forceCollision != Vector2.Zero || playerHit || world.Y > (level.getLevelSize()[1].Y + 200) || movementTime > maxMovementTime)
			{
				base.forceGravity = 0f;
				dead = true;
				if (deathParticle != null)
				{
					TheGame.Get.ParticleManager.TriggerParticle(deathParticle, world + collisionBox.center + deathParticleOffset);
				}

				// The removal sound is skipped when the bullet died from timing out.
				if (removeSound != null && movementTime <= maxMovementTime)
				{
					level.playSound(removeSound, world);
				}
			}
		}

		/// <summary>
		/// Integrates acceleration into velocity, advances the flight timer, and caps downward
		/// speed at 1000.
		/// </summary>
		protected void Fall( float time ) 
		{
			velocity += acceleration * time;
            movementTime += time;
			if (velocity.Y > 1000f)
			{
				velocity = new Vector2(velocity.X, 1000f);
			}
		}

		private void handleFall()
		{
			Fall(timeUnit);
			translation = velocity * timeUnit;
			
			
			// Terrain collision is only tested after 0.35 s of movement time. Before that,
			// forceCollision stays zero and cannot end the flight.
			if (movementTime > 0.35f)
			{
				level.collisionManager.obslugaKolizjiZiemiaPowietrze(this);
			}
			
			world += new Vector3(translation + forceCollision, 0f);
			if (forceCollision.Y < 0f)
			{
				base.forceGravity = 0f;
			}
		
			// Damage is not dealt while the player is dying, dead or hiding. playerHit then makes
			// UpdateForEnemy kill the bullet in the same update.
			if (isCollisionWithPlayer(level) && !level.player.die && !level.player.dead && !(level.player.currentState is PlayerHide))
			{
				level.player.makeDamage(this);
				playerHit = true;
			}
			particleCooldown -= timeUnit;
			if (particleCooldown < 0f)
			{
				particleCooldown = 0f;
				if (flightParticle != null)
				{
					TheGame.Get.ParticleManager.TriggerParticle(flightParticle, world + collisionBox.center);
				}
			}
		}

		/// <summary>
		/// Leaves the bullet dead and motionless with zero acceleration. Definition 1349 plays
		/// start and then chains into idle.
		/// </summary>
		public override void reset()
		{
			base.reset();
			base.animation = this.idle;
			dead = true;
			movementTime = 0f;
			playerHit = false;
			velocity = Vector2.Zero;
			acceleration = Vector2.Zero;
			if (base.gameObject.definitionId == 1349)
			{
				base.animation = this.start;
				base.nextAnimation = this.idle;
			}
		}
	}
}
