/*
 * Pushes the player with a fixed force when entered. Both components come from the script's X and
 * Y values in LoadContent and default to 0.
 */
using Microsoft.Xna.Framework;

namespace Oozi.Model
{
    public class RegionForce : Region, IOnEnter, ILoadContent, IReset
    {
        private Vector2 force;

        public void LoadContent(ILevel level)
        {
            force.X = Utils.findFloatValue(this.script, "X", 0);
            force.Y = Utils.findFloatValue(this.script, "Y", 0);
        }

        public void onEnter(IRegion intruder)
        {
            if (intruder is IPlayer)
            {
                (intruder as IPlayer).regionForce(this.force);
            }
        }

        public void reset()
        {
        }
    }
}
