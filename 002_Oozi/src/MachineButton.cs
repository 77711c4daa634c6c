/*
 * A button that opens a linked MachineDoor. The door is looked up in the machine layer by the
 * script's DOOR id, which defaults to 0. While the player overlaps an idle button, an action
 * marker is shown. Pressing the special action input stops the player, aims the player's
 * press-button action beside the button and plays the press transition with active queued next.
 * Whenever the button is active it calls Open on the door each update, and a door that is already
 * open makes an idle button active.
 */
using Microsoft.Xna.Framework;
using Oozi.Model;
using IndieEngine;

namespace Oozi
{
	public class MachineButton: Machine
    {
        public AnimationDefinition idle;
        public AnimationDefinition idleToActive;
        public AnimationDefinition active;

        MachineDoor door;
        int doorID;

        bool wasParticlePlayed;

		public override void LoadContentForMachine()
        {
            idle = loadAnimation("idle");
            idleToActive = loadAnimation("Idle_To_Action");
            // The press transition is marked as looping.
            idleToActive.isLooped = true;
            active = loadAnimation("Action");
            animation = idle;
			doorID = (int)Utils.findFloatValue(script, "DOOR", 0);

			this.earlyDraw = true;
            reset();
        }

		public MachineButton(ModelGameObject gameObject)
            : base(gameObject)
        {
        }

		public override void Update(GameTime gameTime, float timeUnit)
        {
			base.Update(gameTime, timeUnit);

			// The lookup is repeated on every update while the door is still null, and the cast
			// requires the mapped machine to be a MachineDoor.
			if (door == null)
			{
				door = (MachineDoor)level.machineLayer.map[doorID];
			}
			if (animation == idle && door != null && door.IsOpen())
			{
				animation = active;
			}
			if (isCollisionWithPlayer() && animation == idle)
			{
				level.actionButtonMarker.markerActive = true;
				level.actionButtonMarker.show(WorldCenter + new Vector3(-49, -135, 0));
                if (IndieEngine.InputModule.Get.MainController.getBool(TheGame.ActionSpecial, true))
				{
					level.player.DisableMovement = true;
                    level.player.velocity = Vector2.Zero;
                    
					animation = idleToActive;
					nextAnimation = active;
					// The target is the button centre minus the player's box centre, shifted 20
					// toward the player's side. For example, with centre 500, box centre 30 and
					// facing left, it is 450.
					level.player.playerPressButton.targetX = this.WorldCenter.X - level.player.collisionBox.center.X - (level.player.direction == Direction.Left ? 20 : -20);
					level.player.playerPressButton.execute(level.player.getPlayerState());
                    wasParticlePlayed = false;
				}
            }
            if (animation == active)
            {
                door.Open();
            }

            // 0.2 time units into the press, the sound and a particle play once; wasParticlePlayed
            // is cleared on each new press. Ids 1262 to 1264 each pick a particle, and other ids
            // get the sound only.
            if (animation == idleToActive && animationTime>0.2f && !wasParticlePlayed)
            {
                wasParticlePlayed = true;
                Level.Get.playSound("W3_Button", WorldCenter);
                if (gameObject.definitionId == 1262)
                {
                    TheGame.Get.ParticleManager.TriggerParticle("button01Pressed", WorldCenter);
                }
                if (gameObject.definitionId == 1263)
                {
                    TheGame.Get.ParticleManager.TriggerParticle("button02Pressed", WorldCenter);
                }
                if (gameObject.definitionId == 1264)
                {
                    TheGame.Get.ParticleManager.TriggerParticle("button03Pressed", WorldCenter);
                }
                
            }
        }

        public override void reset()
		{
			base.reset();
			// reset returns the button to idle but keeps the door reference.
			animation = idle;
        }
    }
}
