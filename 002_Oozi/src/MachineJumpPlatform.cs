/*
 * A ground platform that launches the player when they stomp on it. An update starts the action
 * animation if the player overlaps its top while grounded within 0.25 s of a stomp. From 0.2 s
 * into action it sets the player's bounce force on every update where the overlap holds. active
 * lets other code trigger the animation when the script enabled bouncing.
 */
using System;
using Oozi.Model;
using Microsoft.Xna.Framework;

namespace Oozi
{
	public class MachineJumpPlatform : Machine, IMachineJump
	{
		private AnimationDefinition idle;

		private AnimationDefinition action;

		private float timeSinceLastStomp;

		public float forceBounce { get; set; }

		/// <summary>
		/// Always TopSolid, and the setter discards assignments. The constructor registers the
		/// platform with the collision manager on load.
		/// </summary>
		public override CollisionType collisionType
		{
			get
			{
				return CollisionType.TopSolid;
			}
			set
			{
			}
		}

		public bool activated { get; set; }

		public MachineJumpPlatform(ModelGameObject gameObject) : base(gameObject)
		{
			this.activated = false;
		}

		public override void LoadContentForMachine()
		{
			this.idle = base.loadAnimation("Idle");
			this.action = base.loadAnimation("Action");
			base.animation = this.idle;
			level.collisionManager.addCollision(this);
			this.activated = ScriptCommands.enableBounce(script);
		}

		public override void UpdateForMachine()
		{
			Vector3 a = level.player.world - (this.world + new Vector3(0f, 0f, 0f));
			BoundingBox boundingBox = this.gameObject.collisionBox.boundingBox;
			// Lowers the box's minimum Y by 10, enlarging the area tested for overlap with the
			// player.
			boundingBox.Min -= new Vector3(0f, 10f, 0f);
			timeSinceLastStomp += timeUnit;
			if (level.player.isStomping())
			{
				// Stays 0 while stomping, so the 0.25 s window starts counting once the stomp
				// ends.
				this.timeSinceLastStomp = 0f;
			}
			bool flag = Oozi.Model.Utils.moveBoundingBox(level.player.collisionBox.boundingBox, a).Intersects(boundingBox) && !level.player.die && !level.player.dead;

			// An airborne player is never launched, even when overlapping.
			if (!level.player.isOnGround())
			{
				//jump should be handled just when player is on the groun, he could not jump in air
				flag = false;
			}

			if (animation == idle && timeSinceLastStomp < 0.25f)
			{
				if (flag)
				{
					animation = action;
					animationTime = 0;
				}
			}
			// The 0.2 s delay lets the action animation play before the launch. The force is
			// reassigned on every update where the player still overlaps.
			if (animation == action && animationTime > 0.2f)
			{
				if (flag)
				{
					// The launch force is the platform constant plus the normal jump force plus
					// 390.
					level.player.forceBounce = Configuration.MACHINE_JUMP_PLATFORM_BOUNCE_FORCE + Configuration.PLAYER_JUMP + 390;
					TheGame.Get.ParticleManager.TriggerParticle("platformJump", this.world + this.collisionBox.center + new Vector3(0f, 12f, 0f));
				}
			}
			if (animation == action && this.isAnimationEnd())
			{
				this.animation = this.idle;
			}
		}

		/// <summary>
		/// Only acts while idle and when the script enabled bouncing. It clears this platform's own
		/// forceBounce, not the player's.
		/// </summary>
		public void active()
		{
			if (this.animation == this.idle && this.activated)
			{
				this.animation = this.action;
				this.forceBounce = 0f;
			}
		}

		public override void reset()
		{
			base.reset();
			this.animation = this.idle;
		}
	}
}
