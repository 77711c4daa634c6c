/*
 * Runs the triggers and switches named in its script when the player enters, and resets them when
 * the region resets. LoadContent turns each TRIGGER entry into a delegate on two multicast chains,
 * which run in script order.
 */
using System;

namespace Oozi.Model
{
    public class RegionTriggerOnEnter : Region, IOnEnter, ILoadContent, IReset
    {
        private Action onEnterActions;
        private Reset resetActions;

        public void LoadContent(ILevel level)
        {
            String[] actions = Utils.findAction(this.script, ScriptCommands.TRIGGER);
            foreach (String action in actions)
            {
                // Example: "7" binds trigger 7's execute; "4[ON]" becomes "4[ON", splits into "4"
                // and "ON", and binds switch 4's on. Any bracket text without ON binds off.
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
            if (intruder is IPlayer)
            {
                onEnterActions(this, intruder);
            }
        }

        public void reset()
        {
            resetActions();
        }
    }
}
