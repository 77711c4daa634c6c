using IndieEngine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;

namespace Oozi
{
    internal class KeyPressedHelper
    {
        Keys key;

        public KeyPressedHelper(Keys key)
        {
            this.key = key;
        }

        public KeyAction action;

        /// <summary>
        /// Fires only on the frame the key goes from up to down. Holding the key never repeats the
        /// action, and a null action is ignored.
        /// </summary>
        public void isPressed(KeyboardState newKeys, KeyboardState oldKeys)
        {
            if (newKeys.IsKeyDown(key) && !(oldKeys.IsKeyDown(key)))
            {
                if (action != null)
                {
                    action();
                }
            }
        }
    }

    public class GameKeyboard : GameComponent
    {

        public KeyboardState oldKeys;
        public KeyboardState newKeys;
        public MouseState oldMouseState;
        public GamePadState oldGamePadState;

        List<KeyPressedHelper> keys = new List<KeyPressedHelper>();


        KeyPressedHelper level1Key = new KeyPressedHelper(Keys.D1);
        KeyPressedHelper level2Key = new KeyPressedHelper(Keys.D2);
        KeyPressedHelper level3Key = new KeyPressedHelper(Keys.D3);
        KeyPressedHelper level4Key = new KeyPressedHelper(Keys.D4);
        KeyPressedHelper level5Key = new KeyPressedHelper(Keys.D5);
        KeyPressedHelper level6Key = new KeyPressedHelper(Keys.D6);
        KeyPressedHelper level7Key = new KeyPressedHelper(Keys.D7);
        KeyPressedHelper level8Key = new KeyPressedHelper(Keys.D8);

        KeyPressedHelper restartKey = new KeyPressedHelper(Keys.E);
        KeyPressedHelper pauseKey = new KeyPressedHelper(Keys.P);

        KeyPressedHelper showPerformanceLog = new KeyPressedHelper(Keys.T);
        KeyPressedHelper showInfo = new KeyPressedHelper(Keys.I);
        KeyPressedHelper showGrid = new KeyPressedHelper(Keys.G);
        KeyPressedHelper showRegions = new KeyPressedHelper(Keys.R);
        KeyPressedHelper showCollisions = new KeyPressedHelper(Keys.C);
        KeyPressedHelper showStatistics = new KeyPressedHelper(Keys.S);
        KeyPressedHelper showLogs = new KeyPressedHelper(Keys.L);
        KeyPressedHelper loadConfFromFile = new KeyPressedHelper(Keys.F5);

        KeyPressedHelper downMusicVolume = new KeyPressedHelper(Keys.OemOpenBrackets);
        KeyPressedHelper upMusicVolume = new KeyPressedHelper(Keys.OemCloseBrackets);
        KeyPressedHelper downFxVolume = new KeyPressedHelper(Keys.PageDown);
        KeyPressedHelper upFxVolume = new KeyPressedHelper(Keys.PageUp);

        TheGame Game;
        
        /// <summary>
        /// The constructor adds this component to the game's list itself, so callers must not add
        /// it again.
        /// </summary>
        public GameKeyboard(TheGame game)
            : base(game)
        {
            Game = game;
            Game.Components.Add(this);
        }

