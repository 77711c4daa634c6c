using Microsoft.Xna.Framework;

namespace ProjectMercury
{
    /// <summary>
    /// One live particle. Age runs from 0 at release to 1 at the end of the emitter's Term.
    /// </summary>
    public struct Particle
    {
        public Vector2 Position;
        public Vector2 Velocity;
        /// <summary>Half the edge length of the drawn quad, in world units.</summary>
        public float Scale;
        /// <summary>Radians.</summary>
        public float Rotation;
        /// <summary>RGBA, each 0..1.</summary>
        public Vector4 Colour;
        public float Age;
    }
}
