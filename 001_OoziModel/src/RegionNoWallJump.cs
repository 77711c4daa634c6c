/*
 * Sets noWallJump on any player that enters. Nothing in this class clears the flag, and
 * LoadContent and reset are empty.
 */
namespace Oozi.Model
{
    public class RegionNoWallJump : Region, IOnEnter, ILoadContent, IReset
    {
        public void LoadContent(ILevel level)
        {
        }

        public void onEnter(IRegion intruder)
        {
            if (intruder is IPlayer)
            {
                (intruder as IPlayer).noWallJump = true;
            }
        }

        public void reset()
        {
        }
    }
}
