/*
 * Loads game assets through a ContentManager of its own, rooted at Configuration.RESOURCES and
 * built on the game's service container. Animations go through AnimationUtil, while textures and
 * texture info are loaded directly. XNA's ContentManager caches each asset by name, so repeated
 * loads of a path return the same object.
 */
using System;
using Oozi.Model;
using Microsoft.Xna.Framework.Content;
using ProjectMercury.Renderers;
using Microsoft.Xna.Framework.Graphics;

namespace Oozi
{
    public class GameService
    {
        ContentManager content;
        TheGame Game;

        #region CORE
        public GameService(TheGame game)
        {
            this.Game = game;
            this.content = new ContentManager(TheGame.Get.Services, Configuration.RESOURCES);
        }

        public AnimationDefinition loadAnimation(String animationPath)
        {
            return AnimationUtil.loadAnimation(content, animationPath);
        }

        #endregion
        #region MANUAL LOAD
        public TextureInfo loadTextureInfo(String path)
        {
            return this.content.Load<TextureInfo>(path);
        }

        public Texture2D loadTexture(String path)
        {
            return this.content.Load<Texture2D>(path);
        }
        #endregion
    }
}
