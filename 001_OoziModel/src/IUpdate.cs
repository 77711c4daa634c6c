/*
 * Per-frame update with game time and a time step that spawners add to their timers.
 */
using Microsoft.Xna.Framework;

namespace Oozi.Model
{
    public interface IUpdate
    {
        void Update(GameTime gameTime, float timeUnit);
    }
}
