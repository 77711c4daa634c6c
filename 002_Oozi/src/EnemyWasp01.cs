/*
 * An enemy that flies along a scripted sequence when its script holds one, emitting fly particles
 * and a looping fly sound each frame while alive. It also ticks protection time and reacts to
 * stomps and hits every frame. Subclasses change its look by overriding LoadContentForEnemy.
 */
using Oozi.Model;
using Microsoft.Xna.Framework;

namespace Oozi
{
	public class EnemyWasp01 : Enemy, ISequence
	{
		protected AnimationDefinition fly, hit, stomp;
		protected SequenceEngine engine;
		protected string flyParticle;
		protected string flySound;
	
		public EnemyWasp01(ModelGameObject gameObject) : base(gameObject)
		{
		}
		
		public override void LoadContentForEnemy()
		{
			fly = loadAnimation("Fly");
			hit = loadAnimation("Hit");
			stomp = loadAnimation("Stomp");
			startAnimation = fly;
			deathParticle = "waspRemove";
            flyParticle = "waspFly";
			flySound = "Wasp_Fly";
			
			if(SequenceEngine.isContainSequence(script))
			{
				engine = new SequenceEngine(this, script, level);
			}
		}
		
		public override void UpdateForEnemy()
		{

				// With no sequence in the script, engine stays null, so the enemy neither moves
				// nor emits fly effects.
				if(engine != null && !die)
				{
					engine.update(timeUnit);
					TheGame.Get.ParticleManager.TriggerParticle(flyParticle, world + collisionBox.center);
					Level.Get.playContinuousSound(flySound, WorldCenter);
				}
			
			
			updateProtectionTime();
			
			onStomp(level, stomp);
			onHit(level, hit);
		}
		
		public override void reset()
		{
			base.reset();
			if(engine != null) engine.reset();
		}
	}
}
