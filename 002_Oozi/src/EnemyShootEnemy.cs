/*
 * Drives a stationary enemy that fires pooled bullets on a timed cycle, with animations, bullet
 * looks, offsets and aiming chosen by the game object's definition id. LoadContentForEnemy picks
 * the animations, builds a pool of five bullets and reads the bullet speed and a shot-interval
 * sequence from the object's script. Each Update counts the cooldown down, starts the fire
 * animation from idle and launches one free bullet 0.3 s into it. It then handles stomp, hit
 * damage and player contact for the types that allow them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Oozi.Model;
using Microsoft.Xna.Framework;
using IndieEngine;

namespace Oozi
{
	public class EnemyShootEnemy : Enemy
	{
		#region Liberty's World
		/// <summary>
		/// Definition ids that switch the animations, bullet types and behaviour below.
		/// </summary>
		const int FireMonster_04_ID = 691;
		const int RadioactiveMonster_03_ID =705;
		#endregion
		
		#region Persistence's World
		const int BiohazardMonster_04_ID =701;
		#endregion
		
		AnimationDefinition idle;
		AnimationDefinition fire;
		AnimationDefinition hit;
		AnimationDefinition stomp;
		AnimationDefinition fireHigh;

		/// <summary>
		/// Seconds until the next shot. Zero after reset, so the enemy fires on its first idle
		/// update.
		/// </summary>
		private float shootCooldown = 0;
		/// <summary>
		/// Limits each fire animation to one bullet.
		/// </summary>
		private bool bulletLaunched = false;
		private float bulletSpeed;

		List<EnemyBullet> bullets = new List<EnemyBullet>();
		/// <summary>
		/// Seconds between shots, read cyclically through currentSequenceItem.
		/// </summary>
		List<float> sequence = new List<float>();
		int currentSequenceItem = 0;
		
		bool wasFiredLow = false;
		
		public EnemyShootEnemy(ModelGameObject gameObject) : base(gameObject)
		{
		}

		public override void LoadContentForEnemy ()
		{
			if ( gameObject.definitionId == BiohazardMonster_04_ID)
			{
				idle = loadAnimation("move");
				fire = loadAnimation("fire");
			}
			else if(gameObject.definitionId == FireMonster_04_ID || gameObject.definitionId == RadioactiveMonster_03_ID)
			{
				idle = loadAnimation("idle");
				fire = loadAnimation("ShootLow");
				fireHigh = loadAnimation("ShootHigh");
				
				// These two types get only idle and shoot animations; hit and stomp stay null, so
				// deathAnimation is null for them too.
				isImmuneToBullets = true;				
			}
			else
			{
				idle = loadAnimation("idle");
				fire = loadAnimation("fire");
				hit = loadAnimation("hit");
				stomp = loadAnimation("dead");
			}
			startAnimation = idle;
			
			
			deathParticle = null;
			onStompParticle = null;
			deathAnimation = stomp;
			

			// create bullets
			for (int i = 0; i < 5; ++i)
			{

				// If all five bullets are in flight, a shot is skipped. Each branch picks a bullet
				// definition and particle names for this enemy type.
				if (name.Equals("W2_FireMonster_04"))
				{
					EnemyBullet bullet = EnemyBullet.CreateBullet(
						level, gameObject, 1154);
					bullets.Add(bullet);
					bullet.deathParticle = "fireAmmoRemove";
					bullet.flightParticle = "fireAmmoFall";
					bullet.startParticle = null;
				}
				else if (gameObject.definitionId == BiohazardMonster_04_ID) {
					EnemyBullet bullet = EnemyBullet.CreateBullet(
						level, gameObject, 1255);//from map Oozi.map
					bullets.Add(bullet);
					bullet.deathParticle = "bioAmmoRemove";
					bullet.flightParticle = "bioAmmoIdle";
					bullet.startParticle = null;
				}
				else //2-4 and 2-7
				{
					EnemyBullet bullet = EnemyBullet.CreateBullet(
						level, gameObject, 1135);
					bullets.Add(bullet);
					bullet.deathParticle = "iceAmmoRemove";
					bullet.flightParticle = "iceAmmoIdle";
					bullet.startParticle = "iceAmmoStart";
					
				}
			}
			

			distanceBasedActivation = 3000;
			bulletSpeed = Utils.findFloatValue(script, "BULLET_SPEED", 700);
			// Biohazard uses a 350 default instead of 700; a BULLET_SPEED value in the script
			// still wins.
			if(gameObject.definitionId == BiohazardMonster_04_ID) bulletSpeed = Utils.findFloatValue(script, "BULLET_SPEED", 350);
			
			
			if (script != null)
			{
				// Script options are separated by ';'. SEQ= lists integer milliseconds, so
				// SEQ=1500,500 gives intervals of 1.5 s and 0.5 s in turn.
				foreach (string option in gameObject.script.Split(';'))
				{
					if (option.StartsWith("SEQ="))
					{
						foreach (string item in option.Substring("SEQ=".Length).Split(','))
						{
							sequence.Add(int.Parse(item, System.Globalization.CultureInfo.InvariantCulture)/ 1000.0f);
						}
					}
				}
			}

			// Without SEQ there is one fixed interval: 4 s for Biohazard, 2 s otherwise. The list
			// is never empty, so the modulo below never divides by zero.
			if (sequence.Count == 0)
			{
				if(gameObject.definitionId == BiohazardMonster_04_ID) sequence.Add(4);
				else sequence.Add(2);
			}
			
			score = 0;
		}

		public override void Update (Microsoft.Xna.Framework.GameTime gameTime, float timeUnit)
		{
			base.Update (gameTime, timeUnit);

			shootCooldown -= timeUnit;
			
			if(gameObject.definitionId == BiohazardMonster_04_ID) {
				// Biohazard counts down only while the offset between the player's point and its
				// own (world plus half the collision-box centre) is under 200 in X and between 0
				// and 500 in Y. Elsewhere the cooldown is held at 0.5 s, so the first shot comes
				// 0.5 s after the player enters that zone.
				Vector3 direction = level.player.world + level.player.collisionBox.center/2 - (world + collisionBox.center/2);
				
				if(System.Math.Abs(direction.X) < 200 && direction.Y > 0 && direction.Y < 500) {
				} else {
					shootCooldown = 0.5f;
				}
			}
			
			
			// A shot starts only from idle, so a running fire or hit animation delays it. The next
			// interval comes from the sequence and the index wraps; for example, [1.5, 0.5]
			// alternates.
			if (shootCooldown < 0 && animation == idle)
			{
				if(gameObject.definitionId != FireMonster_04_ID)
				{
					animation = fire;
				}
				else
				{
					animation = fire;
					
					wasFiredLow = false;
				}
				nextAnimation = idle;
				shootCooldown = sequence[currentSequenceItem];
				currentSequenceItem = (currentSequenceItem + 1) % sequence.Count;
				bulletLaunched = false;
			}

			if (animation == fire || animation == fireHigh)
			{
				// The bullet leaves 0.3 s into the fire animation; the first dead bullet in the
				// pool is revived, and the loop stops after it.
				if (animationTime > 0.3f && !bulletLaunched)
				{
					bulletLaunched = true;

					foreach (EnemyBullet bullet in bullets)
					{
						if (bullet.dead)
						{
							bullet.dead = false;
							bullet.movementTime = 0;
							// Default flight is horizontal in the facing direction. Biohazard
							// replaces it with a vector from its centre toward the player's,
							// normalised and scaled by bulletSpeed.
							bullet.velocity = new Vector2(getDirectionFactor() * bulletSpeed, 0);
							if(gameObject.definitionId == BiohazardMonster_04_ID) {
								bullet.velocity =-((world + collisionBox.center - (level.player.world + level.player.collisionBox.center)).NormalizedSafeCopy() * bulletSpeed).toVector2();
							}
							// Centres the bullet's collision box on the enemy's, then applies
							// per-type muzzle offsets.
							bullet.world = world + collisionBox.center- bullet.collisionBox.center;
							if(gameObject.definitionId == 693) bullet.world += Vector3.Up * 8;
							if(gameObject.definitionId == RadioactiveMonster_03_ID) bullet.world += Vector3.Up * 28;
							
							if(gameObject.definitionId == FireMonster_04_ID) {
								bullet.world += Vector3.Right * getDirectionFactor() * 30 + Vector3.Up*28 ;
								if(animation == fireHigh)
								{
									bullet.world += Vector3.Up * -60;
								}
								
								//direction fix
								if(direction == Direction.Left)
								{
									bullet.world += Vector3.Left * 50;
								}
							}
							
							if(gameObject.definitionId == BiohazardMonster_04_ID) {
								bullet.removeSound = "IceAmmo_Remove";
								Level.Get.playSound("IceAmmo_Start", WorldCenter);								
							}
							
							break;
						}
					}
				}
			}

			updateProtectionTime();

			AnimationDefinition previousAnimation = animation;


			if(gameObject.definitionId != FireMonster_04_ID && 
			   gameObject.definitionId != RadioactiveMonster_03_ID && 
			   gameObject.definitionId != BiohazardMonster_04_ID)
			{
				// Only the other types can be stomped. Comparing against previousAnimation catches
				// the frame the stomp animation starts, so the player is damaged once.
				onStomp(level, stomp);
			}

			//allow object to hurt player when stomping
			if (previousAnimation != stomp && animation == stomp)
			{
				level.player.makeDamage(this);
			}
			
			// Biohazard takes no hit damage and deals no contact damage. The others call the base
			// contact handler directly, because the override below is empty.
			if(gameObject.definitionId != BiohazardMonster_04_ID) {
				onHitDamage(level, hit, idle);
				base.collisionWithPlayerHandler(level);
			}
		}

		/// <summary>
		/// Empty, so base-class calls to this handler do nothing; Update invokes the base version
		/// itself for the types that should hurt on contact.
		/// </summary>
		public override void collisionWithPlayerHandler (Level level)
		{
		}

		public override void reset ()
		{
			base.reset ();
			shootCooldown = 0;
			currentSequenceItem = 0;
			
			// Restarts at the start position offset by Vector3.Down * 15, with a zero cooldown and
			// the sequence from its first entry.
			world = startPosition + Vector3.Down * 15;
		}
	}
}
