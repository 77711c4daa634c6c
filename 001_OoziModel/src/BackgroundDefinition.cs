/*
 * Background settings held as arrays of speed, repeat, size, position, file names and untyped
 * loaded images.
 */
using System;
using Microsoft.Xna.Framework;

namespace Oozi.Model
{
    public class BackgroundDefinition
    {
        public Vector2[] speed;
        public Vector2[] repeat;
        public Vector2[] size;
        public Vector2[] position;
        public String[] fname;

        public object[] image;
    }
}
