/*
 * Shows an in-game tip panel that plays a show clip, then an idle clip, then a hide clip.
 * LoadContent builds one clip triple per tip, all from the same skeleton clips but each bound to a
 * two-entry texture info made of item 0 plus that tip's image. show(index) must be called on every
 * update while the player stays in the help region. UpdateElement clears playerInRegion at its
 * end, so a single update without the call starts the hide clip, after which the screen disables
 * itself.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using IndieEngine;
using System.Collections.Generic;
using Oozi.Model;

namespace Oozi
{
    /// <summary>
    /// Ekran In Game Help.
    /// Wyświetla tipsy w grze
    /// </summary>
    public class LevelScreenInGameHelp : LevelScreenAbstract
    {
        TextureInfo textureInfo;
        AnimationDefinition[] animationIdle;
        AnimationDefinition[] animationShow;
        AnimationDefinition[] animationHide;
        bool playerInRegion = false;
        int selectedHelpIndex = 0;
        /// <summary>
        /// Phase flags: with neither set the show clip plays, with showEnd alone the idle clip
        /// plays, and with both set the hide clip plays.
        /// </summary>
        bool showEnd = false;
        bool idleEnd = false;


        public LevelScreenInGameHelp( Level level)
            : base(level, "Help in Game Gui Layer")
        {

        }

        protected override void LoadContent()
        {
            textureInfo = level.loadTextureInfo("images/Gui/InGame_Help_fil");

            // Item 0 goes into every tip as its first entry, so there is one tip per remaining
            // item; e.g. 15 items give 14 tips.
            int size = textureInfo.items.Length - 1;
            TextureInfo[] animTextureInfo = new TextureInfo[size];
            animationIdle = new AnimationDefinition[size];
            animationShow = new AnimationDefinition[size];
            animationHide = new AnimationDefinition[size];
            for (int i = 0; i < size; i++)
            {
                animTextureInfo[i] = new TextureInfo(2);
                animTextureInfo[i].width = textureInfo.width;
                animTextureInfo[i].height = textureInfo.height;
                animTextureInfo[i].items[0] = textureInfo.items[0];
                int index = i + 1;
                // Without a gamepad, tips 1, 2, 3, 8 and 9 take items 12, 10, 11, 13 and 14, so
                // the texture info then needs at least 15 items; the other tips use item i + 1.
                if (!PlatformModule.IsUsingGamePad)
                {
                    if (index == 1)
                        index = 12;
                    if (index == 2)
                        index = 10;
                    if (index == 3)
                        index = 11;
                    if (index == 8)
                        index = 13;
                    if (index == 9)
                        index = 14;
                }
                animTextureInfo[i].items[1] = textureInfo.items[index];
                // Each tip loads the three clips and copies them, so the tips differ only in their
                // texture info.
                animationIdle[i] = copy(level.loadAnimation("skel/Gui/InGame_Help_01/InGame_Help_01_Idle"), animTextureInfo[i]);
                animationHide[i] = copy(level.loadAnimation("skel/Gui/InGame_Help_01/InGame_Help_01_Hide"), animTextureInfo[i]);
                animationShow[i] = copy(level.loadAnimation("skel/Gui/InGame_Help_01/InGame_Help_01_Show"), animTextureInfo[i]);
            }
            int x, y;
            // Centers the panel, whose size is the idle clip times 10: e.g. a viewport width of
            // 1280 and a clip width of 60 give x = (1280 - 600) / 2 = 340. y puts the panel's
            // bottom at 90 % of the height, or 97 % when letterboxing, minus the letterbox height.
            x = (GraphicsDevice.Viewport.Width - (int)(animationIdle[0].width * 10)) / 2;
            y = (int)(GraphicsDevice.Viewport.Height * (TheGame.Get.GameState.IsLetterboxing ? 0.97 : 0.9) - (int)(animationIdle[0].height * 10)) - (int)TheGame.Get.LetterboxingHeight;
            world = Matrix.CreateScale(10) * Matrix.CreateTranslation(new Vector3(x, y, 0));


			
        }
        /// <summary>
        /// The copy shares models and texture with the loaded clip but gets new frame and bone
        /// lists and its own texture info before sampling.
        /// </summary>
        private AnimationDefinition copy(AnimationDefinition animation, TextureInfo textureInfo)
        {
            AnimationDefinition copyAnimation = new AnimationDefinition();
            copyAnimation.frameItemSize = animation.frameItemSize;
            copyAnimation.models = animation.models;
            copyAnimation.texture = animation.texture;
            copyAnimation.totalAnimationTime = animation.totalAnimationTime;
            copyAnimation.textureInfo = textureInfo;
            copyAnimation.width = animation.width;
            copyAnimation.height = animation.height;
            copyAnimation.frames = new List<AnimationModelBoneFrame>(animation.frames);
            copyAnimation.bones = new List<AnimationModelBone>(animation.bones);
            AnimationUtil.sampleAnimation(copyAnimation);
            return copyAnimation;
        }

        public void show(int index)
        {
            playerInRegion = true;
            // A call while the panel is already showing keeps the current tip and only refreshes
            // playerInRegion.
            if (!Enabled)
            {
                Level.playSound("InGameHelp_Show");
                Enabled = true;
                Visible = true;
                showEnd = false;
                idleEnd = false;

                selectedHelpIndex = index;
                playingTime = 0;
                currentAnimation = animationShow[selectedHelpIndex];
                currentAnimation.frameIndex = 0;
                
            }
        }

        protected override void UpdateElement()
        {
            // Show ends once playingTime passes its length; idle lasts until the player leaves;
            // once hide passes its length, the screen is hidden and disabled.
            if (!showEnd && currentAnimation.totalAnimationTime < playingTime)
            {
                showEnd = true;
                idleEnd = false;
                currentAnimation = animationIdle[selectedHelpIndex];
                playingTime = 0;
            }
            else if (showEnd && !idleEnd && !playerInRegion)
            {
                idleEnd = true;
                currentAnimation = animationHide[selectedHelpIndex];
                playingTime = 0;
                Level.playSound("InGameHelp_Hide");
            }
            else if (showEnd && idleEnd && currentAnimation.totalAnimationTime < playingTime)
            {
                Visible = false;
                Enabled = false;
                playingTime = 0;
            }
            playerInRegion = false;
        }
    }
}
