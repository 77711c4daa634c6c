/*
 * LevelLayerAbstract is a template for level layers: its public Initialize, LoadContent, Update
 * and Draw only call protected *Layer hooks that subclasses override. Initialize copies the
 * level's shared effect, camera and vertex declaration, runs InitializeLayer, then reaches
 * LoadContentLayer through the base Initialize. LevelLayerBackground builds one Background per
 * file in the level's background definition and updates and draws them in list order.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Oozi.Model;
using IndieEngine;

namespace Oozi
{
    public class LevelLayerAbstract : DrawableGameComponent
    {
        protected BasicEffect basicEffect;

        protected LevelScreenCamera camera;

        public int global = 0;

        public int local = 0;

        protected VertexDeclaration vertexDeclaration;

        protected TheGame Game;

        protected Level d;
        /// <summary>
        /// Another name for d: reading or writing level touches the same field.
        /// </summary>
        protected Level level { get { return d; } set { d = value; } }

        protected short scale = 10;

        public String name = null;

        public LevelLayerAbstract(Level level, String name)
            : base(level.Game)
        {
            this.name = name;
            Game = level.Game;
            d = level;
            Visible = true;
            Enabled = true;
        }

        protected virtual void InitializeLayer()
        {
        }

        public override void Initialize()
        {
            // These shared references must be copied before InitializeLayer and before the base
            // Initialize, which runs LoadContentLayer, so both hooks can use them.
            basicEffect = d.basicEffect;
            camera = d.levelScreenCamera;
            vertexDeclaration = d.vertexDeclaration;
            InitializeLayer();

            base.Initialize();
        }

        protected virtual void LoadContentLayer()
        { }

        protected override void LoadContent()
        {
            LoadContentLayer();
        }

        protected virtual void UpdateLayer(GameTime gameTime)
        {
        }

        public override void Update(GameTime gameTime)
        {
            UpdateLayer(gameTime);
        }

        protected virtual void DrawLayer(GameTime gameTime)
        {

        }

        public override void Draw(GameTime gameTime)
        {
            DrawLayer(gameTime);
        }
    }

    public class LevelLayerBackground : LevelLayerAbstract
    {
        BackgroundDefinition background;

        List<Background> layers = new List<Background>();

        public LevelLayerBackground(Level level)
            : base(level, "Background")
        {
            Visible = true;
            Enabled = true;
        }

        protected override void InitializeLayer()
        {
        }

        protected override void LoadContentLayer()
        {
            // The level definition picks the background definition by key; fname, repeat, speed,
            // size and position are parallel arrays read at the same index c, and the loop length
            // comes from fname.
            background = d.backgrounds[d.getLevelDefinition().background];
            for (int c = 0; c < background.fname.Length; c++)
            {
                Background bg = new Background(d, background.fname[c], background.repeat[c], background.speed[c], background.size[c], background.position[c]);
                // Each Background is initialized and loaded right away, so it is ready before the
                // first Update or Draw.
                bg.Initialize();
                bg.LoadContent();
                layers.Add(bg);
            }
        }

        protected override void UpdateLayer(GameTime gameTime)
        {
            foreach (Background bg in layers) { bg.Update(gameTime); }
        }

        protected override void DrawLayer(GameTime gameTime)
        {
            // Layers are drawn in list order, so entry 0 is drawn first.
            foreach (Background bg in layers) { bg.Draw(gameTime); }
        }
    }
}
