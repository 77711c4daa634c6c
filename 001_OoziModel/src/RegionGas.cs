/*
 * Gas trigger that passes its on state and speed to any player entering it; both are read from its
 * script when content loads.
 */
using System;
using System.Linq;

namespace Oozi.Model
{
    /// <summary>
    /// Regions: "GasRegion"
    /// 
    /// Scripting: "GAS=ON"
    /// </summary>
    [Serializable]
    public class RegionGas : Region, IOnEnter, ILoadContent, IReset
    {
        private Boolean isOn = false;
        private float speed;

        public void LoadContent(ILevel level)
        {
            // Only the exact text "GAS=ON;", semicolon included, switches it on; a null script
            // leaves it off.
            if (script != null && script.Contains("GAS=ON;"))
            {
                isOn = true;
            }
            // SPEED falls back to 1.0 when the script gives none.
            this.speed = Utils.findFloatValue(script, "SPEED", 1.0f);
        }


        public void onEnter(IRegion intruder)
        {
            if (intruder is IPlayer)
            {
                (intruder as IPlayer).regionGas(isOn,speed);
            }
        }

        public void reset()
        {
        }
    }
}
