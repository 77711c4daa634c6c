/*
 * Contract for a platform object that exposes a two-dimensional translation other code can read
 * and set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Oozi.Model;

namespace Oozi
{
    public interface IMovingPlatform
    {
        Vector2 translation { get; set; }
    }
}
