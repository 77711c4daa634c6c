using Oozi.Model;

namespace Oozi
{
    /// <summary>
    /// Plant that grows one fruit at a time: COOLDOWN seconds after its fruit is gone (exploded,
    /// eaten or reset) a new one shows and drops from it.
    /// </summary>
    public class MachineFruitPlant : Machine
    {
        /// <summary>
        /// Definition of the fruit (MachineFruit); no map object uses this id, it is only grown here.
        /// </summary>
        private const int FruitDefinitionId = 1334;

        private MachineFruit fruit;
        private float cooldown;
        private float time;

        public MachineFruitPlant(ModelGameObject gameObject)
            : base(gameObject)
        {
        }

        public override void LoadContentForMachine()
        {
            base.LoadContentForMachine();
            fruit = MachineFruit.CreateFruit(level, gameObject, FruitDefinitionId);
            cooldown = Utils.findFloatValue(script, "COOLDOWN", 1.5f);
            reset();
        }

        public override void UpdateForMachine()
        {
            if (fruit.stage != MachineCarriedItem.Stage.Dead)
            {
                return;
            }
            time -= timeUnit;
            if (time < 0)
            {
                time = cooldown;
                // reset puts the fruit back at its start on the plant with a fresh timer.
                fruit.reset();
                fruit.dead = false;
                fruit.stage = MachineCarriedItem.Stage.Falling;
                TheGame.Get.ParticleManager.TriggerParticle("W4_Fruit_Show", fruit.WorldCenter);
            }
        }

        public override void reset()
        {
            base.reset();
            time = 0;
        }
    }
}
