/*
 * Fires its script's triggers and switches when stomped, can bounce the stomper, then marks itself
 * dead until reset. The TRIGGER entries are parsed the same way as in the on-enter trigger region.
 */
using System;

namespace Oozi.Model
{
    public class RegionTriggerOnStomp : Region, IOnEnter, ILoadContent, IReset
    {
        private ILevel level;
        public bool bounce;
        private Action onEnterActions;
        private Reset resetActions;

        public RegionTriggerOnStomp()
        {
        }

        public RegionTriggerOnStomp(bool bounce)
        {
            this.bounce = bounce;
        }

        public void LoadContent(ILevel level)
        {
            this.level = level;
            // Forced to Solid here, whatever collision type the region had before loading.
            collisionType = CollisionType.Solid;
            String[] actions = Utils.findAction(this.script, ScriptCommands.TRIGGER);
            foreach (String action in actions)
            {
                if (!action.Contains(@"["))
                {
                    ITrigger trigger = level.findTrigger(int.Parse(action));
                    onEnterActions += trigger.execute;
                    resetActions += trigger.reset;
                }
                else
                {
                    String[] name = action.Replace("]", "").Split('[');
                    ISwitch theSwitch = level.findSwitch(int.Parse(name[0]));

                    if (name[1].Contains("ON"))
                    {
                        onEnterActions += theSwitch.on;
                    }
                    else
                    {
                        onEnterActions += theSwitch.off;
                    }
                    resetActions += theSwitch.reset;
                }
            }
        }

        public void onEnter(IRegion intruder)
        {
            // Only intruders that implement IStomping and report stomping count; any other entry
            // does nothing.
            if (intruder is IStomping && (intruder as IStomping).isStomping())
            {
                onEnterActions(this, intruder);
                // bounce is set only by the constructor and defaults to false; 850 is the force
                // passed to makeBounce.
                if (this.bounce && intruder is IMakeBounce)
                {
                    (intruder as IMakeBounce).makeBounce(850);
                }
                this.dead = true;
            }
        }

        /// <summary>
        /// Restores the linked triggers and switches first, then revives the region so it can be
        /// stomped again.
        /// </summary>
        public override void reset()
        {
            resetActions();
            this.dead = false;
        }
    }
}
