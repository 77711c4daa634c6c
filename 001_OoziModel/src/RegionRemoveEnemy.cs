/*
 * Region that passes itself to any enemy entering it through OnEnterRegionRemoveEnemy; other
 * intruders are ignored.
 */
using System;

namespace Oozi.Model
{
    /// <summary>
    /// Regions: "removeEnemyRegion"
    /// </summary>
    [Serializable]
    public class RegionRemoveEnemy : Region, IOnEnter, ILoadContent, IReset
    {
        public void LoadContent(ILevel level)
        {
            
        }


        public void onEnter(IRegion intruder)
        {
            if (intruder is IEnemy)
            {
                (intruder as IEnemy).OnEnterRegionRemoveEnemy(this);
            }
        }

        public void reset()
        {
        }
    }
}
