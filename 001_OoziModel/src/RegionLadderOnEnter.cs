/*
 * When an object implementing IOnLadder enters, this passes the region to its onLadder. Any other
 * intruder is ignored, and loading and reset do nothing.
 */
namespace Oozi.Model
{
    public class RegionLadderOnEnter : Region, IOnEnter, ILoadContent, IReset
    {
        public void LoadContent(ILevel level)
        {
        }

        public void onEnter(IRegion intruder)
        {
            if (intruder is IOnLadder)
            {
                (intruder as IOnLadder).onLadder(this);
            }
        }

        public void reset()
        {
        }
    }
}
