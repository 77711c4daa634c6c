/*
 * A plant that fires pooled flying bubbles on a cooldown. LoadContentForMachine builds seven
 * bubbles once and registers them in the level's machine layer, and reset marks them all dead.
 * Each shot plays the fire animation and, 0.15 s into it, revives one dead bubble and aims it by
 * the plant's definitionId.
 */
using System.Collections.Generic;
using IndieEngine;
using Oozi.Model;
using Microsoft.Xna.Framework;

namespace Oozi
{
	public class MachineSpawnBubble : Machine
	{
	
		public AnimationDefinition idle, fire;	
	
		/// <summary>
		/// cooldown is the script interval; reset starts cooldownTime at cooldown minus timeOffset,
		/// so with an offset of 0.4 and a 1 s cooldown the first shot comes after 0.6 s.
		/// </summary>
		private float cooldown, timeOffset;
		public float cooldownTime;
		
		float bubbleSpeed;
		float bounceForce;
	
		List<MachineFlyingBubble> bubbles = new List<MachineFlyingBubble>();
		
		public MachineSpawnBubble(ModelGameObject gameObject) : base(gameObject)
		{

		}
	
		public override void LoadContentForMachine()
		{
			idle = loadAnimation("idle");
			fire = loadAnimation("fire");
			
			animation = idle;
			
			// This is read before the pool is built, because every bubble copies it.
			bounceForce = Utils.findFloatValue(script, "BOUNCE_FORCE", 1450);
			
			for(int i = 0; i < 7; ++i)
			{
				ModelGameObject newBubbleGameObject = new ModelGameObject();
				// Each bubble takes the next dynamic id: a count of 3 gives -20003 and leaves the
				// count at 4.
				newBubbleGameObject.id =  -(20000 + level.dynamicObjectCount++);
				newBubbleGameObject.definitionId = 882;
				newBubbleGameObject.world = gameObject.world + new Vector3(64, 18, 0);
				newBubbleGameObject.type = RegionType.Object;
				
				MachineFlyingBubble newBubble = new MachineFlyingBubble(newBubbleGameObject);
				newBubble.LoadContent(level);
				newBubble.dead = true;
				newBubble.bounceForce = bounceForce;
				
				level.machineLayer.add(newBubble);
				
				bubbles.Add(newBubble);
			}
			
			cooldown = Utils.findFloatValue(script, "COOLDOWN", 1.0f);
			timeOffset = Utils.findFloatValue(script, "TIME_OFFSET", 0);
			bubbleSpeed = Utils.findFloatValue(script, "BUBBLE_SPEED", 200);
			
			// reset uses cooldown and timeOffset, so it runs after they are read.
			reset();	
			earlyDraw = true;		
		}
		

		public override void Update(Microsoft.Xna.Framework.GameTime gameTime, float timeUnit)
		{
			base.Update(gameTime, timeUnit);
		
			cooldownTime -= timeUnit;
			if(cooldownTime < 0 && animation != fire && Level.Get.playingTime > 0)
			{			
				animation = fire;
				TheGame.Get.ParticleManager.TriggerParticle(gameObject.definitionId == 883 ? "W4_BubblePlant_01_Active" : gameObject.definitionId == 884 ? "W4_BubblePlant_02_Active" : "W4_BubblePlant_03_Active", WorldCenter);
				Level.Get.playSound("W4_BubblePlant_Active", WorldCenter);
			}			
			
			if(animation == fire && isAnimationFinished())
			{
				animation = idle;
			}
			
			if(animation == fire && animationTime > 0.15f)
			{
				// cooldownTime restarts on the loop's first pass before any bubble is checked, so
				// a shot with every bubble in flight still costs a full cooldown.
				if(cooldownTime < 0)
				{
					for(int i = 0; i < bubbles.Count; ++i)
					{		
						cooldownTime = cooldown;
						
						MachineFlyingBubble theBubble = bubbles[i];
						if(theBubble.dead == true)
						{
							theBubble.dead = false;
							
							Vector2 vector = Vector2.Zero;
							Vector2 offset = Vector2.Zero;
							// 883 fires up, 884 left and 885 right, each with its own offset, and
							// any other id keeps both at zero. With a speed of 200, id 884 gives a
							// moveDirection of (-200,0).
							if(gameObject.definitionId == 883)
							{
								vector = new Vector2(0,-1);
								offset = new Vector2(-2, 25);
							}
							if(gameObject.definitionId == 884)
							{
								vector = new Vector2(-1, 0);
								offset = new Vector2(-25, 14);
							}
							if(gameObject.definitionId == 885)
							{
								vector = new Vector2(1, 0);
								offset = new Vector2(25, 14);		
							}
							
							theBubble.moveDirection = vector * bubbleSpeed;
							theBubble.world = world + collisionBox.center - theBubble.collisionBox.center + offset.toVector3();
							
							theBubble.spawn();
							theBubble.Update(gameTime, timeUnit);
							// Each shot launches at most one bubble.
							return;
						}
					}
				}
			}	
		}
	
		public override void reset()
		{
			base.reset();
			
			foreach(MachineFlyingBubble theBubble in bubbles)
			{
				theBubble.dead = true;
			}
		
			animation = idle;
			cooldownTime = cooldown - timeOffset;
		}
		
	
	}
}
