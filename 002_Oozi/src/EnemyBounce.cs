using System;
using Oozi.Model;
using Microsoft.Xna.Framework;


namespace Oozi
{
	class EnemyBounce : Enemy
	{
		AnimationDefinition idle;
		AnimationDefinition action;
		AnimationDefinition actionStomp;
		AnimationDefinition idleToDanger;
		AnimationDefinition danger;
		AnimationDefinition dangerToIdle;
		AnimationDefinition dangerHit;
		AnimationDefinition dangerStomp;

		bool isFrozen = false;
		float lowBounce = 1100;
		float highBounce = 2250;
		float afterStompParticlesTime;
		float idleParticleTime;
		float timeIdle;

		/** collisionType es opcional, por defecto su valor es 0 y no implica collision */
		public override CollisionType collisionType { get { return CollisionType.Solid; } set { } }

		public EnemyBounce (ModelGameObject gameObject) : base(gameObject) {}

		public override void LoadContentForEnemy()
		{
			base.LoadContentForEnemy();

			idle = loadAnimation ("Idle");
			action = loadAnimation ("Action");
			actionStomp = loadAnimation ("ActionStomp");
			idleToDanger = loadAnimation ("idle_To_Danger");
			danger = loadAnimation ("danger");
			dangerToIdle = loadAnimation ("Danger_To_idle");
			dangerHit = loadAnimation ("dangerhit");
			dangerStomp = loadAnimation ("dangerStomp");

			lowBounce = Utils.findFloatValue(script, "LOW_BOUNCE", lowBounce);
			highBounce = Utils.findFloatValue(script, "HIGH_BOUNCE", highBounce);
			InitAnimation();
		}

		private void InitAnimation ()
		{
			animation = idle;
		}

		public override void UpdateForEnemy()
		{
			// Protection time is pinned high every frame so the pad cannot be damaged.
			_protectionTime = 999;

			//Comprobamos si se ha acabado la amimación de idleToDanger y pasamos a danger
			if (animation == idleToDanger && isAnimationFinished()) { 
				animation = danger;
			}
			//Comprobamos si se ha pasado demasiado tiempo en el estado de danger pasamos a dangerToIdle y pasamos a idle
			if (animation == danger && animationTime > 5f ) { 
				animation = dangerToIdle;
				nextAnimation = idle;
			}

			//conprobamos si hay colision constantemente mientras estemos en el estado de danger y matamos al player
			if (animation == danger || animation == dangerToIdle) {
				// Both danger and its exit animation hurt on contact; the pad then plays a hit
				// animation chosen by whether the player was stomping.
				if (this.isCollisionWithPlayer (level)) {
					level.player.makeDamage( this);
					//collide!
					if (level.player.isStomping ()) {
						animation = dangerStomp;
						nextAnimation = danger;
					} else {
						animation = dangerHit;
						nextAnimation = danger;
					}
				}
			}

			//volvemos a idle tras action o tras actionStomp
			if (animation == action || animation == actionStomp) {
				if (this.isAnimationFinished ()) {
					animation = idle;
				}
			}
			
			if(animation == idle) {
				
				idleParticleTime -= timeUnit;
				if (idleParticleTime < 0f)
				{
					idleParticleTime = 0.2f;
				}
				
				timeIdle += timeUnit;
				// After 5 seconds of continuous idle the pad turns dangerous. The counter resets
				// only here and in reset, so time spent idle between bounces adds up.
				if(timeIdle > 5.0f)
				{
					animation = idleToDanger;
					timeIdle = 0.0f;
					TheGame.Get.ParticleManager.TriggerParticle("W3_PlatformJump_Warning", this.WorldCenter + new Vector3(0, 0, 0));
				}
			}
			
			Vector3 playerDir = level.player.world - (this.world + new Vector3(0, 0, 0));
			BoundingBox platformBox = this.gameObject.collisionBox.boundingBox;
			// The top 20 units of the lower edge are trimmed so only contact from above counts
			// toward a bounce.
			platformBox.Min = platformBox.Min + new Vector3(0,20,0);
			bool stomping = level.player.isStomping() || level.player.WasStomping;
			
			//parece que hay que mover la collisionBox del player, dependiendo de la dirección en la que esté sobre el saltador
			bool collision = Utils.moveBoundingBox (level.player.collisionBox.boundingBox, playerDir).Intersects (platformBox) && !level.player.die && !level.player.dead;
			if (collision) {
				if (level.player.WasFalling || stomping) {
					// A bounce only happens from idle, so a pad in danger or mid action gives no
					// lift.
					if (animation == idle) {
						// A stomp uses the high bounce, a plain fall the low one; both can be
						// overridden from the script.
						if (stomping) {
							level.player.makeBounce(highBounce);
							animation = actionStomp;
							TheGame.Get.ParticleManager.TriggerParticle("jumpEnemyStomp",world + collisionBox.center);
							afterStompParticlesTime = 0.6f;
							level.playSound("Bubble_Jump", world);
						} else {
							level.player.makeBounce(lowBounce);
							animation = action;
							TheGame.Get.ParticleManager.TriggerParticle("jumpEnemyJump",world + collisionBox.center);
							level.playSound("Bubble_Jump", world);
						}
					}
				}
			}
			
			if(afterStompParticlesTime > 0.0f)
			{
				afterStompParticlesTime -= timeUnit;
				TheGame.Get.ParticleManager.TriggerPlayerParticle("playerPlatformJumpW03", Vector2.Zero);
			}
			
		}
		
		#region IOnEnter implementation
		public void onEnter (IRegion iregion)
		{
		}
		#endregion

		public override void reset ()
		{
			base.reset ();
			animation = idle;
			afterStompParticlesTime = 0.0f;
			timeIdle = 0;
		}
	}
}
