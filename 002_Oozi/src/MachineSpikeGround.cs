/*
 * A trap that cycles through idle, warm-up, danger and cool-down animations and damages the player
 * on box overlap while dangerous. When its script holds a sequence, a SequenceEngine drives the
 * phases from its steps. Otherwise cycleTime counts down the DANGER_COOLDOWN and DANGER_DURATION
 * script values. The definitionId, matched against the constants, picks the clip names and the
 * warning particles and sounds.
 */
using System;
using Microsoft.Xna.Framework;
using Oozi.Model;

namespace Oozi
{
  
public class MachineSpikeGround : Machine, ISequence
	{   	
		/// <summary>
		/// These are the definition ids this class treats specially; any other id loads the default
		/// clip names.
		/// </summary>
		private const int VoltageDefinitionId = 773;
		private const int SpikeWallRightId = 771;
		private const int SpikeWallLeftId = 992;
		private const int SpikeGroundId = 993;
		private const int LianaTrapId = 781;
		private const int WallTrapId = 784;
		private const int WallTrap2Id = 785;
		private const int TongueTrapId = 1013;
		private const int TongueTrap2Id = 1014;
		private const int GroundTrapId = 1015;
		
		public AnimationDefinition idle, idleToDanger, danger, dangerToIdle;
	    public Vector2 translation { get; set; }
	            public float forceJump { get; set; }
        public float forceGravity { get; set; }
        /// <summary>
        /// Set only when a sequence engine is created.
        /// </summary>
        public float MOVE_SPEED { get; set; }
		
		/// <summary>
		/// In timed mode these are the idle and danger lengths in seconds, each defaulting to 5.
		/// </summary>
		private float shootCooldown, shootDuration;
		private float cycleTime;
		public bool isDanger;
	
		private float timeOffset;
		/// <summary>
		/// In timed mode, a value of exactly 1 marks a sound still to play in the current
		/// transition; in sequence mode it times wall-trap particles every 0.1 s.
		/// </summary>
		private float particleTime;
		
		protected SequenceEngine engine;
		
	
		public override void LoadContentForMachine()
		{
			if(gameObject.definitionId == TongueTrapId || gameObject.definitionId == TongueTrap2Id || gameObject.definitionId == GroundTrapId)
			{
				idle = loadAnimation("Idle");
				idleToDanger = loadAnimation("Idle_To_Action");
				danger = loadAnimation("Action");
				dangerToIdle = loadAnimation("Action_To_Idle");
				// The transitions must not loop, because isAnimationFinished ends them.
				dangerToIdle.isLooped = false;
				idleToDanger.isLooped = false;
			}
			else if(gameObject.definitionId == WallTrapId || gameObject.definitionId == WallTrap2Id)
			{
				idle = loadAnimation("idle");
				// Wall traps have no transition or danger clips, so all four phases are copies of
				// idle, and only timing and damage differ.
				danger = AnimationUtil.copy(idle, idle.textureInfo, idle.texture);
				dangerToIdle = AnimationUtil.copy(idle, idle.textureInfo, idle.texture);
				idleToDanger = AnimationUtil.copy(idle, idle.textureInfo, idle.texture);
			}
			else
			{
				idle = loadAnimation("idle");
				idleToDanger = loadAnimation("idle_To_danger");
				danger = loadAnimation("danger");
				dangerToIdle = loadAnimation("danger_to_idle");
				dangerToIdle.isLooped = false;
				idleToDanger.isLooped = false;
			}
			
			animation = idle;
			shootCooldown = Utils.findFloatValue(script, "DANGER_COOLDOWN", 5);
			shootDuration = Utils.findFloatValue(script, "DANGER_DURATION", 5);
			timeOffset = Utils.findFloatValue(script, "TIME_OFFSET", 0);
			
			if(SequenceEngine.isContainSequence(script))
			{
				MOVE_SPEED = 200f;
				engine = new SequenceEngine(this, script, level);
				animation = danger;
			}
			
			reset();
		}
		
		
		
		public MachineSpikeGround(ModelGameObject gameObject) : base(gameObject)
		{

		}
		

