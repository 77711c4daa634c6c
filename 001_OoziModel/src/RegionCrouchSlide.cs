/*
 * Sets the player's crouch-slide flag on entry; nothing here clears it, and non-player intruders
 * are ignored.
 */
namespace Oozi.Model
{
    public class RegionCrouchSlide : Region, IOnEnter, ILoadContent, IReset
    {

        public void LoadContent(ILevel level)
        {
        }

        public void onEnter(IRegion intruder)
        {
            if (intruder is IPlayer)
            {
                (intruder as IPlayer).isCrouchSlideArea = true;
            }
        }

        public void reset()
        {
        }
    }
}
