/*
 * Draws particles as textured, optionally rotated quads using two calls per emitter per frame. A
 * prepare call writes four vertices for each particle inside the camera's safe view into one
 * shared vertex array. It also records that emitter's start and count, keyed by its particle
 * array. A draw call looks up that range and draws it as an indexed triangle list with a
 * precomputed index table. NextFrame must run before the frame's prepare calls to rewind the write
 * cursor and clear the recorded ranges. Level emitters use the level camera and emitters named
 * "menu_..." use the GameScreenCamera service. Prepare calls handle every layer, while draw calls
 * handle only emitters on CurrentDrawLayer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ProjectMercury.Emitters;
using Oozi;
using ProjectMercury.Modifiers;

namespace ProjectMercury.Renderers
{
    /// <summary>
    /// Represents the default renderer, which renders the particles as simple geometry with no special effects.
    /// </summary>
    [System.ComponentModel.TypeDescriptionProvider("ProjectMercury.Design.TypeDescriptorFactory, ProjectMercury.Design, Version=4.0.0.0")]
    public class BillboardRenderer : Renderer
    {
        /// <summary>
        /// Sizes follow four vertices and six indices per quad: 16384 × 4 = 65536 vertices and
        /// 16384 × 6 = 98304 indices.
        /// </summary>
        private const int MaxVertices = 65536;
        private const int MaxParticles = 16384;
        private const int NumIndices = 98304;
        private const int NumVertices = 65536;

        #region Public Properties

        /// <summary>
        /// Draw calls in RenderEmitter skip emitters whose DrawLayer differs from this value;
        /// prepare calls ignore it.
        /// </summary>
        public int CurrentDrawLayer { get; set; }

        #endregion

        #region Private Properties

        /// <summary>
        /// Maps an emitter's particle array to (first vertex in Vertices, vertex count) for the
        /// current frame. The prepare pass fills it, the draw pass reads it, and NextFrame clears
        /// it.
        /// </summary>
        private Dictionary<Particle[], KeyValuePair<int, int>> batches = new Dictionary<Particle[], KeyValuePair<int, int>>(100);

        /// <summary>
        /// Gets or sets the collection of indicies used when rendering the billboards.
        /// </summary>
        private short[] Indices { get; set; }

        /// <summary>
        /// Gets or sets the collection of vertices used when rendering the billboards.
        /// </summary>
        private ParticleVertex[] Vertices { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="BasicEffect"/> encapsulating the effect used to render the billboards.
        /// </summary>
        private BasicEffect BasicEffect { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initialises a new instance of the <see cref="BillboardRenderer"/> class.
        /// </summary>
        public BillboardRenderer() {
            this.Indices = new Int16[NumIndices];
            this.Vertices = new ParticleVertex[MaxVertices];
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Must be called once per frame before any prepare call, otherwise vertices keep appending
        /// after last frame's data and stale batches remain.
        /// </summary>
        public void NextFrame()
        {
            this.lastUnusedVertex = 0;
            this.batches.Clear();
        }

        /// <summary>
        /// Loads the content and any other resources required by the renderer.
        /// </summary>
        /// <param name="content">The content manager.</param>
        public override void LoadContent(ContentManager content) {
            //nacist efekt
            this.BasicEffect = new BasicEffect(TheGame.Get.GraphicsDevice);
            this.BasicEffect.TextureEnabled = true;
            this.BasicEffect.World = Matrix.Identity;
            this.BasicEffect.LightingEnabled = false;
            this.BasicEffect.Projection = Matrix.Identity;
            this.BasicEffect.VertexColorEnabled = true;
            // Initialise the indicies array.                
            short i = 0;
            int n = 0;
            for (int j = 0; j < MaxParticles; j++)
            {
                this.Indices[n++] = i;
                this.Indices[n++] = (short)(i + 1);
                this.Indices[n++] = (short)(i + 2);
                this.Indices[n++] = i;
                this.Indices[n++] = (short)(i + 2);
                this.Indices[n++] = (short)(i + 3);
                i += 4;
            }
        }

        /// <summary>
        /// Sets the matrices used by every pass of BasicEffect for the following draw.
        /// </summary>
        protected virtual void PreRender(ref Matrix worldMatrix, ref Matrix viewMatrix, ref Matrix projectionMatrix)
        {
            // Initialise the basic effect and set the values that won't
            // change over the course of the draw.
            this.BasicEffect.World = worldMatrix;
            this.BasicEffect.View = viewMatrix;
            this.BasicEffect.Projection = projectionMatrix;
        }

        /// <summary>
        /// vertexCount is the size of the batch being built or drawn. lastUnusedVertex is the next
        /// free slot in Vertices, shared by all emitters in the frame.
        /// </summary>
        int vertexCount = 0;
        int lastUnusedVertex = 0;

        /// <summary>
        /// Texture corners in quad order: corner0 (0,0), corner1 (1,0), corner2 (1,1), corner3
        /// (0,1).
        /// </summary>
        private Vector2 uv1 = Vector2.Zero;
        private Vector2 uv2 = Vector2.UnitX;
        private Vector2 uv3 = Vector2.One;
        private Vector2 uv4 = Vector2.UnitY;

        /// <summary>
        /// With prepareStep true, it builds this emitter's vertices and records the batch. With
        /// prepareStep false, it draws the recorded batch for iterator.Buffer.
        /// </summary>
        protected virtual void Render(ref RenderContext context, ref ParticleIterator iterator, bool prepareStep)
        {
            if (prepareStep)
            {
                vertexCount = 0;
                int startIndex = lastUnusedVertex;
                Particle particle = iterator.First;
                BoundingBox box = context.cameraViewBoundingBox;
                float minY, maxY, minX, maxX;
                // A degenerate box (Min equal to Max, as when no camera view was supplied) turns
                // culling off by using unbounded limits.
                if(box.Min != box.Max)
                {                   
                    minY = box.Min.Y;
                    maxY = box.Max.Y;
                    minX = box.Min.X;
                    maxX = box.Max.X;
                }else
                {                 
                    minX = minY = float.MinValue;
                    maxX = maxY = float.MaxValue;
                }
                // A do-while handles iterator.First before MoveNext. The continue jumps to the
                // loop condition, so culled particles still advance the iterator.
                do
                {
                    // Compute the world position of the particle.
                    Vector3 position = new Vector3(particle.Position.X, particle.Position.Y, 0);

                    if (position.X < minX || position.X > maxX || position.Y < minY || position.Y > maxY)
                        continue;

                    // Scale is used as half the side, so the quad is 2 × Scale wide.
                    float halfSize = particle.Scale;
                    Vector4 colour = particle.Colour;
                    // Compute the positions of the four corners of the particle.
                    Vector3 corner0, corner1, corner2, corner3;
                    // Corners are the offsets (±h, ±h) rotated by Rotation: (x cos − y sin, x sin
                    // + y cos). For corner1 = (h, −h) that gives (h cos + h sin, h sin − h cos). A
                    // zero rotation takes the cheaper branch without trigonometry.
                    if (particle.Rotation != 0)
                    {
                        var sin = (float)Math.Sin(particle.Rotation);
                        var cos = (float)Math.Cos(particle.Rotation);
                        corner0 = new Vector3(-halfSize * cos + halfSize * sin, -halfSize * sin - halfSize * cos, 0);
                        corner0 += position;
                        corner1 = new Vector3(halfSize * cos + halfSize * sin, halfSize * sin - halfSize * cos, 0);
                        corner1 += position;
                        corner2 = new Vector3(halfSize * cos - halfSize * sin, halfSize * sin + halfSize * cos, 0);
                        corner2 += position;
                        corner3 = new Vector3(-halfSize * cos - halfSize * sin, -halfSize * sin + halfSize * cos, 0);
                        corner3 += position;
                    }
                    else
                    {
                        corner0 = new Vector3(-halfSize, -halfSize, 0);
                        corner0 += position;
                        corner1 = new Vector3(halfSize, -halfSize, 0);
                        corner1 += position;
                        corner2 = new Vector3(halfSize, halfSize, 0);
                        corner2 += position;
                        corner3 = new Vector3(-halfSize, halfSize, 0);
                        corner3 += position;
                    }

                    // Stops once four more vertices would not fit. This emitter's remaining
                    // particles are dropped for the frame, and later emitters record zero-vertex
                    // batches that the draw pass skips.
                    if (this.lastUnusedVertex + vertexCount + 4 > this.Vertices.Length)
                        break;
                    this.Vertices[this.lastUnusedVertex + vertexCount++] = new ParticleVertex(ref corner0, ref colour, ref uv1);
                    this.Vertices[this.lastUnusedVertex + vertexCount++] = new ParticleVertex(ref corner1, ref colour, ref uv2);
                    this.Vertices[this.lastUnusedVertex + vertexCount++] = new ParticleVertex(ref corner2, ref colour, ref uv3);
                    this.Vertices[this.lastUnusedVertex + vertexCount++] = new ParticleVertex(ref corner3, ref colour, ref uv4);
                    
                } while (iterator.MoveNext(ref particle));

                // Moves the shared cursor past this batch so the next emitter writes after it.
                lastUnusedVertex += vertexCount;

                // Recorded under the particle array; preparing the same array twice in one frame
                // keeps only the last range.
                batches[iterator.Buffer] = new KeyValuePair<int, int>(startIndex, vertexCount);
            }
            else
            {

                // The dictionary indexer throws KeyNotFoundException if no prepare call recorded
                // this buffer since the last NextFrame.
                KeyValuePair<int, int> batch = batches[iterator.Buffer];

                int startIndex = batch.Key;
                vertexCount = batch.Value;
                if (vertexCount == 0)
                    return;

                // The number of indicies is just 1.5 times the amount of vertices.
                int indexCount = (vertexCount / 4) * 6;
            
                // The index count is quads × 6, e.g. 40 vertices → 10 quads → 60 indices → 20
                // triangles drawn.
                TheGame.Get.GraphicsDevice.BlendState = context.BlendState;
                // With depth testing off, overlapping particles blend in submission order rather
                // than hiding each other.
                TheGame.Get.GraphicsDevice.DepthStencilState = DepthStencilState.None;

                this.BasicEffect.Texture = context.Texture;
                // Draw the vertex and index buffers using the particle effect.
                foreach (var pass in BasicEffect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    // startIndex is the vertex offset, so index 0 refers to Vertices[startIndex].
                    // The last argument is the triangle count.
                    TheGame.Get.GraphicsDevice.DrawUserIndexedPrimitives<ParticleVertex>
                        (PrimitiveType.TriangleList, Vertices, startIndex, vertexCount, Indices, 0, indexCount / 3);
                }
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Disposes of any outstanding resources.
        /// </summary>
        /// <param name="disposing">True to release managed resources, false if not.</param>
        protected override void Dispose(Boolean disposing)
        {
            // The effect is released only when disposing managed resources, and the field is
            // nulled so a repeated call does nothing.
            if (disposing && (this.BasicEffect != null))
            {
                this.BasicEffect.Dispose();
                this.BasicEffect = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both passes must be called for the same emitters each frame: prepare for all emitters
        /// first, then draw per layer.
        /// </summary>
        public override void RenderEmitter(Emitter emitter, ref Matrix matrix, bool prepareStep)
        {
            // Only draw calls are filtered by layer, so every layer's emitters already have
            // batches when their layer is drawn.
            if (emitter.DrawLayer != CurrentDrawLayer && !prepareStep)
                return;

            // Empty emitters record no batch in either pass, so the draw pass never looks one up.
            if (emitter.ActiveParticlesCount == 0)
            {
                return;
            }
            RenderContext context = new RenderContext();
            if (!prepareStep) { 
                Matrix worldMatrix = Matrix.Identity;
                Matrix viewMatrix, projectionMatrix;
                // Level emitters need the level camera. If there is no level, no camera, or
                // reading it throws, nothing is drawn for this emitter.
                if (!emitter.Name.StartsWith("menu_"))
                {
                    LevelScreenCamera camera = null;
                    try
                    {
                        if(TheGame.Get.level != null)
                            camera = TheGame.Get.level.levelScreenCamera;
                    }
                    catch (Exception) { }
                    if (camera == null)
                    {
                        return;
                    }
                    worldMatrix = Matrix.Identity;
                    viewMatrix = camera.getViewMatrix();
                    projectionMatrix = camera.getProjectionMatrix();
                    Vector3 camPos = camera.CameraPosition3D;
                    if (!TheGame.Get.IsLoading)
                        context.cameraViewBoundingBox = TheGame.Get.level.levelScreenCamera.SafeView;
                    context = new RenderContext(emitter.BlendMode == EmitterBlendMode.Additive ? BlendState.Additive : BlendState.NonPremultiplied, emitter.ParticleTexture, ref worldMatrix, ref viewMatrix, ref projectionMatrix, ref camPos);
                }
                else
                {
                    // Menu emitters use the GameScreenCamera registered in the game services and a
                    // fixed camera position of (0, 0, −10).
                    GameScreenCamera camera = ((GameScreenCamera)TheGame.Get.Services.GetService(typeof(GameScreenCamera)));

                    worldMatrix = Matrix.Identity;
                    viewMatrix = camera.getViewMatrix();
                    projectionMatrix = camera.getProjectionMatrix();
                    Vector3 camPos = new Vector3(0, 0, -10);

                    context = new RenderContext(emitter.BlendMode == EmitterBlendMode.Additive ? BlendState.Additive : BlendState.NonPremultiplied, emitter.ParticleTexture, ref worldMatrix, ref viewMatrix, ref projectionMatrix, ref camPos);
                }

                this.PreRender(ref worldMatrix, ref viewMatrix, ref projectionMatrix);
            }
            else
            {
                // The prepare pass only needs the culling box. Level emitters get the level
                // camera's SafeView when one exists; otherwise the box is left as RenderContext's
                // constructor gives it, and a box with equal Min and Max disables culling.
                context = new RenderContext();
                if (!emitter.Name.StartsWith("menu_") && TheGame.Get.level != null && TheGame.Get.level.levelScreenCamera != null)
                    context.cameraViewBoundingBox = TheGame.Get.level.levelScreenCamera.SafeView;
            }
            // Covers the emitter's active particles starting from index 0.
            ParticleIterator iterator = new ParticleIterator(emitter.Particles, emitter.ActiveParticlesCount, 0, emitter.ActiveParticlesCount);
            this.Render(ref context, ref iterator, prepareStep);
        }
        #endregion

        /// <summary>
        /// Sequential layout must match the declaration offsets: Position at 0 (12 bytes), Colour
        /// at 12 (16 bytes), texture coordinate at 28 (8 bytes).
        /// </summary>
        [Serializable,StructLayout(LayoutKind.Sequential)]
        [System.ComponentModel.ImmutableObject(true)]
        private struct ParticleVertex : IVertexType
        {
            #region Create Vertex Declaration

            /// <summary>
            /// Stores the vertex declaration.
            /// </summary>
            public static readonly VertexDeclaration VertexDeclaration;

            /// <summary>
            /// Initialises the vertex declaration.
            /// </summary>
            static ParticleVertex()
            {
                VertexElement[] elements =
                {
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Vector4, VertexElementUsage.Color, 0),
            new VertexElement(28, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
          };
                VertexDeclaration = new VertexDeclaration(elements) { Name = "BillboardRenderer.ParticleVertex.VertexDeclaration" };
            }

            #endregion

            #region Fields

            public Vector3 Position;
            public Vector4 Colour;
            public Vector2 TexutureCoordinate;

            #endregion

            #region Constructor

            public ParticleVertex(ref Vector3 position, ref Vector4 colour, ref Vector2 textureCoordinate)
            {
                Position = position;
                Colour = colour;
                TexutureCoordinate = textureCoordinate;
            }

            #endregion

            #region IVertexType Members

            /// <summary>
            /// Gives the static declaration to DrawUserIndexedPrimitives through IVertexType.
            /// </summary>
            VertexDeclaration IVertexType.VertexDeclaration
            {
                get { return VertexDeclaration; }
            }

            #endregion
        }
    }
}