		public override void Update(Microsoft.Xna.Framework.GameTime gameTime, float timeUnit)
		{
			base.Update(gameTime, timeUnit);

			if(engine != null)
			{
				// sequence mode				
				engine.update(timeUnit);
				
				// The first wait step is the warm-up and the last wait step the cool-down. Every
				// non-wait step shows the danger clip, which also enables damage below. The
				// voltage warning fires only on the frame the warm-up clip's time is 0.
				if(engine.IsFirstStep() && engine.sequence is SequenceWait)
				{
					animation = idleToDanger;
					if(animationTime == 0 && gameObject.definitionId == VoltageDefinitionId)
					{
						TheGame.Get.ParticleManager.TriggerParticle("voltageWarning", world + new Vector3(50, 80, 0));
					}
				}
				if(engine.IsLastStep() && engine.sequence is SequenceWait)
				{
					animation = dangerToIdle;
				}
				
				if(!(engine.sequence is SequenceWait))
				{
					animation = danger;
				}
				
				lateDraw = false;
				if(animation == danger && gameObject.definitionId == VoltageDefinitionId)
				{
					TheGame.Get.ParticleManager.TriggerParticle("voltageGround", world + new Vector3(50, 344, 0));
					TheGame.Get.level.playContinuousSound("Voltage_Idle", WorldCenter);
				}
				
               particleTime -= timeUnit;
               if(particleTime < 0)
               {
               	particleTime = 0.1f;
               	if(gameObject.definitionId == WallTrapId)
               	{
					TheGame.Get.ParticleManager.TriggerParticle("W4_WallTrap_01_Idle", world + new Vector3(39, 50, 0));               	
               	}
                if(gameObject.definitionId == WallTrap2Id)
               	{
					TheGame.Get.ParticleManager.TriggerParticle("W4_WallTrap_02_Idle", world + new Vector3(60, 50, 0));               	
               	}
               }
				
			}
			else
			{
				// normal danger mode - no sequence
			   cycleTime -= timeUnit;
					
				// The warm-up starts while cycleTime still exceeds zero by the warm-up length, and
				// the danger duration then includes the warm-up. With a 0.5 s warm-up, 5 s
				// cooldown and duration and no offset, reset gives 5.5. The warm-up starts at 5 s
				// and danger ends at 10 s. The cool-down then resets cycleTime to 5, so the next
				// warm-up starts 4.5 s later.
				if(cycleTime < idleToDanger.totalAnimationTime && !isDanger && animation == idle)
				{
					isDanger = true;
					cycleTime = shootDuration;
					animation = idleToDanger;
					if(gameObject.definitionId == SpikeGroundId || gameObject.definitionId == SpikeWallLeftId || gameObject.definitionId == SpikeWallRightId || gameObject.definitionId == LianaTrapId || gameObject.definitionId == TongueTrapId || gameObject.definitionId == TongueTrap2Id || gameObject.definitionId == GroundTrapId)
					{
						// Arms the one-shot sound for this warm-up; the voltage and wall traps are
						// not armed here.
						particleTime = 1;
					}
				if(gameObject.definitionId == VoltageDefinitionId)
				{
					TheGame.Get.ParticleManager.TriggerParticle("voltageWarning", world + new Vector3(50, 80, 0));
				}
				if(gameObject.definitionId == SpikeGroundId)
				{
					TheGame.Get.ParticleManager.TriggerParticle("spikeGroundShow", WorldCenter + new Vector3(0, 50, 0));
				}
				if(gameObject.definitionId == SpikeWallLeftId)
				{
					TheGame.Get.ParticleManager.TriggerParticle("spikeWallLeftShow", WorldCenter);
				}
				if(gameObject.definitionId == SpikeWallRightId)
				{
					TheGame.Get.ParticleManager.TriggerParticle("spikeWallRightShow", WorldCenter);
				}
				if(gameObject.definitionId == LianaTrapId)
				{
					TheGame.Get.ParticleManager.TriggerParticle("lianaTrapWarning", WorldCenter);
				}
				if(gameObject.definitionId == GroundTrapId)
				{
					TheGame.Get.ParticleManager.TriggerParticle("W4_SpikeGround_Show", WorldCenter + new Vector3(0, 20, 0));
				}
				if(gameObject.definitionId == TongueTrapId || gameObject.definitionId == TongueTrap2Id)
				{
					TheGame.Get.ParticleManager.TriggerParticle("W4_TongueTrap_Start", world + new Vector3(50, 85, 0));
				}
				}
				
				if(gameObject.definitionId == SpikeGroundId || gameObject.definitionId == SpikeWallLeftId || gameObject.definitionId == SpikeWallRightId || gameObject.definitionId == GroundTrapId)
				{
					// Plays the spike-out sound once, 0.3 s before the warm-up ends, by clearing
					// the flag.
					if(animation == idleToDanger && animationTime > animation.totalAnimationTime - 0.3f && particleTime == 1)
					{
						particleTime = 0;
						level.playSound("W3_Spike_Out", WorldCenter);
					}
				}
				if(gameObject.definitionId == TongueTrapId || gameObject.definitionId == TongueTrap2Id)
				{
					if(animation == idleToDanger && animationTime >= 0.3f && particleTime == 1)
					{
						Level.Get.playSound("W4_TongueTrap_Show", WorldCenter);
						particleTime = 0;
					}
				}
				if(gameObject.definitionId == LianaTrapId)
				{
					if(animation == idleToDanger && animationTime > animation.totalAnimationTime - 0.2f && particleTime == 1)
					{
						particleTime = 0;
						level.playSound("W3_Spike_Out", WorldCenter);
					}
				}
				
				if(gameObject.definitionId == SpikeGroundId || gameObject.definitionId == SpikeWallLeftId || gameObject.definitionId == SpikeWallRightId || gameObject.definitionId == LianaTrapId || gameObject.definitionId == GroundTrapId)
				{
					// The spike-in sound plays after 1.2 s of cool-down, or after 0.1 s for the
					// liana and ground traps.
					if(animation == dangerToIdle && (animationTime > 1.2f || ((gameObject.definitionId == LianaTrapId || gameObject.definitionId == GroundTrapId) && animationTime > 0.1f)) && particleTime == 1)
					{
						particleTime = 0;
						level.playSound("W3_Spike_In", WorldCenter);
					}
				}
				
				// The cool-down starts only from the full danger clip, and it arms the sound flag
				// for every id.
				if(cycleTime < 0 && isDanger && animation == danger)
				{
					cycleTime = shootCooldown;
					isDanger = false;
					animation = dangerToIdle;
					particleTime = 1;
					if(gameObject.definitionId == TongueTrapId || gameObject.definitionId == TongueTrap2Id)
					{
						Level.Get.playSound("W4_TongueTrap_Hide", WorldCenter);
					}
				}
				
				// Finished cool-downs return to idle; finished warm-ups advance to danger below,
				// but only while isDanger is set.
				if(animation == dangerToIdle && isAnimationFinished())
				{
					animation = idle;
				}
				
				if(isDanger)
				{				
					if(animation == idleToDanger && isAnimationFinished())
					{
						animation = danger;
					}
					if(animation == danger && gameObject.definitionId == VoltageDefinitionId)
					{
						TheGame.Get.ParticleManager.TriggerParticle("voltageGround", world + new Vector3(50, 344, 0));
						TheGame.Get.level.playContinuousSound("Voltage_Idle", WorldCenter);
					}
				}
			}
			// Non-voltage traps hurt during danger and cool-down, and the voltage trap only during
			// danger.
			if((animation == danger || animation == dangerToIdle) && gameObject.definitionId != VoltageDefinitionId || (gameObject.definitionId == VoltageDefinitionId && animation == danger))
			{
				if(gameObject.definitionId != VoltageDefinitionId)
				{
					// The trap's box is shifted by the offset from the player's world to the
					// trap's before it is tested against the player's box.
					Vector3 offset = world - level.player.world;
					BoundingBox boundingBox =  Utils.moveBoundingBox(collisionBox.boundingBox, offset);
					
					if(boundingBox.Intersects(level.player.collisionBox.boundingBox))
					{
						level.player.makeDamage(this);
						return;				
					}
				}
				else
				{
					Vector3 offset = world - level.player.world;
					
					BoundingBox boundingBox =  Utils.moveBoundingBox(collisionBox.boundingBox, offset);
					
					if(boundingBox.Intersects(level.player.collisionBox.boundingBox))
					{
						level.player.makeDamage(this);			
					}
				}
			}
		}
		
	
		public override void reset()
		{
			base.reset();
			
			animation = idle;
			animationTime = 0;
			// Idle lasts the cooldown before the warm-up, and TIME_OFFSET shortens the first wait:
			// 0.5 + 5 - 2 = 3.5 starts the first warm-up after 3 s.
			cycleTime = idleToDanger.totalAnimationTime + shootCooldown - timeOffset;
			isDanger = false;
			
			if(engine != null) 
			{
				animation = danger; // to set active level sprite vertices
			}
			
			if(engine != null) engine.reset();
		}
	}
}
