using Microsoft.Xna.Framework;

namespace Oozi
{
    /// <summary>
    /// Sekwencja skoku.
    /// Interfejs definiuje metody potrzebne do wyliczenia trajektorii ruchu skoku i spadku.
    /// </summary>
    public interface JumpSequence
    {
        /// <summary>
        /// Sets up the rising part of the jump path.
        /// </summary>
        void initJump();
        void initFall();
    }
}
