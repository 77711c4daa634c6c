/*
 * Region that passes itself to any player entering it through regionHide; other intruders are
 * ignored.
 */
using System;

namespace Oozi.Model
{
    /// <summary>
    /// Regions: "HideRegion"
    /// </summary>
    [Serializable]
    public class RegionHide : Region, IOnEnter, ILoadContent, IReset
    {

        public void LoadContent(ILevel level)
        {
            
        }


        public void onEnter(IRegion intruder)
        {
            if (intruder is IPlayer)
            {
                (intruder as IPlayer).regionHide(this);
            }
        }

        public void reset()
        {
        }
    }
}
