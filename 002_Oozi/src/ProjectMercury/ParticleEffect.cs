using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ProjectMercury.Emitters;

namespace ProjectMercury
{
    /// <summary>
    /// A named group of emitters, loaded with Content.Load&lt;ParticleEffect&gt; from XML built
    /// by XmlImporter + PassThroughProcessor, then Initialise and LoadContent before use.
    /// </summary>
    public class ParticleEffect : IEnumerable<Emitter>
    {
        public string Name { get; set; }

        public List<Emitter> Emitters { get; set; } = new List<Emitter>();

        public Emitter this[int index]
        {
            get { return Emitters[index]; }
        }

        [ContentSerializerIgnore]
        public int ActiveParticlesCount
        {
            get
            {
                int count = 0;
                foreach (Emitter emitter in Emitters)
                    count += emitter.ActiveParticlesCount;
                return count;
            }
        }

        public void Initialise()
        {
            foreach (Emitter emitter in Emitters)
                emitter.Initialise();
        }

        /// <summary>
        /// Loads each emitter's texture; call on the thread that owns the GraphicsDevice.
        /// </summary>
        public void LoadContent(ContentManager content)
        {
            foreach (Emitter emitter in Emitters)
                emitter.ParticleTexture = content.Load<Texture2D>(emitter.ParticleTextureAssetName);
        }

        public void Trigger(Vector2 position)
        {
            foreach (Emitter emitter in Emitters)
                emitter.Trigger(position);
        }

        /// <summary>
        /// Advances the emitters drawn in drawLayer. Touches no graphics resource, so it may run
        /// on a worker thread.
        /// </summary>
        public void Update(float deltaSeconds, int drawLayer)
        {
            foreach (Emitter emitter in Emitters)
                if (emitter.DrawLayer == drawLayer)
                    emitter.Update(deltaSeconds);
        }

        public void Terminate()
        {
            foreach (Emitter emitter in Emitters)
                emitter.Terminate();
        }

        public IEnumerator<Emitter> GetEnumerator()
        {
            return Emitters.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
