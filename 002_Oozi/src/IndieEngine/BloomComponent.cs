// Stand-in for the bloom post-process: no bloom shader exists in this project and MonoGame's effect
// compiler does not run here, so the scene is drawn through unchanged. It keeps the settings the
// game sets and creates/disposes its render targets when asked, as the real pass would.
using Microsoft.Xna.Framework.Graphics;

namespace IndieEngine
{
    public class BloomComponent
    {
        public class BloomSettings
        {
            public float BloomThreshold = 0.25f;
            public float BlurAmount = 4f;
            public float BloomIntensity = 1.25f;
            public float BaseIntensity = 1f;
            public float BloomSaturation = 1f;
            public float BaseSaturation = 1f;
        }

        public BloomSettings Settings = new BloomSettings();

        RenderTarget2D sceneTarget;
        RenderTarget2D halfTarget1;
        RenderTarget2D halfTarget2;

        public void CreateRenderTargets()
        {
            GraphicsDevice device = GraphicsModule.Get.GraphicsDevice;
            PresentationParameters parameters = device.PresentationParameters;
            int width = parameters.BackBufferWidth;
            int height = parameters.BackBufferHeight;
            sceneTarget = new RenderTarget2D(device, width, height, false, parameters.BackBufferFormat, parameters.DepthStencilFormat);
            halfTarget1 = new RenderTarget2D(device, width / 2, height / 2, false, parameters.BackBufferFormat, DepthFormat.None);
            halfTarget2 = new RenderTarget2D(device, width / 2, height / 2, false, parameters.BackBufferFormat, DepthFormat.None);
        }

        public void Dispose()
        {
            if (sceneTarget != null)
            {
                sceneTarget.Dispose();
                halfTarget1.Dispose();
                halfTarget2.Dispose();
                sceneTarget = halfTarget1 = halfTarget2 = null;
            }
        }
    }
}
