/*
 * Defines a solid lift that launches upward when a bomb explodes in the area
 * CollisionUtils.isUnder checks. Its launch speed comes from VELOCITY, default 800, and it slows
 * under 0.3 times gravity. Negative Y is upward here, so it stops and snaps back once it falls
 * below its start. Its collision region follows it, and a player touching it is moved by its
 * per-update translation.
 */
using IndieEngine;
using Microsoft.Xna.Framework;
using Oozi.Model;
namespace Oozi
{
	public class MachineBombLift : Machine, IPhysics, IRegion, IBox, IMovingPlatform
	{
		public MachineBombLift(ModelGameObject modelGameObject) : base(modelGameObject)
		{
		}
		Model.Region collision;
		Vector3 initialWorld;
		float initialVelocity;
		public override void LoadContentForMachine()
		{
			base.LoadContentForMachine();
			collision = new Model.Region();
			collision.type = RegionType.Collision;
			collision.shape = RegionShape.Box;
			collision.collisionBox = collisionBox;
			reset();
			// initialWorld is read after reset, so it holds the position that reset leaves.
			initialWorld = world;
			initialVelocity = Model.Utils.findFloatValue(script, "VELOCITY", 800);
			reset();
			earlyDraw = true;
		}
		public override void reset()
		{
			base.reset();
			isMoving = false;
			level.collisionManager.removeCollision(collision);
			collision.world = world;
			collision.collisionBox = collisionBox;
			collision.collisionType = CollisionType.Solid;
			level.collisionManager.addCollision(collision);
			UpdateAlways = false;
		}
		public override void UpdateForMachine()
		{
			base.UpdateForMachine();
			// The region leaves the box map before moving and is re-added at the end, so the map
			// holds the new position.
			level.collisionManager.removeCollisionFromBoxMap(collision);
			Vector3 startWorld = world;
			if (isMoving)
			{
				world += IndieEngine.Extensions.toVector3(velocity) * timeUnit;
				velocity += new Vector2(0, Configuration.FORCE_GRAVITY * 0.3f * timeUnit);
				movingTime += timeUnit;
				// Particles fire only while rising faster than 80 units, not near the top of the
				// arc.
				if (velocity.Y < -80)
				{
					TheGame.Get.ParticleManager.TriggerParticle("platformMoveMove", world + collisionBox.center);
				}
			}
			// When falling past the start height the lift stops, turns off UpdateAlways and snaps
			// exactly back to initialWorld.
			if (world.Y > initialWorld.Y)
			{
				isMoving = false;
				UpdateAlways = false;
				world = initialWorld;
			}
			collision.world = world;
			translation = IndieEngine.Extensions.toVector2(world - startWorld) + new Vector2(0, 0);
			Vector3 saveWorld = world;
			Vector3 enemyDirection = (level.player.world - (world + collisionBox.center)).NormalizedSafeCopy();
			// The player test uses the old position shifted 20 up and nudged horizontally away
			// from the player, then world is restored. An overlapping player moves by translation
			// plus 10 in Y.
			world = startWorld + new Vector3(-enemyDirection.X, -20.000f, 0);
			if (isCollisionWithPlayer() && level.player.CollisionEnabled && translation != Vector2.Zero)
			{
				level.player.world += IndieEngine.Extensions.toVector3(translation)+new Vector3(0,10,0);

			}
			world = saveWorld;
			level.collisionManager.addCollisionToBoxMap(collision);
		}
		public void BombExplosion(MachineBomb bomb)
		{
			Vector3 bombPosition = bomb.world + bomb.collisionBox.center;
			Vector3 liftPosition = world + collisionBox.center;
			// Bombs are ignored while the lift is already moving.
			if (!isMoving && CollisionUtils.isUnder(liftPosition, bombPosition, 100, 200))
			{
				isMoving = true;
				velocity = new Vector2(0, -initialVelocity);
				UpdateAlways = true;
				movingTime = 0;
			}
		}
		/// <summary>
		/// These new properties hide the base members of the same name, so code that uses the base
		/// type reads the base values instead.
		/// </summary>
		public new Vector2 velocity
		{
			get;
			set;
		}
		public new Vector2 forceCollision
		{
			get;
			set;
		}
		public new Vector2 translation
		{
			get;
			set;
		}
		public new float forceJump
		{
			get;
			set;
		}
		public new float forceDoubleJump
		{
			get;
			set;
		}
		public new float forceGravity
		{
			get;
			set;
		}
		#region IRegion Members
		public new bool enabled
		{
			get;
			set;
		}
		public new void collisionWithRegion(IRegion region, Vector2 response)
		{
		}
		private bool isMoving;
		private float movingTime;
		#endregion
	}
}
