using Microsoft.Xna.Framework;

namespace ProjectMercury.Modifiers
{
    /// <summary>
    /// Changes a live particle each update; Age (0..1) drives the over-life modifiers.
    /// </summary>
    public abstract class Modifier
    {
        public abstract void Process(float deltaSeconds, ref Particle particle);
    }

    /// <summary>Fades opacity from Initial at release to Ultimate at the end of life.</summary>
    public class OpacityModifier : Modifier
    {
        public float Initial { get; set; }
        public float Ultimate { get; set; }

        public override void Process(float deltaSeconds, ref Particle particle)
        {
            particle.Colour.W = MathHelper.Lerp(Initial, Ultimate, particle.Age);
        }
    }

    /// <summary>Blends the RGB colour from Initial to Ultimate over life.</summary>
    public class ColourModifier : Modifier
    {
        public Vector3 Initial { get; set; }
        public Vector3 Ultimate { get; set; }

        public override void Process(float deltaSeconds, ref Particle particle)
        {
            Vector3 colour = Vector3.Lerp(Initial, Ultimate, particle.Age);
            particle.Colour = new Vector4(colour, particle.Colour.W);
        }
    }

    /// <summary>Scales from Initial to Ultimate over life.</summary>
    public class ScaleModifier : Modifier
    {
        public float Initial { get; set; }
        public float Ultimate { get; set; }

        public override void Process(float deltaSeconds, ref Particle particle)
        {
            particle.Scale = MathHelper.Lerp(Initial, Ultimate, particle.Age);
        }
    }

    /// <summary>Accelerates particles by Gravity (world units per second squared).</summary>
    public class LinearGravityModifier : Modifier
    {
        public Vector2 Gravity { get; set; }

        public override void Process(float deltaSeconds, ref Particle particle)
        {
            particle.Velocity += Gravity * deltaSeconds;
        }
    }
}
