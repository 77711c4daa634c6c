/*
 * Damages any intruder that implements IMakeDamage, player or not; it reads no script and keeps no
 * state.
 */
namespace Oozi.Model
{
    public class RegionDemageOnEnter : Region, IOnEnter, ILoadContent, IReset
    {

        public void LoadContent(ILevel level)
        {

        }

        public void onEnter(IRegion intruder)
        {
            if (intruder is IMakeDamage)
            {
                (intruder as IMakeDamage).makeDamage();
            }
        }

        public void reset()
        {

        }
    }
}
