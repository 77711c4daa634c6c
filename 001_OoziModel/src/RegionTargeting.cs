/*
 * Turns the player's targeting mode on or off when the player enters.
 */
namespace Oozi.Model
{
    public class RegionTargeting : Region, IOnEnter, ILoadContent, IReset
    {
        private bool isOn;

        public void LoadContent(ILevel level)
        {
            // Only the exact text "TARGETING_ZONE=ON;" enables it; with any other script, entering
            // turns targeting off.
            if (this.script != null && this.script.Contains("TARGETING_ZONE=ON;"))
            {
                this.isOn = true;
            }
        }

        public void onEnter(IRegion intruder)
        {
            if (intruder is IPlayer)
            {
                (intruder as IPlayer).targetingRegion(isOn);
            }
        }

        public void reset()
        {
        }
    }
}
