/*
 * Runs a hanging box that, once triggered, plays a let-go animation and is replaced by a separate
 * MachineBox object. The box is created while loading, added to the machine layer and kept dead.
 * In update, the hanger kills itself and revives the box when the let-go animation ends, or at
 * once if the script marks it as on water. A region trigger or an execute call starts the let-go.
 */
using System;

using Oozi.Model;

namespace Oozi
{
    public class MachineHangBox : Machine
    {
        private AnimationDefinition hang;
        private AnimationDefinition hangToLet;

        private bool isOnWater;
        private MachineBox box;

        public MachineHangBox(ModelGameObject gameObject)
            : base(gameObject)
        {
        }

        public override void LoadContentForMachine()
        {
            hang = loadAnimation("Idle");
            hangToLet = loadAnimation("Idle_to_Let");

            animation = hang;

            // The companion box gets a negative id made from this object's id (for example, 42
            // gives -10042). It starts at a fixed offset from the hanger.
            ModelGameObject gameObject = new ModelGameObject
            {
                id = -(10000 + this.gameObject.id),
                definitionId = 868,
                world = this.gameObject.world + new Microsoft.Xna.Framework.Vector3(64f, 18f, 0f),
                size = new Microsoft.Xna.Framework.Vector3[]
                {
                    new Microsoft.Xna.Framework.Vector3(32f, 100f, 0f),
                    new Microsoft.Xna.Framework.Vector3(147f, 215f, 0f)
                },
                type = RegionType.Object
            };

            box = new MachineBox(gameObject);
            box.LoadContent(level);
            // The box starts dead so it stays hidden and inactive until the hanger lets go.
            box.dead = true;

            level.machineLayer.add(box);

            // IS_ON_WATER counts only when its first argument is "true", in any letter case.
            string[] strIsOnWater = Utils.findAction(script, "IS_ON_WATER");
            if (strIsOnWater!=null && strIsOnWater[0].Equals("true", StringComparison.InvariantCultureIgnoreCase))//check is on water
            {
                isOnWater = true;
            }
        }

        public override void UpdateForMachine()
        {
            // && binds tighter than ||, so a box on water is released on the first update, without
            // waiting for the animation.
            if (animation == hangToLet && isAnimationEnd()||isOnWater)
            {
                dead = true;
                box.dead = false;

                TheGame.Get.ParticleManager.TriggerParticle("boxStart", world + collisionBox.center +
                    new Microsoft.Xna.Framework.Vector3(0f, -10f, 0f));
            }
        }

        public override void handleRegionTrigger(IRegion region)
        {
            // Both entry points start the let-go only once. Calling again while it plays does not
            // restart it.
            if (animation != hangToLet)
            {
                animation = hangToLet;
            }
        }

        public override void execute(IRegion source, IRegion executedBy)
        {
            if (animation != hangToLet)
            {
                animation = hangToLet;
            }
        }

        public override void reset()
        {
            base.reset();

            animation = hang;
            // The companion box is reset along with the hanger.
            box.reset();
        }
    }
}
