/*
 * A hazard that hurts the player whenever their boxes overlap while idle. When the script holds a
 * sequence, it follows a SequenceEngine path at MOVE_SPEED 200, and the ISequence properties are
 * what that engine works on. If one engine step moves it more than 50 units, it hides, restarts
 * its sequence and plays show again. particleTime times both the show sound and the idle
 * particles.
 */
using IndieEngine;
using Microsoft.Xna.Framework;
using Oozi.Model;

namespace Oozi
{
	public class MachineLianaTrap02 : Machine, ISequence
	{
		#region ISequence Members

		public Vector2 translation { get; set; }

		public float forceJump { get; set; }

		public float forceGravity { get; set; }

		public float MOVE_SPEED { get; set; }

		#endregion

		public AnimationDefinition idle;
		public AnimationDefinition hide;
		public AnimationDefinition show;

		private float timeOffset;


		public override void LoadContentForMachine()
		{
			idle = loadAnimation("Idle");
			show = loadAnimation("Show");
			show.isLooped = false;
			hide = loadAnimation("Hide");
			hide.isLooped = false;
			if (SequenceEngine.isContainSequence(script))
			{
				MOVE_SPEED = 200;
				engine = new SequenceEngine(this, script, level);
			}
			reset();
		}

		public MachineLianaTrap02(ModelGameObject gameObject) : base(gameObject)
		{
		}
		protected SequenceEngine engine;

	    private float particleTime;

	    public override void Update(GameTime gameTime, float timeUnit)
		{
			base.Update(gameTime, timeUnit);
			if (engine != null)
			{
				if (animation == show && isAnimationFinished())
				{
					animation = idle;
				}
				if (animation == idle)
				{
					Vector3 previousWorld = world;
					// The path only advances once level play time is positive.
					if (level.playingTime > 0)
					{
						engine.update(timeUnit);
					}
					// A jump of over 50 units in one step sets the sequence to its end and hides
					// the trap. When hide finishes, the sequence is initialized from the start and
					// show plays.
					if ((world - previousWorld).Length() > 50)
					{
						engine.sequence.initializeAtEnd();
						animation = hide;
						level.playSound("W3_Spike_In", WorldCenter);
					}
				}
				if (animation == hide && isAnimationFinished())
				{
					engine.sequence.initialize();
					animation = show;
					// A value of 1 marks a fresh show, so the Spike_Out sound plays once in its
					// last 0.2 s. Resetting it to 0 then makes the first idle frame emit a
					// particle immediately.
					particleTime = 1;
                    TheGame.Get.ParticleManager.TriggerParticle("W4_LianaTrap_02_Show", WorldCenter);
				}
			}
            if (animation == show && animationTime > animation.totalAnimationTime - 0.2f && particleTime == 1)
            {
                particleTime = 0;
                level.playSound("W3_Spike_Out", WorldCenter);
            }
			if (animation == idle)
			{
				// Moving the trap's box by the world difference lets it be compared with the
				// player's box directly.
				Vector3 playerTranslation = world - level.player.world;
				if (Utils.moveBoundingBox(collisionBox.boundingBox, playerTranslation).Intersects(level.player.collisionBox.boundingBox))
				{
					level.player.makeDamage(this);
				}

                // Emits an idle particle roughly every 0.1 s.
                particleTime -= timeUnit;
                if (particleTime < 0)
                {
                    TheGame.Get.ParticleManager.TriggerParticle("W4_LianaTrap_02_Idle", WorldCenter);
                    particleTime = 0.1f;
                }

				Level.Get.playContinuousSound("Liana_Down", WorldCenter);
            }
		}

		public override void reset()
		{
			base.reset();
			
			animation = idle;
			if (engine != null)
			{
				engine.reset();
			}
		}
    }
}
