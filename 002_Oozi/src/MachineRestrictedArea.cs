/*
 * Opens a linked door when the player crosses this zone in one direction. The door is looked up by
 * the script's DOOR id in the machine layer map during updates until one is found, and a zero id
 * leaves the zone inert. Definition 769 fires when the player's center is more than 50 left of the
 * zone's center, and 768 when it is more than 50 right.
 */
using Oozi.Model;
using IndieEngine;
using Microsoft.Xna.Framework;

namespace Oozi
{
    public class MachineRestrictedArea : Machine
    {
        public AnimationDefinition idle;
        private MachineDoor door;
        private int doorID;
        public override void LoadContentForMachine()
        {
            idle = loadAnimation("idle");
            animation = idle;
            doorID = (int)Utils.findFloatValue(script, "DOOR", 0);
            reset();
        }

        public MachineRestrictedArea(ModelGameObject gameObject)
            : base(gameObject)
        {
        }
        public override void Update(Microsoft.Xna.Framework.GameTime gameTime, float timeUnit)
        {
            base.Update(gameTime, timeUnit);
            if (door == null && doorID!=0)
            {
                // The looked-up machine is cast to MachineDoor.
                door = (MachineDoor)level.machineLayer.map[doorID];
            }
            if (isCollisionWithPlayer() && door != null)
            {
                // && binds tighter than ||, so each definition id is paired with its own side
                // test.
                if (gameObject.definitionId == 769 && level.player.WorldCenter.X < WorldCenter.X - 50
                    || gameObject.definitionId == 768 && level.player.WorldCenter.X > WorldCenter.X + 50)
                {
                    // The reset particle plays only when the door was closed; Open is called
                    // either way.
                    if (!door.IsOpen())
                    {
                        TheGame.Get.ParticleManager.TriggerParticle("restrictedAreaReset", world + new Microsoft.Xna.Framework.Vector3(50, 208, 0));
                    }
                    door.Open();
                }
            }
        }

		public override void reset() 
		{
			base.reset();
		}
    }
}
