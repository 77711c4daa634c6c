/*
 * A flying enemy that the player can bounce off. A hit gives a low bounce and a stomp gives a high
 * one. Bounce strengths come from the object script with built-in defaults. While the fly
 * animation plays, the base hit and stomp handlers may switch to the hit or stomp animation. The
 * switch triggers the matching particle, player bounce and sound, and a stomp also starts a short
 * burst of player particles.
 */
using System;
using Oozi.Model;
using IndieEngine;
using Microsoft.Xna.Framework;

namespace Oozi
{
	internal class EnemyHitStompBounce : Enemy
	{
		private AnimationDefinition stomp;
		private AnimationDefinition fly;
		private AnimationDefinition hit;
		private float afterStompParticlesTime;
		/// <summary>
		/// Bounce strengths passed to player.makeBounce. The LOW_BOUNCE and HIGH_BOUNCE script
		/// values override them at load.
		/// </summary>
		private float lowBounce = 1100f;
		private float highBounce = 2000f;

		public EnemyHitStompBounce(ModelGameObject gameObject) : base(gameObject)
		{
		}
				
		public override void LoadContentForEnemy()
		{
			base.LoadContentForEnemy();
			this.fly = base.loadAnimation("Fly");
			this.hit = base.loadAnimation("Hit");
			this.stomp = base.loadAnimation("Stomp");
			this.lowBounce = Utils.findFloatValue(script, "LOW_BOUNCE", this.lowBounce);
			this.highBounce = Utils.findFloatValue(script, "HIGH_BOUNCE", this.highBounce);
			base.animation = this.fly;
			score = 0;
		}

		public override void UpdateForEnemy()
		{
			base.UpdateForEnemy();
			base.groundMoveHandler(level);
			base.regionCollisionHandler(level);

			// Hit and stomp are only checked while flying. The animation comparison right after
			// the handlers detects which reaction fired this update.
			if (animation == fly)
			{
				base.onHitBounce(this.level, this.hit, this.fly);
				base.onStompBounce(this.level, this.stomp, this.fly);
				if (animation == hit)
				{
					TheGame.Get.ParticleManager.TriggerParticle("W4_JumpEnemy_Jump", WorldCenter);
					level.player.makeBounce(this.lowBounce);
					Level.Get.playSound("W4_EnemyPlatformJump", WorldCenter);
				}
				if (animation == stomp)
				{
					TheGame.Get.ParticleManager.TriggerParticle("W4_JumpEnemy_Stomp", WorldCenter);
					level.player.makeBounce(this.highBounce);
					// Starts a 0.6 s window of player-attached particles.
					afterStompParticlesTime = 0.6f;
					Level.Get.playSound("W4_EnemyPlatformJump", WorldCenter);
				}
			}
			if (afterStompParticlesTime > 0f)
			{
				afterStompParticlesTime -= timeUnit;

				// The spawn chance scales with the time left. At 0.1 s left it is 0.5 per update,
				// and from 0.2 s upward every update spawns one.
				if (afterStompParticlesTime * 5 > CommonTools.Random.NextDouble())
				{
					TheGame.Get.ParticleManager.TriggerPlayerParticle("_Player_PlatformJump_W04", Vector2.Zero);
				}
			}
			updateProtectionTime();
			if (afterStompParticlesTime > 0f)
			{
				afterStompParticlesTime -= timeUnit;
			}
		}

		public void onEnter(IRegion iregion)
		{

		}

		public override void reset()
		{
			base.reset();
			animation = fly;
			this.afterStompParticlesTime = 0f;
		}
	}
}
