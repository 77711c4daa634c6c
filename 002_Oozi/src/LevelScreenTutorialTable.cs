/*
 * Shows a tutorial popup layer: a frame animation plus a text animation cut from a texture page,
 * played through show, idle and hide phases. LoadContent reads Content/tutorial.conf into (page,
 * item) pairs, loads twenty popup texture pages, builds one text animation set per entry and
 * centres the layer at ten times scale. show(index) starts the show phase and blocks the menu.
 * Update advances time and keeps the text frame in step with the popup frame, while UpdateElement
 * moves to idle when show ends, and disables the layer and clears Game.pause when hide ends.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Oozi.Model;
using IndieEngine;
using System.IO;


namespace Oozi
{
	public class LevelScreenTutorialTable : LevelScreenAbstract
	{
		private AnimationDefinition animationBaseShow;
		private AnimationDefinition animationBaseHide;
		private AnimationDefinition animationBaseIdle;
		
		private AnimationDefinition[] animationShow;
		private AnimationDefinition[] animationHide;
		private AnimationDefinition[] animationIdle;
		protected AnimationDefinition currentTextAnimation;
		
		private TextureInfo[] textureInfo;
		private Texture2D[] texture;
		
		private int selectedTutorialIndex;
		
		private bool showEnd;
		private bool hideEnd;
		
		protected float playingTotalTime;
		
		protected float timeUnit;
		
		private List<TextureIndex> tutorialIndex;
		
		public LevelScreenTutorialTable(Level level)
			:base(level, "Tutorial Table Layer")
		{
		}
		
		protected override void LoadContent()
		{
			int baseTextureCount = 20;
			
			// Gamepad and PC use different frame skeletons and texture pages; PC pages carry a _pc
			// suffix.
			string pathForTutoriaielLayer = (PlatformModule.IsUsingGamePad ? "skel/Gui/Tutorial_Popup_01/Tutorial_Popup_01_" : "skel/Gui/Tutorial_Popup_02/Tutorial_Popup_02_");
			
			
			
			
			
			tutorialIndex = loadInfoFromFile();
			int tutorialIndexSize = tutorialIndex.Count;
			animationBaseIdle = level.loadAnimation(pathForTutoriaielLayer + "Idle");
			animationBaseHide = level.loadAnimation(pathForTutoriaielLayer + "Hide");
			animationBaseShow = level.loadAnimation(pathForTutoriaielLayer + "Show");
			
			
			
			
			textureInfo = new TextureInfo[baseTextureCount];
			texture = new Texture2D[baseTextureCount];
			for (int i = 0; i < baseTextureCount; i++)
			{
				// Pages are numbered from 01, so i = 0 loads Tutorial_Popup_01 and its _fil
				// texture info.
				string iForName = string.Format("{0:00}", i + 1);
				textureInfo[i] = level.loadTextureInfo("images/Gui/Tutorial_Popup_" + iForName + (PlatformModule.IsUsingGamePad ? "" : "_pc") + "_fil");
				texture[i] = level.loadTexture("images/Gui/Tutorial_Popup_" + iForName + (PlatformModule.IsUsingGamePad ? "" : "_pc"));
			}
			
			animationIdle = new AnimationDefinition[tutorialIndexSize];
			animationShow = new AnimationDefinition[tutorialIndexSize];
			animationHide = new AnimationDefinition[tutorialIndexSize];
			
			const string textPopupPath = "skel/Gui/Tutorial_Popup_01/Tutorial_Popup_01_";

			// Entry numbers from tutorial.conf are 1-based: page 2, item 3 reads texture[1] and
			// item index 2 of that page. Each entry gets a one-item TextureInfo, so copies of the
			// shared text skeleton draw only that region.
			for (int i = 0; i < tutorialIndexSize; i++)
			{
				// A missing page leaves this entry's animations null.
				if (texture[tutorialIndex[i].file - 1] != null) {
					Texture2D tempImage = texture[tutorialIndex[i].file - 1];
					TextureInfo tempTexInfo = new TextureInfo(1);
					TextureInfo tempTextImageTexInfo = textureInfo[tutorialIndex[i].file - 1];
					tempTexInfo.width = tempTextImageTexInfo.width;
					tempTexInfo.height = tempTextImageTexInfo.height;
					tempTexInfo.items[0] = tempTextImageTexInfo.items[tutorialIndex[i].texture - 1];
					
					animationIdle[i] = AnimationUtil.copy(level.loadAnimation(textPopupPath + "Text_Idle"), tempTexInfo, tempImage);
					animationHide[i] = AnimationUtil.copy(level.loadAnimation(textPopupPath + "Text_Hide"), tempTexInfo, tempImage);
					animationShow[i] = AnimationUtil.copy(level.loadAnimation(textPopupPath + "Text_Show"), tempTexInfo, tempImage);
				}
				
				
			}
			
			
			int offsetFromLeft = (GraphicsDevice.Viewport.Width - (int)(animationIdle[0].width * 10)) / 2;
			
			
			// The layer is scaled by 10 and moved so the scaled first idle frame sits in the
			// middle of the viewport. This needs at least one entry in the file, because index 0
			// is read.
			world = Matrix.CreateScale(10f) * Matrix.CreateTranslation(((GraphicsModule.Get.ViewportSize - new Vector2(animationIdle[0].width, animationIdle[0].height) * 10) / 2).toVector3());
		}
		
		public void show(int index)
		{
			// Ignored while already showing, so a second call cannot restart or switch the popup.
			if(!Enabled)
			{
				Visible = true;
				Enabled = true;
				showEnd = false;
				
				animationBaseShow.frameIndex = 0;
				animationBaseIdle.frameIndex = 0;
				animationBaseHide.frameIndex = 0;
				selectedTutorialIndex = index;
				
				currentAnimation = animationBaseShow;
				currentTextAnimation = animationShow[selectedTutorialIndex];
				currentTextAnimation.frameIndex = 0;
				
				
				playingTime = 0;
				playingTotalTime = 0;
				
				
				// Menu entry is blocked while the popup is up and released in hide.
				UIMenu.Get.CanEnterMenu = false;
			}
		}
		
		public void hide ()
		{
			if(Enabled)
			{
				// showEnd stops UpdateElement from switching to idle; hideEnd lets it close the
				// layer once the hide animation has run.
				showEnd = true;
				hideEnd = true;
				
				currentAnimation = animationBaseHide;
				currentTextAnimation = animationHide[selectedTutorialIndex];
				currentTextAnimation.frameIndex = 0;
				
				playingTime = 0;
				
				UIMenu.Get.CanEnterMenu = true;
				
			}
		}
		
		public bool isPresented()
		{
			if(Visible)
			{
				if(animationBaseIdle == currentAnimation || animationBaseShow == currentAnimation)
				{
					// True only after more than one second in the show or idle phase, never during
					// hide.
					return (playingTotalTime > 1.0f);
				}
			}
			
			return false;
		}
		
		protected override void UpdateElement ()
		{
			// Show phase finished: both animations switch to idle and the phase time restarts,
			// while playingTotalTime keeps running.
			if(!showEnd && currentAnimation.totalAnimationTime < playingTime)
			{
				showEnd = true;
				hideEnd = false;
				currentAnimation = animationBaseIdle;
				currentTextAnimation = animationIdle[selectedTutorialIndex];
				
				playingTime = 0;
				
				
			}
			
			if(hideEnd && currentAnimation.totalAnimationTime < playingTime)
			{
				// Hide phase finished: the layer stops drawing and updating, and the game is
				// unpaused.
				Visible = false;
				Enabled = false;
				
				Game.pause = false;
				
				
				playingTime = 0;
				playingTotalTime = 0;
			}
			
			
		}
		
		public override void Update (GameTime gameTime)
		{
			timeUnit = AnimationUtil.timeUnit (gameTime);
			playingTime += timeUnit;
			playingTotalTime += timeUnit;
			
			
			
			UpdateElement ();
			
			
			currentAnimation.frameIndex = AnimationUtil.calculateVertexBufferIndex (currentAnimation,
			                                                                                  gameTime, playingTime);
			// The text animation reuses the frame index, so its frames line up with the popup
			// frame.
			currentTextAnimation.frameIndex = currentAnimation.frameIndex;
			
		}

		public override void Draw (GameTime gameTime)
		{
			drawAnimation (currentAnimation);
			drawAnimation (currentTextAnimation);
		}
		
		private List<TextureIndex> loadInfoFromFile()
		{
			List<TextureIndex> result = new List<TextureIndex>();
			
			// Each line has the form name = page;item. Spaces are stripped, the part after the
			// first '=' is split on ';', and the first two numbers are kept. A blank line, a line
			// without '=' or one with fewer than two numbers throws.
			StreamReader reader =  new StreamReader(TheGame.Get.FixPath("Content/tutorial.conf"));
			while(!reader.EndOfStream)
			{
				string line = reader.ReadLine();
				line = line.Replace(" ", "");
				string[] arr = line.Split('=')[1].Split(';');
				
				result.Add(new TextureIndex(int.Parse(arr[0]), int.Parse(arr[1])));
			}
			
			
			return result;
		}
	}
}
