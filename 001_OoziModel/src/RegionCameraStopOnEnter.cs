/*
 * When a player enters, this calls the level's makeCameraStopX. LoadContent must run first,
 * because it supplies the level that onEnter uses.
 */
namespace Oozi.Model
{
    public class RegionCameraStopOnEnter : Region, IOnEnter, ILoadContent, IReset
    {
        private ILevel level;

        public void LoadContent(ILevel level)
        {
            this.level = level;
        }

        public void onEnter(IRegion intruder)
        {
            if (intruder is IPlayer)
            {
                level.makeCameraStopX();
            }
        }

        public void reset()
        {
        }
    }
}
