// Stand-in for the screen distortion pass: no distortion shader exists in this project and
// MonoGame's effect compiler does not run here, so the scene is drawn through unchanged. It keeps
// the settings the game sets, creates/disposes its render target when asked, and still calls its
// Distorter's Draw() where the distortion map would be drawn, so the Distortion particle layer is
// drawn.
using Microsoft.Xna.Framework.Graphics;

namespace IndieEngine
{
    public class DistortionComponent
    {
        public enum DistortionTechnique
        {
            twirl
        }

        public static float distortionTime;
        public static float screenOffset;
        public static float timeFactor;

        RenderTarget2D distortionMap;

        public Distorter Distorter { get; set; }

        public void CreateRenderTargets()
        {
            GraphicsDevice device = GraphicsModule.Get.GraphicsDevice;
            PresentationParameters parameters = device.PresentationParameters;
            distortionMap = new RenderTarget2D(device, parameters.BackBufferWidth, parameters.BackBufferHeight, false, SurfaceFormat.Color, parameters.DepthStencilFormat);
        }

        public void Dispose()
        {
            if (distortionMap != null)
            {
                distortionMap.Dispose();
                distortionMap = null;
            }
        }

        internal void Draw()
        {
            if (Distorter != null)
            {
                Distorter.Draw();
            }
        }
    }

    /// <summary>
    /// Draws what distorts the screen; the game overrides Draw.
    /// </summary>
    public class Distorter
    {
        public DistortionComponent.DistortionTechnique Technique;
        public float DistortionScale = 1f;
        public bool DistortionBlur;

        public virtual void Draw()
        {
        }
    }
}
