/*
 * Ceiling trap that periodically drops three bullets from a pool of six. It waits in the Null
 * animation until animationTime passes COOLDOWN seconds, then plays Null_To_Idle. On the first
 * update in idle it fires the volley and returns to Null.
 */
using System.Collections.Generic;
using Oozi.Model;
using IndieEngine;
using Microsoft.Xna.Framework;

namespace Oozi
{
	public class MachineTopTrap03 : Machine
	{
		AnimationDefinition idle;
		AnimationDefinition animNull;
		AnimationDefinition nullToIdle;
		
		private float cooldown;
		private float cooldownTime;
		private float timeOffset;
		
		List<EnemyBullet> bullets = new List<EnemyBullet>();

		public MachineTopTrap03(ModelGameObject gameObject) : base(gameObject)
		{
		}

		public override void LoadContentForMachine ()
		{
			idle = loadAnimation("Idle");
			animNull = loadAnimation("Null");
			nullToIdle = loadAnimation("Null_To_Idle");
			animation = idle;
			
			
			// create bullets
			for (int i = 0; i < 6; ++i) {
				EnemyBullet bullet = EnemyBullet.CreateBullet(
					level, gameObject, 1322);
				bullet.startParticle = "W4_TopTrap_Ammo_Start";
				bullet.flightParticle = "W4_TopTrap_Ammo_Fall";
				bullet.deathParticle = "W4_TopTrap_Ammo_Remove";
				bullets.Add(bullet);
			}
			
			// Defaults are 3 s between volleys and no phase offset.
			cooldown = Utils.findFloatValue(script, "COOLDOWN", 3);
			timeOffset = Utils.findFloatValue(script, "TIME_OFFSET", 0);
			
			reset();
		}

		public override void UpdateForMachine ()
		{
			if (animation == idle)
			{
				animation = animNull;

				for(int i = 0; i < 3; ++i)
				{
					EnemyBullet ammo = null;
					// Takes the last dead bullet in the list; when none is free, that direction is
					// skipped.
					foreach (EnemyBullet bullet in bullets)
					{
						if (bullet.dead) ammo = bullet;
					}

					//no more ammo
					if (ammo == null) continue;

					ammo.reset();
					// Directions are normalised before scaling, so diagonal shots also move at
					// 400: (1,1) gives about (283,283).
					float speed = 400;
					if (i == 0)
					{
						ammo.velocity = new Vector2(-1.0f, 1.0f).normalizedSafeCopy() * speed;
						ammo.world = world + new Vector3(-20, -15, 0);
					}
					if (i == 1)
					{
						ammo.velocity = new Vector2(0.0f, 1.0f).normalizedSafeCopy() * speed;
						ammo.world = world + new Vector3(0, 0, 0);
					}
					if (i == 2)
					{
						ammo.velocity = new Vector2(1.0f, 1.0f).normalizedSafeCopy() * speed;
						ammo.world = world + new Vector3(20, -15, 0);
					}
					ammo.dead = false;


					Level.Get.playSound("W4_TopTrap_Start", WorldCenter);
					ammo.removeSound = "W4_TopTrap_Remove";
				}
			}


			//cooldown
			if (animation == animNull && animationTime > cooldown)
			{
				animation = nullToIdle;
				nextAnimation = idle;
			}
		}

	
		public override void reset ()
		{
			base.reset ();
			animation = animNull;
			// Starting in Null with animationTime at TIME_OFFSET shifts the first volley. With
			// COOLDOWN 3 and TIME_OFFSET 1, Null_To_Idle begins after 2 s, so neighbouring traps
			// can fire out of step.
			animationTime = timeOffset;
			nextAnimation = null;
		}
	}
}
