/*
 * Shows a level-intro overlay made of a base animation and two more animations for the level
 * number and the level name. Each of those two is retargeted to a texture picked from a config
 * file, keyed by the level's original name. LoadContent resolves the textures and centers the
 * overlay, and show makes it visible and stores a callback. Update advances playingTime, and
 * UpdateElement hides the overlay and runs the callback once the base animation's total time is
 * exceeded. Update also copies the base frame index to both overlays so all three layers stay in
 * step.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Oozi.Model;

namespace Oozi
{
    public class LevelScreenLevelStart:LevelScreenAbstract
    {
        AnimationDefinition currentLevelNumerAnimation;
        AnimationDefinition currentLevelNameAnimation;

        int selectedTutorialIndex=0;

        bool showEnd;
        bool hideEnd;

        TextureIndex numberIndex;
        TextureIndex nameIndex;

        TextureInfo numberInfo ;
        TextureInfo nameInfo ;

        Texture2D numberTexture;
        Texture2D nameTexture;

        public LevelScreenLevelStart(Level level)
            : base(level, "Level Start GuiLayer")
        {

        }

        public void show(NextAction action)
        {
            // Until LoadContent has set currentAnimation, this call does nothing, so no callback
            // is stored.
            if (currentAnimation != null)
            {
                playingTime = 0;
                Visible = true;
                Enabled = true;
                nextAction = action;
            }
        }

        protected override void LoadContent()
        {
            string path;

            path = "skel\\Gui\\Level_Start_01\\Level_Start_01_Base_Idle";
            currentAnimation = level.loadAnimation(path);

            path = "skel\\Gui\\Level_Start_01\\Level_Start_01_Level_Number_Idle";
            currentLevelNumerAnimation = level.loadAnimation(path);

            path = "skel\\Gui\\Level_Start_01\\Level_Start_01_Level_Name_Idle";
            currentLevelNameAnimation = level.loadAnimation(path);


            // Unknown level names fall back to the "Level_0101" entry; if that key is missing from
            // a file too, the lookup throws KeyNotFoundException.
            Dictionary<string, TextureIndex> numbers = loadNumbers();
            if (numbers.ContainsKey(level.originalLevelName))
                numberIndex = numbers[level.originalLevelName];
            else
                numberIndex = numbers["Level_0101"];

            Dictionary<string, TextureIndex> names = loadNames();
            if (names.ContainsKey(level.originalLevelName))
                nameIndex = names[level.originalLevelName];
            else
                nameIndex = names["Level_0101"];

            // The file number is appended to this prefix; for example, file 2 gives
            // "images\\GUI\\Level_Start_02", and its texture info is read from that same path with
            // "_fil" added.
            string s = "images\\GUI\\Level_Start_0" + numberIndex.file;
            numberInfo = level.loadTextureInfo(s+"_fil");
            numberTexture = level.loadTexture(s);

            s = "images\\GUI\\Level_Start_0" + nameIndex.file;
            nameInfo = level.loadTextureInfo(s+"_fil");
            nameTexture = level.loadTexture(s);
            
            // Narrows each texture info to the entry at the parsed zero-based index, and the idle
            // animations are then copied onto those textures.
            numberInfo = AnimationUtil.copyTextureInfo(numberInfo, numberIndex.texture);
            nameInfo = AnimationUtil.copyTextureInfo(nameInfo, nameIndex.texture);

            currentLevelNumerAnimation = AnimationUtil.copy(currentLevelNumerAnimation, numberInfo, numberTexture);
            currentLevelNameAnimation = AnimationUtil.copy(currentLevelNameAnimation, nameInfo, nameTexture);

            int x;
            int y;
            // Centers the animation after scaling by 10; for example, with a viewport 1280 wide
            // and an animation width of 100, x = (1280 - 1000) / 2 = 140.
            x = (GraphicsDevice.Viewport.Width - (int)(currentAnimation.width * 10.0f)) / 2;
            y = (GraphicsDevice.Viewport.Height - (int)(currentAnimation.height * 10.0f)) / 2;
            // Scaling is applied before translation, so x and y stay in screen pixels and are not
            // multiplied by 10.
            this.world = Matrix.CreateScale(10.0f) * Matrix.CreateTranslation(x, y, 0);


        }

        protected override void UpdateElement()
        {
            // nextAction is not cleared after it runs; it stays until show replaces it.
            if (playingTime > currentAnimation.totalAnimationTime)
            {
                Visible = false;
                Enabled = false;
                playingTime = 0;
                if (nextAction != null)
                {
                    nextAction();
                }
            }
      
        }

        public override void Update(GameTime gameTime)
        {
            playingTime+=AnimationUtil.timeUnit(gameTime);

            UpdateElement();

            currentAnimation.frameIndex = AnimationUtil.calculateVertexBufferIndex(currentAnimation, gameTime, playingTime);
            // The number and name layers take the base layer's frame index, so all three draw the
            // same frame.
            currentLevelNumerAnimation.frameIndex = currentAnimation.frameIndex;
            currentLevelNameAnimation.frameIndex = currentAnimation.frameIndex;        }

         public override void Draw(GameTime gameTime)
        {
            if (!IsHidden)
            {
                drawAnimation(currentAnimation);
                drawAnimation(currentLevelNumerAnimation);
                drawAnimation(currentLevelNameAnimation);
            }
        }

         private Dictionary<string, TextureIndex> loadNumbers()
         {
             return loadInfoFromFile("Content/level_number_pc.conf");
         }

         private Dictionary<string, TextureIndex> loadNames()
         {
             return loadInfoFromFile("Content/level_name_pc.conf"); 
         }

         public static Dictionary<string, TextureIndex> loadInfoFromFile(string path)
         {
             // Name = file;index;
             Dictionary<string, TextureIndex> datas = new Dictionary<string, TextureIndex>();
             path = TheGame.Get.FixPath(path);
             System.IO.StreamReader f = new System.IO.StreamReader(path);

             while (!f.EndOfStream)
             {
                 string level = f.ReadLine();
                 // Spaces are removed first, so "Level_0203 = 2;5;" becomes "Level_0203=2;5;" and
                 // splits into "Level_0203", "2", "5" and a trailing empty string, which is not
                 // read.
                 level = level.Replace(" ", "");
                 string[] values = level.Split('=', ';');
                 // The index is stored minus one, so 5 becomes 4. Add throws on a duplicate name,
                 // and int.Parse or the array access throws on a line without both numbers,
                 // including a blank line.
                 datas.Add(values[0], new TextureIndex(int.Parse(values[1]), int.Parse(values[2]) - 1));
             }

             return datas;
         }

    }
}
