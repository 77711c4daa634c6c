/*
 * A crate that falls under gravity until it hits something and then becomes a solid box; it also
 * floats once it enters water. stage tracks its phase: 1 is falling with its solid region kept out
 * of the collision manager, 2 plays the landing transition, and 3 is landed. Fall speed and
 * floating come from MachineBoxBase. This class owns the Region it registers with the level's
 * collision manager and keeps that region's world in step with the crate. reset puts the crate
 * back at its base position in stage 1.
 */
using Microsoft.Xna.Framework;
using Oozi.Model;

namespace Oozi
{
	public class MachineBox : MachineBoxBase, IPhysics, IRegion, IBox
	{
		Vector3 basePosition;
		int stage = 1;
		AnimationDefinition fall, fallToLand, land;
		Region collision;

		public MachineBox(ModelGameObject gameObject) : base(gameObject) { }

		public override void LoadContentForMachine()
		{
			// Objects with definition id 980 use the Idle clip for all three phases, so their look
			// never changes between stages.
			if (this.gameObject.definitionId == 980)
			{
				this.fall = this.fallToLand = this.land = loadAnimation("Idle");
			}
			else
			{
				this.fall = loadAnimation("Fall");
				this.fallToLand = loadAnimation("Fall_to_Land");
				this.land = loadAnimation("Land");
			}

			this.animation = this.fall;
			this.vertexs = this.animation.GetVerticesForFrame(0);
			this.texture = this.animation.texture;
			this.collision = new Region();
			this.collision.type = RegionType.Collision;
			this.collision.shape = RegionShape.Box;
			// The region shares the crate's collisionBox; it is registered later, in reset.
			this.collision.collisionBox = this.collisionBox;
			this.FORCE_GRAVITY = 400f;
			this.forceGravity = this.FORCE_GRAVITY;
			// basePosition keeps the placed position so that reset can return the crate there.
			this.basePosition = this.world;

			this.reset();
		}

		public override void UpdateForMachine()
		{
			
			if (this.stage == 1)
			{
				// While falling, the solid region is removed on every update; it is added back
				// only when the crate lands.
				level.collisionManager.removeCollision(collision);
			}

			// Region collision handling runs in every case except a crate that is both floating
			// and in stage 3.
			if ((!this.isFloating || this.stage != 3))
			{
                level.collisionManager.obslugaKolizjiZRegionami(this);
			}

			base.UpdateForMachine();

			switch (this.stage)
			{
				case 1:
					this.handleFall();
					
					// A nonzero vertical collision push means the fall struck something. The crate
					// then drops gravity, moves to stage 2, places and registers its solid region
					// at the landing spot, and plays the landing particle and sound.
					if (this.forceCollision.Y != 0)
					{
						this.forceGravity = 0;
						this.stage=2;
						TheGame.Get.ParticleManager.TriggerParticle("boxLand", this.world + collisionBox.center * new Vector3(1, 1.42f, 1));
						this.animation = this.fallToLand;
						this.collision.world = this.world;
						level.collisionManager.addCollision(collision);
						this.level.playSound("Player_Stomp_Land", this.world);

					}
					break;
				case 2:
					if (this.isAnimationEnd())
					{
						this.landed();
					}
					break;
				case 3:
					// The base class moves a floating crate, so the region is removed and re-added
					// at the new position on each update to follow it.
					if (this.isFloating)
					{
						this.level.collisionManager.removeCollision(collision);
						this.collision.world = this.world;
						this.level.collisionManager.addCollision(collision);
					}
					break;
			}
		}

		void handleFall()
		{
			this.Fall(this.timeUnit);
			// The step is fall velocity times the frame's time unit. The collision manager then
			// fills forceCollision with the push-back, and both are added to the position.
			this.translation = new Vector2(0, fallVelocity) * this.timeUnit;
			
			level.collisionManager.obslugaKolizjiZiemiaPowietrze(this);
			
			


			this.world += new Vector3(this.translation + this.forceCollision, 0);
			
			if (this.forceCollision.Y < 0)
			{
				this.forceGravity = 0;
			}
		}

		void landed()
		{
			// The guard keeps repeated calls, from the animation ending and from EnterWater, from
			// restarting the land clip.
			if (this.stage != 3)
			{
				this.stage = 3;
				this.animation = this.land;
			}
		}

		public override void reset()
		{
			base.reset();

			this.forceGravity = this.FORCE_GRAVITY;
			this.animation = fall;
			this.stage = 1;
			// Crates other than id 980 are marked dead on reset. The 980 crate stays live and is
			// placed 10 units left of its base position.
			if (this.gameObject.definitionId != 980)
			{
				this.dead = true;
			}
			// Removing before adding leaves the region registered once, at the reset position.
			level.collisionManager.removeCollision(this.collision);
			
			this.world = basePosition;
			if (this.gameObject.definitionId == 980)
			{
				this.world += new Vector3(-10, 0, 0);
			}
			this.collision.world = this.world;
			this.collision.collisionBox = this.collisionBox;
			this.collision.collisionType = CollisionType.Solid;
			level.collisionManager.addCollision(collision);
		}

		public override void EnterWater()
		{
            base.EnterWater();
			
			// Entering water counts as landing, so the crate goes straight to stage 3.
			this.landed();
            if (Level.Get.WorldNumber == 1)
            {
                TheGame.Get.ParticleManager.TriggerParticle("Box_toWater", WorldCenter + new Vector3(0, 50, 0));
            }
            Level.Get.playSound("Box_Water", WorldCenter);
        }

		public Vector2 velocity { get; set; }

		public Vector2 forceCollision { get; set; }

		public Vector2 translation { get; set; }

		public float forceJump { get; set; }

		public float forceDoubleJump { get; set; }

		public float forceGravity { get; set; }

		public bool enabled { get; set; }



		public void collisionWithRegion(IRegion region, Vector2 response)
		{
			
		}
	}
}
