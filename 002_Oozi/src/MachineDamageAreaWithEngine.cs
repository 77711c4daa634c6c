/*
 * A machine that loads only an Idle animation and, while it has a sequence engine, advances that
 * engine by the frame's timeUnit after the base machine update. The public movement properties
 * match those of machines that create a SequenceEngine in their load step.
 */
using Oozi.Model;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using IndieEngine;


namespace Oozi
{
    public class MachineDamageAreaWithEngine : Machine, ISequence
    {
        private AnimationDefinition idle;

        //WORLD 3
        private SequenceEngine engine;
        public float forceJump { get; set; }
        public float forceGravity { get; set; }
        public float MOVE_SPEED { get; set; }
        public Vector2 translation { get; set; }

        public MachineDamageAreaWithEngine(ModelGameObject gameObject)
            : base(gameObject)
        {
        }

        public override void LoadContentForMachine()
        {
            base.LoadContentForMachine();
            this.idle = loadAnimation("Idle");
        }

        public override void UpdateForMachine()
        {
            base.UpdateForMachine();
            // When engine is null, only the base update runs.
            if (engine != null)
            {
                engine.update(timeUnit);
            }
        }
    }
}
