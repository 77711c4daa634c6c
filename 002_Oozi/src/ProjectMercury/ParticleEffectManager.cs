using System.Collections.ObjectModel;
using ProjectMercury.Renderers;

namespace ProjectMercury
{
    /// <summary>
    /// The list of effects a game updates and hands to its renderer.
    /// </summary>
    public class ParticleEffectManager : Collection<ParticleEffect>
    {
        public ParticleEffectManager(Renderer renderer)
        {
            Renderer = renderer;
        }

        public Renderer Renderer { get; private set; }

        /// <summary>
        /// The layer drawn after the menus (OoziParticleManager.DrawLayer.AfterMenu).
        /// </summary>
        public int PlayerStateAfterHead
        {
            get { return 7; }
        }

        /// <summary>
        /// Advances the emitters of drawLayer in every effect. The game overrides it and always
        /// passes multithreaded false, so the effects are updated one after another.
        /// </summary>
        public virtual void Update(float deltaSeconds, bool multithreaded, int drawLayer)
        {
            foreach (ParticleEffect effect in this)
                effect.Update(deltaSeconds, drawLayer);
        }
    }
}
