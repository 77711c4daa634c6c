/*
 * Moves a solid block between its load position and a script-given offset on a looping timetable:
 * start wait, outward travel, end wait, return travel. A one-off path set by GoToOffset can
 * replace that timetable. The block owns a collision Region that reset registers with the level's
 * collision manager. Each update takes that region out of the box map, moves the block, carries a
 * touching player by the frame's translation, then puts the region back. Reaching the target, or
 * leaving the origin when PARTICLES_START is set, emits a row of impact particles and sounds and
 * may shake the camera.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using IndieEngine;
using Oozi.Model;


namespace Oozi
{
    public class MachineMovingGround : Machine, IPhysics, IRegion, IBox, IMovingPlatform
    {
		Region collision;
		/// <summary>
		/// Displacement from initialWorld to the far end; scripts give X and Y, and a zero offset
		/// is replaced by (0, 50, 0).
		/// </summary>
		Vector3 targetOffset;
		float speedOut;
		float speedIn;
		/// <summary>
		/// Position captured at load; both the timed cycle and GoToOffset measure targetOffset from
		/// it.
		/// </summary>
		Vector3 initialWorld;
		/** Calculated, current progress of the block counted in seconds */
		public float currentTime;
		/** Calculated, time needed to move from origin to target in seconds */
		public float outTime;
		/** Calculated, time needed to go back to origin in seconds */
		public float inTime;
		/** Time progress input param, in seconds */
		public float timeOffset;
		/** Input param for wait seconds at origin before moving */
		public float startWait;
		/** Input param for wait seconds at target before moving back */
		public float endWait;
		/// <summary>
		/// Choose which phase change emits impact particles; PARTICLES_START switches the end
		/// particles off, so at most one of the two is set.
		/// </summary>
		bool particlesStart;
		bool particlesEnd;
		/// <summary>
		/// Position when GoToOffset was called; manual movement interpolates from here.
		/// </summary>
		Vector3 storedOffset;
		/// <summary>
		/// Set only by GoToOffset; once set, UpdateWorld follows the manual path instead of the
		/// looping cycle.
		/// </summary>
		bool manualMovement;

		public MachineMovingGround (ModelGameObject modelGameObject) : base (modelGameObject) {}

		public override void LoadContentForMachine()
		{
			base.LoadContentForMachine();
			collision = new Region();
			collision.type = RegionType.Collision;
			collision.shape = RegionShape.Box;
			collision.collisionBox = this.collisionBox;
			// This first reset runs before the script values are read, with timeOffset still at
			// its field default; the reset at the end repeats it with the loaded values.
			reset();
			earlyDraw = true;

			initialWorld = this.world;

			targetOffset.X = Utils.findFloatValue(script, "OFFSET_X", 0);
			targetOffset.Y = Utils.findFloatValue(script, "OFFSET_Y", 0);
			speedOut = Utils.findFloatValue(script, "SPEED_OUT", 100);
			speedIn = Utils.findFloatValue(script, "SPEED_IN", 100);
			timeOffset = Utils.findFloatValue(script, "TIME_OFFSET", 0);
			startWait = Utils.findFloatValue(script, "START_WAIT", 0);
			endWait = Utils.findFloatValue(script, "END_WAIT", 0);
			particlesEnd = !Utils.findBoolValue(script, "NO_PARTICLES", false);
			particlesStart = Utils.findBoolValue(script, "PARTICLES_START", false);

			if (particlesStart) particlesEnd = false;

			if (targetOffset == Vector3.Zero)
				targetOffset = new Vector3(0, 50, 0);

			// outTime divides by SPEED_OUT and inTime by SPEED_IN. Example: offset (0,50),
			// SPEED_OUT 100 gives outTime 0.5 s. A zero speed gives an infinite time.
			outTime = targetOffset.Length() / speedOut;
			inTime = targetOffset.Length() / speedIn;
			reset();
		}

		/** Collisionables que no usen plataforma principal=true, tienen que implementar su "reinicio" en este método */
		public override void reset () {
			base.reset ();
			// Starting at timeOffset shifts the phase, so blocks with different TIME_OFFSET values
			// move out of step with each other.
			currentTime = timeOffset;
			// The region is taken out and re-added with the current world and box, so it is
			// re-registered rather than added alongside an earlier entry.
			level.collisionManager.removeCollision (collision);
			collision.world = this.world;
			collision.collisionBox = this.collisionBox;
			collision.collisionType = CollisionType.Solid;
			level.collisionManager.addCollision (collision);
		}

		public override void UpdateForMachine () {
			base.UpdateForMachine ();
			// The region leaves the box map before the block moves and returns at the end with the
			// new world, so the map entry matches the final position.
			level.collisionManager.removeCollisionFromBoxMap(this.collision);
			Vector3 oldWorld = this.world;
			UpdateWorld();	
			collision.world = world;
			
			// Holds this frame's movement in 2D; it is zero while the block waits at either end.
			this.translation = Extensions.toVector2 (world - oldWorld);
			
			Vector3 temp = this.world;
			Vector3 playerDir = Extensions.NormalizedSafeCopy (level.player.world - (this.world + this.collisionBox.center));
			bool checkCollisionTranslation = false;
			// The block is briefly shifted by -20 in Y and by the negated X of the unit direction
			// to the player, so a player just beside or on it still registers; a touching player
			// is moved by translation plus 10 in Y.
			world = oldWorld + new Vector3(-(playerDir.X), -20, 0);
			
			if (this.isCollisionWithPlayer () && level.player.CollisionEnabled && translation != Vector2.Zero) {
				level.player.world += Extensions.toVector3 (translation) + new Vector3 (0, 10, 0);
			}
			
			this.world = temp;
			
			//Usas el cálculo de wall para tirar de player en el estado normal y wall jump
			if(checkCollisionTranslation == false && level.player.currentState is PlayerWall)
			{
				world = temp;	//recuperamos el mundo
					
				float offsetWidth = 20;
					
				world += playerDir * offsetWidth;
				if (this.isCollisionWithPlayer () && level.player.CollisionEnabled) {
					level.player.onPlatform (this);
				}
			}
			// Restores the true position before the region goes back into the box map.
			world = temp;
			level.collisionManager.addCollisionToBoxMap(this.collision);
		}

		void UpdateWorld()
		{
			if (!manualMovement)
			{
				float lastTime = currentTime;
				currentTime += timeUnit;
				// The cycle lasts startWait + outTime + endWait + inTime, and one subtraction
				// wraps it. Example: offset (0,50), both speeds 100 and both waits 1 s give a 3 s
				// cycle. At currentTime 1.25 the block is 0.25 s into a 0.5 s trip, so world is
				// initialWorld + (0,25).
				if (currentTime > (inTime + outTime + startWait + endWait))
				{
					currentTime -= (inTime + outTime + startWait + endWait);
				}
				if (currentTime < startWait)
				{
					world = initialWorld;
				}
				else if (currentTime < startWait + outTime)
				{
					world = ((currentTime - startWait) / outTime) * targetOffset + initialWorld;
                    level.playContinuousSound(level.isBossLevel() ? "BossArena_GrounMove" : "MovingGround_Move", world + this.collisionBox.center);
					level.playContinuousSound(level.isBossLevel() ? "BossArena_GrounMove" : "MovingGround_Move", world);
				}
				else if (currentTime < startWait + outTime + endWait)
				{
					world = initialWorld + targetOffset;
				}
				else
				{
					// Return leg: the fraction falls from 1 to 0 across inTime, bringing the block
					// back to initialWorld.
					world = (1 - ((currentTime - startWait - endWait - outTime) / inTime)) * targetOffset + initialWorld;
                    level.playContinuousSound(level.isBossLevel() ? "BossArena_GrounMove" : "MovingGround_Move", world);
					level.playContinuousSound(level.isBossLevel() ? "BossArena_GrounMove" : "MovingGround_Move", world + this.collisionBox.center);
				}

				// Fires once, on the frame currentTime crosses the end of outward travel
				// (particlesEnd) or the end of the start wait (particlesStart), found by comparing
				// the previous and current time.
				if ((lastTime < startWait + outTime && currentTime >= startWait + outTime && particlesEnd)
					|| (lastTime < startWait && currentTime >= startWait && particlesStart))
				{
					var origin = world;
					var target = world;
					// Particles run along one edge of the collision box, picked by the sign of
					// targetOffset with X checked before Y; both ends are inset by 75 units.
					if (targetOffset.X > 0)
					{
						origin += collisionBox.points[1] + new Vector3(0, 75, 0);
						target += collisionBox.points[2] + new Vector3(0, -75, 0);
					}
					else if (targetOffset.X < 0)
					{
						origin += collisionBox.points[0] + new Vector3(0, 75, 0);
						target += collisionBox.points[3] + new Vector3(0, -75, 0);
					}
					else if (targetOffset.Y > 0)
					{
						origin += collisionBox.points[2] + new Vector3(-75, 0, 0);
						target += collisionBox.points[3] + new Vector3(75, 0, 0);
					}
					else if (targetOffset.Y < 0)
					{
						origin += collisionBox.points[0] + new Vector3(75, 0, 0);
						target += collisionBox.points[1] + new Vector3(-75, 0, 0);
					}

					var Uds = (target - origin);
					// One particle per 100 units plus one, spread over Split + 1 points. An edge
					// of 350 gives Split 5, so six particles run from origin to target. A Split
					// over 10 drops to 4, and the two listed definitions get a single particle at
					// the midpoint.
					int Split = (int)Math.Ceiling(Uds.Length() / 100) +1;
					if (Split > 10){Split = 4;}
                    if (gameObject.definitionId == 1141 || gameObject.definitionId == 1140) 
                    {Split = 0;}
					for (int i = 0; i <= Split; i++)
					{
						string particle = "movingGroundImpact";
						if (targetOffset.X != 0)
						{
							particle = "movingGroundImpact2";
						}
						if (level.WorldNumber == 4)
						{
							particle = "W4_MovingGround_Impact";
							if (targetOffset.X != 0)
							{
								particle = "W4_MovingGround_Impact_02";
							}
						}
						if (Split > 0) {
							TheGame.Get.ParticleManager.TriggerParticle(particle,Vector3.Lerp(origin,target, i / (float)Split));
						} else {
							TheGame.Get.ParticleManager.TriggerParticle(particle,Vector3.Lerp(origin,target,0.5f));
						}
						// One impact sound, picked at random from two, is played for each
						// particle.
						level.playSound(CommonTools.Random.Next(2) == 0 ? "MovingGround_Impact" : "MovingGround_Impact2", (origin+target) / 2);
                    }

					// Agitado de cámara a distancia
					var lenToPlayer = (level.player.world - (origin + target) / 2).Length();
					// Shake falls linearly from 1 at the impact point to 0 at 800 units and never
					// lowers a stronger shake already set; a player 200 units away gives 0.75.
					if (lenToPlayer < 800f && !level.player.dead && !level.isLevelComplete())
					{
						level.levelScreenCamera.shaking = Math.Max(level.levelScreenCamera.shaking, (1f - (lenToPlayer / 800f)) * 1f);
					}
				}
			}
			else
			{
				// Manual path: interpolates from storedOffset to initialWorld + targetOffset over
				// outTime, then holds at that end.
				currentTime += timeUnit;
				if (currentTime < outTime)
				{
					world = Vector3.Lerp(storedOffset, initialWorld + targetOffset, currentTime/outTime);
                    level.playContinuousSound(level.isBossLevel() ? "BossArena_GrounMove" : "MovingGround_Move", world);
					level.playContinuousSound(level.isBossLevel() ? "BossArena_GrounMove" : "MovingGround_Move", world + this.collisionBox.center);
				}
				else
					world = initialWorld + targetOffset;
			}
		}

		/// <summary>
		/// Starts a one-way move to initialWorld + offset, so offset is relative to the load
		/// position, not the current one; targetTime is the duration in seconds.
		/// </summary>
		public void GoToOffset(Vector3 offset, float targetTime)
		{
			manualMovement = true;
			storedOffset = world;
			targetOffset = offset;
			outTime = targetTime;
			currentTime = 0;
		}

		#region IPhysics implementation
		/// <summary>
		/// IPhysics auto-properties; only translation is written here, once per update.
		/// </summary>
		public Vector2 velocity {get;set;}
		public Vector2 forceCollision {get;set;}
		public Vector2 translation {get;set;}
		public float forceJump {get;set;}
		public float forceDoubleJump {get;set;}
		public float forceGravity {get;set;}
		public bool enabled { get; set; }

		public void collisionWithRegion (IRegion region, Vector2 response)
		{
		}
		#endregion
    }
}
