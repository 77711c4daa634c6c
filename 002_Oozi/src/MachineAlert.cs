/*
 * Alarm light tied to a door: while the door named by the DOOR script value is closed, it shows
 * the Alert animation and plays a looping alarm, and it returns to idle when the door opens.
 */
using Oozi.Model;

namespace Oozi
{
	public class MachineAlert : Machine
	{
		public AnimationDefinition idle;
		public AnimationDefinition idleToActive;
		public AnimationDefinition active;
		public AnimationDefinition activeToIdle;
		
		Region collision;
		
		public bool startOpen = false;
		
		MachineDoor door;
		int doorID;

		public override void LoadContentForMachine ()
		{
			idle = loadAnimation("idle");
			active = loadAnimation("Alert");
			animation = idle;
			
			// 0 means no door, and the machine then stays idle.
			doorID = (int)Utils.findFloatValue(script, "DOOR", 0);  
			
			reset();			
		}
		
		public MachineAlert(Oozi.Model.ModelGameObject gameObject) : base(gameObject)
		{
		}
		
		public override void UpdateForMachine()
		{
			base.UpdateForMachine ();
			
			// Resolved on the first update from the machine layer's id map; the id must name a
			// MachineDoor for the cast to succeed.
			if (door == null && doorID != 0)
			{
				door = (MachineDoor)level.machineLayer.map[doorID];
			}
			if (door != null)
			{
				// The particle fires only on the frame the light leaves idle, since the branch
				// below switches to active in the same update.
				if (animation == idle && door.IsOpen() == false)
				{
					Oozi.TheGame.Get.ParticleManager.TriggerParticle("alertLightStart", world + new Microsoft.Xna.Framework.Vector3(50, 65, 0));
				}
				
				if (door.IsOpen())
				{
					animation = idle;
				}
				else
				{
					animation = active;
					Level.Get.playContinuousSound("Alarm_Idle", WorldCenter);
				}
			}
		}

		public override void reset ()
		{
			base.reset ();			
			animation = idle;
		}
	}
}
