/*
 * Builds a fixed 3D perspective camera looking straight at the z=0 plane, centred on the viewport.
 * Refresh computes the view and projection matrices from the current viewport, so it must be
 * called again after the viewport changes. The getters return the cached results.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Oozi
{
    public class GameScreenCamera
    {
        private Matrix viewMatrix;
        private Matrix projectionMatrix;

        private Vector3 cameraPosition;
        private Vector3 cameraTarget;

        private Game game;
        private bool useZoom;

        private float distanceToNearPlane = 20f;
        private float distanceToFarPlane = 3000f;

        private float distanceToPlayer = 870f;
        /// <summary>
        /// With Down as the up vector, +Y points down on screen, the same way pixel rows go.
        /// </summary>
        private Vector3 cameraUpVector = Vector3.Down;

        public GameScreenCamera(Game game, bool useZoom)
        {
            this.game = game;
            this.useZoom = useZoom;
            Refresh();
        }

        public void Refresh()
        {
            Vector2 viewCenter;
            Viewport viewPort = game.GraphicsDevice.Viewport;
            // Integer division is used, so an odd width such as 1281 gives a center X of 640.
            viewCenter = new Vector2(viewPort.Width / 2, game.GraphicsDevice.Viewport.Height / 2);

            // With a 45° field of view, a distance of 870 shows about 720 units of height on the
            // z=0 plane. With zoom on, the distance scales with viewport height. For example, a
            // height of 1080 gives 1305, which keeps roughly one unit per pixel.
            cameraPosition = new Vector3(viewCenter, -distanceToPlayer *
                (useZoom ? game.GraphicsDevice.Viewport.Height / 720f : 1f));
            cameraTarget = new Vector3(viewCenter, 0f);

            projectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f),
                game.GraphicsDevice.Viewport.AspectRatio, distanceToNearPlane, distanceToFarPlane);

            viewMatrix = Matrix.CreateLookAt(cameraPosition, cameraTarget, cameraUpVector);
        }

        public Matrix getViewMatrix()
        {
            return viewMatrix;
        }

        public Matrix getProjectionMatrix()
        {
            return projectionMatrix;
        }
    }
}
