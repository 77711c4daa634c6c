using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using ProjectMercury.Emitters;

namespace ProjectMercury.Renderers
{
    /// <summary>
    /// Base of the particle renderers. RenderEffect hands every emitter of an effect to
    /// RenderEmitter; prepareStep tells the subclass whether to build geometry (worker thread, no
    /// device calls) or to draw it.
    /// </summary>
    public abstract class Renderer : IDisposable
    {
        public virtual void LoadContent(ContentManager content)
        {
        }

        public abstract void RenderEmitter(Emitter emitter, ref Matrix matrix, bool prepareStep);

        public void RenderEffect(ParticleEffect effect, bool prepareStep)
        {
            Matrix matrix = Matrix.Identity;
            foreach (Emitter emitter in effect)
                RenderEmitter(emitter, ref matrix, prepareStep);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
