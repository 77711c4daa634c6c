using System.Collections.ObjectModel;
using System.Threading.Tasks;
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
        /// Advances the emitters of drawLayer in every effect; multithreaded spreads the effects
        /// over the thread pool.
        /// </summary>
        public virtual void Update(float deltaSeconds, bool multithreaded, int drawLayer)
        {
            if (multithreaded)
                Parallel.ForEach(this, effect => effect.Update(deltaSeconds, drawLayer));
            else
                foreach (ParticleEffect effect in this)
                    effect.Update(deltaSeconds, drawLayer);
        }
    }
}
