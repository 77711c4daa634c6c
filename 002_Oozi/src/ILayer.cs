/*
 * A layer contract: a name plus load, per-frame update and draw steps.
 */
using System;
using Microsoft.Xna.Framework;

namespace Oozi
{
    public interface ILayer
    {
        String name { get; }
        void LoadContent();
        void Update(GameTime gameTime);
        void Draw(GameTime gameTime);
    }
}
