using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace ProjectMercury.Renderers
{
    /// <summary>
    /// An instance of `RenderContext` is passed to a renderer at the start of every
    /// particle batch, providing the renderer with information about how the particles
    /// in the batch should be rendered.
    /// </summary>
    public struct RenderContext
    {
        public readonly BlendState BlendState;
        public readonly Texture2D Texture;
        public readonly Matrix World;
        public readonly Matrix View;
        public readonly Matrix Projection;
        public readonly Vector3 CameraPosition;

        /// <summary>
        /// Not readonly and not set from any argument; it starts as an empty box for the caller to
        /// fill after construction.
        /// </summary>
        public BoundingBox cameraViewBoundingBox;

        /// <summary>
        /// Arguments are passed by ref to avoid copying the matrices; the fields still keep their
        /// own copies.
        /// </summary>
        internal RenderContext(BlendState blendState, Texture2D texture,
            ref Matrix world, ref Matrix view, ref Matrix projection, ref Vector3 cameraPosition)
        {
            this.BlendState = blendState;
            this.Texture = texture;
            this.World = world;
            this.View = view;
            this.Projection = projection;
            this.CameraPosition = cameraPosition;
            this.cameraViewBoundingBox = new BoundingBox();
        }
    }
}
