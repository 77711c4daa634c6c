/*
 * Two parameterless callback delegate types and a four-value State enum.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace Oozi
{
    public delegate void NextAction();
    delegate void KeyAction();
    enum State { Idle, Move, Fall, Hit };
}
