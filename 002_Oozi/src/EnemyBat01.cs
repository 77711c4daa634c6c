/*
 * A bat enemy that keeps the wasp's update, stomp, hit and reset behaviour. It differs only in the
 * animations, particles and fly sound chosen when content loads.
 */
using Oozi.Model;
using Microsoft.Xna.Framework;

namespace Oozi
{
	public class EnemyBat01 : EnemyWasp01
	{
		public EnemyBat01(ModelGameObject gameObject) : base(gameObject)
		{
		}
		
		public override void LoadContentForEnemy()
		{
			fly = loadAnimation("Fly");
			hit = loadAnimation("Hit");
			// The stomp and death animations reuse the Hit clip.
			stomp = loadAnimation("Hit");
			startAnimation = fly;
			flyParticle = "batFly";
			deathParticle = "batRemove";
			deathByStompParticle = "batRemove";
			deathAnimation = loadAnimation("Hit");
			
			if(SequenceEngine.isContainSequence(script))
			{
				engine = new SequenceEngine(this, script, level);
			}
			flySound = "Bat_Fly";
		}
		
		public override void Update(GameTime gameTime, float timeUnit)
		{
			base.Update(gameTime, timeUnit);
		}
	}
}