        public override void Initialize()
        {
            keys.Add(pauseKey);
            keys.Add(showInfo);
            keys.Add(showPerformanceLog);
            keys.Add(showCollisions);
            keys.Add(showGrid);
            keys.Add(showLogs);
            keys.Add(showRegions);
            keys.Add(showStatistics);
            keys.Add(loadConfFromFile);

            keys.Add(level1Key);
            keys.Add(level2Key);
            keys.Add(level3Key);
            keys.Add(level4Key);
            keys.Add(level5Key);
            keys.Add(level6Key);
            keys.Add(level7Key);
            keys.Add(level8Key);

            keys.Add(upMusicVolume);
            keys.Add(downMusicVolume);
            keys.Add(upFxVolume);
            keys.Add(downFxVolume);

            // Actions are bound here, not in field initializers, because they need the game
            // instance. A helper with no action does nothing when pressed.
            pauseKey.action = Game.togglePause;
            restartKey.action = TheGame.Get.RestartLevel;
            showCollisions.action = Configuration.toggleShowCollisions;
            showGrid.action = Configuration.toggleShowGrid;
            showLogs.action = Configuration.toggleShowLog;
            showRegions.action = Configuration.toggleShowRegions;
            showStatistics.action = Configuration.toggleShowStatistics;
            showInfo.action = Configuration.toggleShowInfo;
            showPerformanceLog.action = Configuration.toggleShowPerformanceLog;
            loadConfFromFile.action = Configuration.loadFromFile;



            level1Key.action = Game.loadMap1;
            level2Key.action = Game.loadMap2;
            level3Key.action = Game.loadMap3;
            level4Key.action = Game.loadMap4;
            level5Key.action = Game.loadMap5;
            level6Key.action = Game.loadMap6;
            level7Key.action = Game.loadMap7;
            level8Key.action = Game.loadMap8;

            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            newKeys = InputModule.Get.keyboardState;

            // The gamepad is read every frame, even outside development mode, so the stored
            // previous state is always one frame old.
            GamePadState newGamePadState = GamePad.GetState(InputModule.Get.MainPlayerIndex);

            // Debug hotkeys need both development mode and a non-final build.
            if (Configuration.DEVELOPMENT_MODE && !PlatformModule.IsFinal)
            {
                pauseKey.isPressed(newKeys, oldKeys);
                showCollisions.isPressed(newKeys, oldKeys);
                showGrid.isPressed(newKeys, oldKeys);
                showLogs.isPressed(newKeys, oldKeys);
                showRegions.isPressed(newKeys, oldKeys);
                showStatistics.isPressed(newKeys, oldKeys);
                showInfo.isPressed(newKeys, oldKeys);
                showPerformanceLog.isPressed(newKeys, oldKeys);
                loadConfFromFile.isPressed(newKeys, oldKeys);

                level1Key.isPressed(newKeys, oldKeys);
                level2Key.isPressed(newKeys, oldKeys);
                level3Key.isPressed(newKeys, oldKeys);
                level4Key.isPressed(newKeys, oldKeys);
                level5Key.isPressed(newKeys, oldKeys);
                level6Key.isPressed(newKeys, oldKeys);
                level7Key.isPressed(newKeys, oldKeys);
                level8Key.isPressed(newKeys, oldKeys);
                restartKey.isPressed(newKeys, oldKeys);

                upFxVolume.isPressed(newKeys, oldKeys);
                downFxVolume.isPressed(newKeys, oldKeys);
                upMusicVolume.isPressed(newKeys, oldKeys);
                downMusicVolume.isPressed(newKeys, oldKeys);

                // This check has no previous-state test, so the flag is set on every frame F1 is
                // held. Nothing here sets it back.
                if (newKeys.IsKeyDown(Keys.F1))
                {
                    Configuration.ParticleDevelopmentEnabled = true;
                }

                if (newKeys.IsKeyDown(Keys.F2) && !oldKeys.IsKeyDown(Keys.F2))
                {
                    Configuration.NewCamera = !Configuration.NewCamera;
                }

                if (newKeys.IsKeyDown(Keys.F3) && !oldKeys.IsKeyDown(Keys.F3))
                {
                    Configuration.SlowDown = !Configuration.SlowDown;
                }

                // F4 and the DPad Down button both toggle immortality, each only on a new press.
                if ((newKeys.IsKeyDown(Keys.F4)  && !oldKeys.IsKeyDown(Keys.F4)) || (newGamePadState.IsButtonDown(Buttons.DPadDown) && oldGamePadState.IsButtonUp(Buttons.DPadDown)))
                {
                    Configuration.Immortality = !Configuration.Immortality;
                }
                

                // F8 is read as held, not as a new press, so scrolling lasts as long as the key
                // stays down.
                bool scrollMode = newKeys.IsKeyDown(Keys.F8);

                // F6 and DPad Right both move to the next checkpoint, each only on a new press.
                if ((newKeys.IsKeyDown(Keys.F6) && !oldKeys.IsKeyDown(Keys.F6)) || (newGamePadState.IsButtonDown(Buttons.DPadRight) && oldGamePadState.IsButtonUp(Buttons.DPadRight)))
                {
                    TheGame.Get.level.MoveToNextCheckpoint();
                }

                if (newKeys.IsKeyDown(Keys.F7) && !oldKeys.IsKeyDown(Keys.F7))
                {
                    Configuration.SpeedUp = !Configuration.SpeedUp;
                }

                if (scrollMode)
                {
                    // The Y component is multiplied by -1 to flip the vertical axis of the
                    // controller vector before it moves the camera.
                    var keyboardMove = InputModule.Get.MainController.getVector2(1) * new Vector2(1, -1);
                    // The speed is 1400 units per second, scaled by frame time. For example, full
                    // input for 0.5 s moves the offset by 700.
                    TheGame.Get.level.levelScreenCamera.scrollModeOffset += keyboardMove * 1400f * gameTime.ElapsedSeconds();

                    TheGame.Get.level.levelScreenCamera.setZoomRequired(2000);

                    // Player input stays off while scrolling, so the controller moves only the
                    // camera.
                    TheGame.Get.level.player.DisableInput = true;

                    TheGame.Get.ParticleManager.TriggerParticle("starCollectYellow", TheGame.Get.level.player.world.toVector2() + TheGame.Get.level.levelScreenCamera.scrollModeOffset);

                }

                // The frame F8 is released (down last frame, up now), the camera offset is added
                // to the player's position. Then the offset is cleared, input comes back and zoom
                // returns to 1100.
                if (!scrollMode && oldKeys.IsKeyDown(Keys.F8))
                {
                    // The offset must be added to the player's position before it is reset to
                    // zero, or the scrolled distance is lost.
                    TheGame.Get.level.player.world += TheGame.Get.level.levelScreenCamera.scrollModeOffset.toVector3();
                    TheGame.Get.level.player.DisableInput = false;
                    TheGame.Get.level.levelScreenCamera.scrollModeOffset = Vector2.Zero;
                    TheGame.Get.level.levelScreenCamera.setZoomRequired(1100);
                }
            }

            // The null check must come first, because waitingForAnyKey is read from the level.
            if (Game.level != null && Game.level.waitingForAnyKey)
            {
                if (InputModule.Get.MainController.getBool(InputModuleButtons.ACCEPT, true) ||
                    InputModule.Get.MainController.getBool(PlayerControlKeys.ACTION_BACK, true) ||
                    InputModule.Get.MainController.getBool(3, true) ||
                    InputModule.Get.MouseControl.IsNewClick())
                {
                    handleAnyKey();
                }
            }
            
            // Store the previous states only after every check has run. Each edge test compares
            // this frame to the last one, so storing earlier would hide every new press.
            oldKeys = newKeys;
            oldMouseState = InputModule.Get.mouseState;
            oldGamePadState = newGamePadState;
        }

        /// <summary>
        /// The tutorial has priority. One press closes only one screen, so a level-complete screen
        /// behind the tutorial needs another press.
        /// </summary>
        public void handleAnyKey()
        {
            if (Game.level.isTutorialTablePresented())
            {
                Game.level.hideTutorialTable();
            }
            else if (Game.level.isLevelComplete())
            {
                Game.level.hideLevelComplete();
            }
        }
    }
}
