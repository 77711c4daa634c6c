using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ProjectMercury.Modifiers;

namespace ProjectMercury.Emitters
{
    public enum EmitterBlendMode { Alpha, Additive }

    /// <summary>
    /// Releases ReleaseQuantity particles per Trigger; each lives Term seconds, moves with its
    /// release velocity and is changed over its life by the Modifiers. Live particles are kept
    /// packed at the start of Particles.
    /// </summary>
    public class Emitter
    {
        public string Name { get; set; }
        public string ParticleTextureAssetName { get; set; }
        public EmitterBlendMode BlendMode { get; set; }
        /// <summary>Most particles alive at once; further releases are dropped.</summary>
        public int Budget { get; set; }
        /// <summary>Lifetime of a particle, in seconds.</summary>
        public float Term { get; set; }
        public int ReleaseQuantity { get; set; }
        /// <summary>World units per second.</summary>
        public FloatRange ReleaseSpeed { get; set; }
        /// <summary>Direction of travel, in radians (0 is +X).</summary>
        public FloatRange ReleaseAngle { get; set; }
        public FloatRange ReleaseScale { get; set; }
        public FloatRange ReleaseRotation { get; set; }
        public Vector3 ReleaseColour { get; set; }
        public float ReleaseOpacity { get; set; }
        public List<Modifier> Modifiers { get; set; } = new List<Modifier>();

        [ContentSerializerIgnore]
        public int DrawLayer { get; set; }

        [ContentSerializerIgnore]
        public Texture2D ParticleTexture { get; set; }

        [ContentSerializerIgnore]
        public Particle[] Particles { get; private set; }

        [ContentSerializerIgnore]
        public int ActiveParticlesCount { get; private set; }

        private readonly Random random = new Random();

        public void Initialise()
        {
            Particles = new Particle[Budget];
            ActiveParticlesCount = 0;
        }

        public void Trigger(Vector2 position)
        {
            for (int i = 0; i < ReleaseQuantity && ActiveParticlesCount < Particles.Length; i++)
            {
                float angle = ReleaseAngle.Sample(random);
                Particle particle = new Particle();
                particle.Position = position;
                particle.Velocity = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * ReleaseSpeed.Sample(random);
                particle.Scale = ReleaseScale.Sample(random);
                particle.Rotation = ReleaseRotation.Sample(random);
                particle.Colour = new Vector4(ReleaseColour, ReleaseOpacity);
                Particles[ActiveParticlesCount++] = particle;
            }
        }

        /// <summary>
        /// Ages, moves and modifies the live particles and drops those past their Term.
        /// </summary>
        public void Update(float deltaSeconds)
        {
            int live = 0;
            for (int i = 0; i < ActiveParticlesCount; i++)
            {
                Particle particle = Particles[i];
                particle.Age += deltaSeconds / Term;
                if (particle.Age >= 1f)
                    continue;
                particle.Position += particle.Velocity * deltaSeconds;
                foreach (Modifier modifier in Modifiers)
                    modifier.Process(deltaSeconds, ref particle);
                Particles[live++] = particle;
            }
            ActiveParticlesCount = live;
        }

        public void Terminate()
        {
            ActiveParticlesCount = 0;
        }
    }
}
