/*
 * Contract for objects that draw themselves each frame, given the game time.
 */
using Microsoft.Xna.Framework;

namespace Oozi.Model
{
    public interface IDraw
    {
        void Draw(GameTime gameTime);
    }
}
