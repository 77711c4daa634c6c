using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace IndieEngine
{
    public static class RenderTools
    {
        /// <summary>
        /// A 1x1 white texture, made when the graphics device is created.
        /// </summary>
        public static Texture2D WhiteSquareTexture;

        /// <summary>
        /// The world point on the z = 0 plane seen at the given screen pixel.
        /// </summary>
        public static Vector3 screenToWorld(Vector2 screen, Matrix projection, Matrix view, GraphicsDevice device)
        {
            Vector3 near = device.Viewport.Unproject(new Vector3(screen, 0), projection, view, Matrix.Identity);
            Vector3 far = device.Viewport.Unproject(new Vector3(screen, 1), projection, view, Matrix.Identity);
            if (far.Z == near.Z)
            {
                return new Vector3(near.X, near.Y, 0);
            }
            return near + (far - near) * (-near.Z / (far.Z - near.Z));
        }
    }
}
