/*
 * Sets the player's slippery-area flag on entry; nothing here clears it, and non-player intruders
 * are ignored.
 */
namespace Oozi.Model
{
    public class RegionSlippery : Region, IOnEnter, ILoadContent, IReset
    {
        public void LoadContent(ILevel level)
        {
        }

        public void onEnter(IRegion intruder)
        {
            if (intruder is IPlayer)
            {
                (intruder as IPlayer).isSlipperyArea = true;
            }
        }

        public void reset()
        {
        }
    }
}
