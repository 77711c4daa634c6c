using System;
using System.Collections.Generic;
using IndieEngine.Components;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace IndieEngine
{
    /// <summary>
    /// Owns the device helpers and the two drawable lists. Each frame: clear, the game drawables,
    /// the distortion pass (bloom is a stand-in that leaves the scene as drawn), then the UI
    /// drawables in insertion order, then the debug overlay.
    /// </summary>
    public class GraphicsModule
    {
        public interface Drawable2D
        {
            void Draw(Vector2 screenOffset);
        }

        public static GraphicsModule Get { get; private set; }

        public BloomComponent bloom = new BloomComponent();
        public DistortionComponent distortionComponent = new DistortionComponent();

        readonly List<Drawable2D> gameDrawables = new List<Drawable2D>();
        readonly List<Drawable2D> uiDrawables = new List<Drawable2D>();
        readonly List<Drawable2D> workerDrawables = new List<Drawable2D>();

        public GraphicsDeviceManager Graphics { get; private set; }

        public GraphicsDevice GraphicsDevice
        {
            get { return Graphics.GraphicsDevice; }
        }

        public SpriteBatch SpriteBatch { get; private set; }

        /// <summary>
        /// The back buffer size in pixels.
        /// </summary>
        public Vector2 ViewportSize { get; private set; }

        public bool IsLetterboxing { get; set; }

        public bool BloomEnabled { get; set; }

        public bool DistortionEnabled { get; set; }

        /// <summary>
        /// Set during a frame by whatever needs the distortion pass.
        /// </summary>
        public bool DistortionUsed { get; set; }

        public GraphicsModule(GraphicsDeviceManager graphics)
        {
            Get = this;
            Graphics = graphics;
            graphics.DeviceCreated += OnDeviceCreated;
            UpdateViewportSize();
        }

        void OnDeviceCreated(object sender, EventArgs e)
        {
            SpriteBatch = new SpriteBatch(GraphicsDevice);
            RenderTools.WhiteSquareTexture = new Texture2D(GraphicsDevice, 1, 1);
            RenderTools.WhiteSquareTexture.SetData(new[] { Color.White });
            UpdateViewportSize();
            bloom.CreateRenderTargets();
            distortionComponent.CreateRenderTargets();
        }

        public void UpdateViewportSize()
        {
            if (GraphicsDevice != null)
            {
                PresentationParameters parameters = GraphicsDevice.PresentationParameters;
                ViewportSize = new Vector2(parameters.BackBufferWidth, parameters.BackBufferHeight);
            }
            else
            {
                ViewportSize = new Vector2(Graphics.PreferredBackBufferWidth, Graphics.PreferredBackBufferHeight);
            }
        }

        public BloomComponent.BloomSettings GetBloomSettings()
        {
            return bloom.Settings;
        }

        public void AddDrawableGame2D(Drawable2D drawable)
        {
            lock (gameDrawables)
            {
                if (!gameDrawables.Contains(drawable))
                {
                    gameDrawables.Add(drawable);
                }
            }
        }

        /// <summary>
        /// Adds a UI drawable at the end (drawn last, on top); a duplicate is ignored. One added on
        /// another thread waits until IndieGame takes it in (see IndieGame).
        /// </summary>
        public void AddDrawableUI2D(Drawable2D drawable)
        {
            lock (uiDrawables)
            {
                if (!uiDrawables.Contains(drawable) && !workerDrawables.Contains(drawable))
                {
                    (IndieGame.Get == null || IndieGame.Get.IsMainThread ? uiDrawables : workerDrawables).Add(drawable);
                }
            }
        }

        public void RemoveDrawableUI2D(Drawable2D drawable)
        {
            lock (uiDrawables)
            {
                uiDrawables.Remove(drawable);
                workerDrawables.Remove(drawable);
            }
        }

        internal void AddWorkerDrawables()
        {
            lock (uiDrawables)
            {
                uiDrawables.AddRange(workerDrawables);
                workerDrawables.Clear();
            }
        }

        internal void ClearUI()
        {
            lock (uiDrawables)
            {
                uiDrawables.Clear();
                workerDrawables.Clear();
            }
        }

        /// <summary>
        /// Drops the game and UI drawables (used when a level is cleaned).
        /// </summary>
        public void Clear()
        {
            lock (gameDrawables)
            {
                gameDrawables.Clear();
            }
            ClearUI();
        }

        internal void Draw()
        {
            Drawable2D[] game;
            Drawable2D[] ui;
            lock (gameDrawables)
            {
                game = gameDrawables.ToArray();
            }
            lock (uiDrawables)
            {
                ui = uiDrawables.ToArray();
            }
            GraphicsDevice.Clear(Color.Black);
            foreach (Drawable2D drawable in game)
            {
                drawable.Draw(Vector2.Zero);
            }
            if (DistortionEnabled && DistortionUsed)
            {
                distortionComponent.Draw();
            }
            foreach (Drawable2D drawable in ui)
            {
                Component component = drawable as Component;
                if (component == null || component.Enabled)
                {
                    drawable.Draw(Vector2.Zero);
                }
            }
            DebugComponent.Get.Draw(Vector2.Zero);
        }
    }
}
