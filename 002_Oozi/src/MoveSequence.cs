using Microsoft.Xna.Framework;

namespace Oozi
{
    /// <summary>
    /// Sekwencja ruchu.
    /// Interfejs definiuje metody potrzebne do wyliczenia trajektorii ruchu.
    /// </summary>
    public interface MoveSequence
    {
        /// <summary>
        /// Sets up the movement path.
        /// </summary>
        void initMove();
    }
}
