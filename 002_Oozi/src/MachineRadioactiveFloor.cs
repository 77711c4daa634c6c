/*
 * Emits an idle particle at the floor's center on every update; definitions 977 and 978 use one
 * effect, and every other definition uses another.
 */
using Microsoft.Xna.Framework;
using Oozi.Model;



namespace Oozi
{
	public class MachineRadioactiveFloor : Machine {
		public MachineRadioactiveFloor(ModelGameObject gameObject) : base(gameObject){}

		public override void UpdateForMachine ()
		{
			base.UpdateForMachine();
            if(gameObject.definitionId == 977 || gameObject.definitionId == 978)
			    TheGame.Get.ParticleManager.TriggerParticle("radioactivePoolIdle",WorldCenter);
            else
                TheGame.Get.ParticleManager.TriggerParticle("radioactivePool02Idle", WorldCenter);
		}
	}
}
