/*
 * In the plain mode, any non-null object that enters is told EnterWater. If the script holds the
 * exact text "VOLTAGE;", only players react, through enterElectricity with this region. The mode
 * is set in LoadContent, so that call must come before any entries are handled.
 */
namespace Oozi.Model
{
    public class RegionWater : Region, IOnEnter, ILoadContent, IReset
    {
        private bool isElectricity = false;

        public void LoadContent(ILevel level)
        {
            if (script != null && script.Contains("VOLTAGE;"))
            {
                isElectricity = true;
            }
        }

        public void onEnter(IRegion intruder)
        {
            if (!isElectricity)
            {
                if (intruder != null)
                {
                    intruder.EnterWater();
                }
            }
            else
            {
                if (intruder is IPlayer)
                {
                    (intruder as IPlayer).enterElectricity(this);
                }
            }
        }

        public void reset()
        {
        }
    }
}
