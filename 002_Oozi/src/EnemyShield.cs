/*
 * Drives a ground enemy with a shielded and an unshielded form, each with its own move, hit, stomp
 * and crash animations. Each update moves it, resolves region collisions and ticks protection
 * time, then branches on the current animation. A hit while shielded plays the hit animation,
 * shows the shield-removal particle and sound, and leads into small move. In small move it walks
 * at 180 with the small crash animation, and reset restores speed 100 and the big crash.
 */
using Microsoft.Xna.Framework;
using Oozi.Model;

namespace Oozi
{
	//W4 shield enemy
	public class EnemyShield : Enemy
	{
		private AnimationDefinition move, smallMove, hit, smallHit, stomp, smallStomp, crash, smallCrash;

		public bool IsUnshielded()
		{
			// Unshielded means alive and in small move; during the hit transition it still counts
			// as shielded.
			return (!dead && this.animation == this.smallMove);
		}

		public EnemyShield(ModelGameObject gameObject)
			: base(gameObject)
		{
		}

		public override void LoadContentForEnemy()
		{
			move = loadAnimation("Big_Move");
			smallMove = loadAnimation("Small_Move");

			hit = loadAnimation("Big_Hit");
			smallHit = loadAnimation("Small_Hit");

			stomp = loadAnimation("Big_Stomp");
			smallStomp = loadAnimation("Small_Stomp");

			crashAnimation = crash = loadAnimation("Big_Crash");
			smallCrash = loadAnimation("small_crash");

			this.startAnimation = move;
		}

		// AI update
		public override void UpdateForEnemy()
		{
			this.groundMoveHandler(level);
			this.regionCollisionHandler(level);
			this.updateProtectionTime();

			if (this.animation == move)
			{
				this.onStomp(level, stomp);
				this.onHitBounce(level, hit, smallMove);
				if (this.animation == hit)
				{
					TheGame.Get.ParticleManager.TriggerParticle("enemyShieldRemove", WorldCenter);
					Level.Get.playSound("W4_AlienSnail_Shield", WorldCenter);
				}


			}
			if (this.animation == hit)
			{
				velocity = new Vector2(260, 0);
			}
			if (this.animation == smallMove)
			{
				velocity = new Vector2(180, 0);
				this.crashAnimation = smallCrash;
				this.onHit(level, smallHit);
				this.onStomp(level, smallStomp);
			}

		}

		// AI reset
		public override void reset()
		{
			base.reset();
			this.velocity = new Vector2(100, 0);
			this.crashAnimation = crash;
		}
	}
}
