/*
 * Runs the options popup, the inactive (in-game) state, the quit and restart confirmations, the
 * GreenlightState vote screen and the splash-screen fields of the menu state machine. The options
 * component's per-frame Update reads one axis change plus mouse and accept input, applies it to
 * the selected row (volume bars, vibration, bloom, fullscreen or resolution), then redraws bars,
 * checkmarks, resolution text and the dimming of rows that can't be used. The confirmation states
 * choose the next state in ProcessAction, then switch off the popup's control. InactiveState
 * pauses the game and shows the menu in OnLeave, and undoes this in OnEnter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IndieEngine;
using IndieEngine.Components;
using IndieEngine.Components.D2;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ProjectMercury;
using ProjectMercury.Emitters;
using ProjectMercury.Modifiers;
using ProjectMercury.Renderers;

namespace Oozi
{
    public partial class UIMenu : GameObject
    {
        //#########################################################################
        //#                            State Machine                              #
        //#########################################################################
        public partial class MenuStateMachineComponent : IndieEngine.Components.StateMachineComponent
        {
            //#########################################################################
            //#                               Options                                 #
            //#########################################################################
            public partial class OptionsState : PopupWindowState
            {
                public partial class UIOptionsComponent : UIMenu.MenuStateMachineComponent.PopupWindowState.UIPopupWindowComponent
                {
                    /// <summary>
                    /// Builds one checkbox as two middle-aligned images at the same position, a
                    /// background and a check mark, both children of Root; the ref parameters hand
                    /// both back so the caller can store them and Update can later hide the check
                    /// or dim them.
                    /// </summary>
                    public void CreateCheckbox(Vector2 position, ref D2Image check, ref D2Image background)
                    {
                        background = new D2Image(Root, UIMenu.Get.InterfaceTexture);
                        background.SetTextureCoords(UIMenu.Get.InterfaceTextureInfo, 21);
                        background.HorizontalAlignment = IndieEngine.Components.D2.D2Element.HorizontalAlignmentType.MIDDLE;
                        background.VerticalAlignment = IndieEngine.Components.D2.D2Element.VerticalAlignmentType.MIDDLE;
                        background.Position = position + new Vector2(0, 0);

                        check = new D2Image(Root, UIMenu.Get.InterfaceTexture);
                        check.SetTextureCoords(UIMenu.Get.InterfaceTextureInfo, 22);
                        check.HorizontalAlignment = IndieEngine.Components.D2.D2Element.HorizontalAlignmentType.MIDDLE;
                        check.VerticalAlignment = IndieEngine.Components.D2.D2Element.VerticalAlignmentType.MIDDLE;
                        check.Position = position + new Vector2(0, 0);
                    }

                    /// <summary>
                    /// Runs once per frame. The order matters: input for the selected row changes
                    /// the settings first, and every visual is then rebuilt from the stored
                    /// settings, so the screen always shows the current values whichever input
                    /// changed them.
                    /// </summary>
                    public override void Update(TimeSpan timeSpan)
                    {
                        base.Update(timeSpan);

                        // One signed step count from the main controller; every row below reads
                        // the same value, and the mouse code may overwrite it before any row uses
                        // it.
                        int axis = InputModule.Get.MainController.GetAxisChange(113730);

                        //Sound & Music volume changing
                        if (selectedItem == 0 || selectedItem == 1)
                        {
                            // value and b refer to whichever volume row is selected, sound for
                            // item 0 and music for item 1, so one block handles both rows.
                            float value = (selectedItem == 0) ? SoundModule.Get.UserSoundVolume : MusicModule.Get.UserMusicVolume;
                            List<D2Image> b = (selectedItem == 0) ? soundVolumeBar : musicVolumeBar;

                            if (InputModule.Get.MouseControl.IsButtonLeft)
                            {
                                for (int i = 0; i < b.Count; i++)
                                {
                                    // If the mouse is over bar i, axis becomes the number of steps
                                    // from the current level to bar i. For example, with
                                    // NumBarElements 10 and volume 0.3, pressing over bar 6 gives
                                    // round(6 - 3) = 3, so the volume rises to 0.6.
                                    if (b[i].IsInside(InputModule.Get.MouseControl.MousePosition, 0f))
                                    {
                                        axis = (int)Math.Round(i - value * NumBarElements);
                                    }
                                }

                                // moving to the right from the last option
                                Rectangle rightFinalArea = b.Last().targetRectangle;
                                // Moves the last bar's rectangle one width to the right, giving a
                                // strip past the end of the bar.
                                rightFinalArea.X += rightFinalArea.Width;
                                if (D2Element.IsInside(rightFinalArea, InputModule.Get.MouseControl.MousePosition, 0f))
                                {
                                    // Pressing in that strip sets axis to the number of steps left
                                    // to full volume: at 0.3 with 10 bars this is round(10 - 3) =
                                    // 7, which brings the value to 1.0.
                                    axis = (int)Math.Round(NumBarElements - value * NumBarElements);
                                }
                            }

                            // Only a nonzero axis changes the volume, so a frame without input
                            // leaves the stored setting alone.
                            if (axis != 0)
                            {
                                List<D2Image> b2 = (selectedItem == 0) ? soundVolumeBar : musicVolumeBar;
                                // On a decrease the removal effect plays at the last lit bar,
                                // value*N - 1. At 0.3 with 10 bars that is bar 2. Half a bar's
                                // size is added to centre the effect on the bar.
                                if (value > 0f && axis < 0)
                                {
                                    TheGame.Get.ParticleManager.TriggerParticle("menu_BarRemove", b2[(int)(value * NumBarElements - 1)].GetFinalPosition() + b2[0].Size * 0.5f);
                                }
                                // On an increase the add effect plays at the first unlit bar,
                                // value*N. At 0.3 with 10 bars that is bar 3.
                                if (value < 1f && axis > 0)
                                {
                                    TheGame.Get.ParticleManager.TriggerParticle("menu_BarAdd", b2[(int)(value * NumBarElements)].GetFinalPosition() + b2[0].Size * 0.5f);
                                }

                                // Each axis unit moves the volume by a tenth.
                                value += axis * 0.1f;
                                if (selectedItem == 0)
                                {
                                    SoundModule.Get.UserSoundVolume = value;
                                    // A sample plays only when sound volume changes, so the player
                                    // hears the new level. A music volume change plays nothing
                                    // here.
                                    Level.playSound("Star_Collect_01");
                                }
                                else
                                {
                                    MusicModule.Get.UserMusicVolume = value;
                                }
                            }
                        }

                        //Vibration - Toggle
                        if (selectedItem == 2
                            && PlatformModule.IsUsingGamePad &&
                            (
                                axis != 0 ||
                                InputModule.Get.MainController.getBool(InputModuleButtons.ACCEPT, true) ||
                                (InputModule.Get.MouseControl.IsNewClick() && IsHoveringItem)))
                        {
                            // Vibration changes only while a gamepad is in use. When it is
                            // switched on, a full-strength vibration plays at once as feedback.
                            Controller.VibrationsEnabled = !Controller.VibrationsEnabled;
                            if (Controller.VibrationsEnabled)
                                InputModule.Get.MainController.SetVibration(1f);
                            TheGame.Get.ParticleManager.TriggerParticle("menu_Checkbox", vibrationCheck.GetFinalPosition() + vibrationCheck.Size * .5f);
                        }

                        //Bloom - Toggle
                        if (selectedItem == 3
                            && (axis != 0 ||
                                InputModule.Get.MainController.getBool(InputModuleButtons.ACCEPT, true) ||
                                (InputModule.Get.MouseControl.IsNewClick() && IsHoveringItem)))
                        {
                            // Any nonzero axis, accept, or a fresh click on the hovered row flips
                            // bloom, so left and right both just toggle it.
                            Configuration.BloomEnabled = !Configuration.BloomEnabled;
                            TheGame.Get.ParticleManager.TriggerParticle("menu_Checkbox", bloomCheck.GetFinalPosition() + bloomCheck.Size * .5f);
                        }

                        //Fullscreen - Toggle
                        if (selectedItem == 4
                            && !UIMenu.Get.isPauseMenu
                            && (axis != 0 ||
                                InputModule.Get.MainController.getBool(InputModuleButtons.ACCEPT, true) ||
                                (InputModule.Get.MouseControl.IsNewClick() && IsHoveringItem)))
                        {
                            // Changing fullscreen raises screenOptionsChanged. Like resolution, it
                            // can't be changed from the pause menu.
                            screenOptionsChanged = true;
                            TheGame.Get.GameState.IsFullscreen = !TheGame.Get.GameState.IsFullscreen;
                            TheGame.Get.ParticleManager.TriggerParticle("menu_Checkbox", fullscreenCheck.GetFinalPosition() + bloomCheck.Size * .5f);
                        }

                        //Screen Resolution - Toggle
                        if (selectedItem == 5
                            && !UIMenu.Get.isPauseMenu
                            && (axis != 0 ||
                                InputModule.Get.MainController.getBool(InputModuleButtons.ACCEPT, true) ||
                                (((InputModule.Get.MouseControl.IsNewClick() ||
                                (InputModule.Get.MouseControl.IsButtonRight && !InputModule.Get.MouseControl.WasButtonRight)) && IsHoveringItem))))
                        {
                            // When the row is chosen by click or accept rather than by axis, a
                            // left click or accept steps forward and a right click steps back.
                            if (axis == 0) // mouse
                            {
                                if (InputModule.Get.MouseControl.IsNewClick() || InputModule.Get.MainController.getBool(InputModuleButtons.ACCEPT, true))
                                    axis = 1;
                                else
                                    axis = -1;
                            }

                            // The allowed range of display modes starts at the first mode wider
                            // than 1000. If no mode is that wide, it starts at index 0.
                            int minimumDisplayMode = 0;
                            int maximumDisplayMode = TheGame.Get.displayModes.Count - 1;
                            for (int displayMode = 0; displayMode < TheGame.Get.displayModes.Count; displayMode++)
                            {
                                if (TheGame.Get.displayModes[displayMode].Width > 1000)
                                {
                                    minimumDisplayMode = displayMode;
                                    break;
                                }
                            }
                            // The range ends one mode before the first one with width or height of
                            // 2048 or more. If no mode reaches that size, it ends at the last
                            // mode.
                            for (int displayMode = 0; displayMode < TheGame.Get.displayModes.Count; displayMode++)
                            {
                                if (TheGame.Get.displayModes[displayMode].Width >= 2048 || TheGame.Get.displayModes[displayMode].Height >= 2048)
                                {
                                    maximumDisplayMode = displayMode - 1;
                                    break;
                                }
                            }

                            // Steps from the current resolution's mode index and wraps at both
                            // ends. With an allowed range of 2 to 5, stepping +1 from 5 lands on 2
                            // and stepping -1 from 2 lands on 5.
                            int currentDisplayMode = TheGame.Get.FindDisplayMode(TheGame.Get.GameState.ScreenWidth, TheGame.Get.GameState.ScreenHeight);
                            currentDisplayMode += axis;
                            if (currentDisplayMode > maximumDisplayMode)
                                currentDisplayMode = minimumDisplayMode;
                            if (currentDisplayMode < minimumDisplayMode)
                                currentDisplayMode = maximumDisplayMode;

                            // Only the GameState size is written here, and screenOptionsChanged is
                            // raised.
                            TheGame.Get.GameState.ScreenWidth = TheGame.Get.displayModes[currentDisplayMode].Width;
                            TheGame.Get.GameState.ScreenHeight = TheGame.Get.displayModes[currentDisplayMode].Height;
                            screenOptionsChanged = true;
                        }

                        //Show sound/music volume indicator
                        for (int i = 0; i < NumBarElements; i++)
                        {
                            // Bar i is shown while the volume is above its midpoint 0.05 + 0.1*i.
                            // A volume of 0.3 shows bars 0 to 2, since 0.25 < 0.3 but 0.35 is not.
                            // A volume of 0.05 or less shows no bars.
                            soundVolumeBar[i].IsHidden = !(SoundModule.Get.UserSoundVolume > 0.05f + 0.1f * i);
                            musicVolumeBar[i].IsHidden = !(MusicModule.Get.UserMusicVolume > 0.05f + 0.1f * i);
                        }

                        //Show check/uncheck sprite
                        vibrationCheck.IsHidden = !Controller.VibrationsEnabled;
                        // Checkmarks follow the stored settings, not the input, so outside changes
                        // also show up here.
                        bloomCheck.IsHidden = !Configuration.BloomEnabled;
                        fullscreenCheck.IsHidden = !TheGame.Get.GameState.IsFullscreen;

                        //Update resolution text
                        resolutionText.Text.Clear();
                        // Rebuilds the label as width:height, for example 1920:1080. ProcessText
                        // is then called so the new text is laid out.
                        resolutionText.Text.Append(TheGame.Get.GameState.ScreenWidth);
                        resolutionText.Text.Append(":");
                        resolutionText.Text.Append(TheGame.Get.GameState.ScreenHeight);
                        resolutionText.ProcessText();

                        // Alpha 120 dims a row that can't be used: vibration without a gamepad,
                        // and the fullscreen and resolution rows in the pause menu. Usable rows
                        // get full alpha 0xFF.
                        vibrationBackground.AlphaModifier =
                            options[2].Parent.AlphaModifier =
                            PlatformModule.IsUsingGamePad ? (byte)0xFF : (byte)120;

                        fullscreenBackground.AlphaModifier =
                        fullscreenCheck.AlphaModifier =
                        options[4].Parent.AlphaModifier =
                            UIMenu.Get.isPauseMenu ? (byte)120 : (byte)0xFF;

                        resolutionText.AlphaModifier =
                            options[5].Parent.AlphaModifier =
                            UIMenu.Get.isPauseMenu ? (byte)120 : (byte)0xFF;

                        // This runs after the checkmark update above, so without a gamepad the
                        // vibration check stays hidden whatever the setting.
                        if (!PlatformModule.IsUsingGamePad)
                        {
                            vibrationCheck.IsHidden = true;
                        }
                    }
                }
            }

            //#########################################################################
            //#                           Inactive State                              #
            //#########################################################################
            public class InactiveState : State
            {
                /// <summary>
                /// Each frame it checks the menu-open input. On Xbox a gamepad that is not
                /// connected also counts. It shifts to MainMenuState only when the owner allows
                /// entering the menu.
                /// </summary>
                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);

                    // The conditions are ORed together, so any one source is enough to open the
                    // menu.
                    bool startConditions = false;

                    // keyboard
                    startConditions |= InputModule.Get.MainController.getBool(736552, true);

                    // gamepad
                    if (PlatformModule.IsXbox)
                    {
                        // On Xbox, losing the main player's gamepad opens the menu as well.
                        startConditions |= !GamePad.GetState(InputModule.Get.MainPlayerIndex).IsConnected;
                    }

                    // CanEnterMenu guards the shift even when input asks for it.
                    if (startConditions && ((UIMenu)machine.Owner).CanEnterMenu)
                    {
                        // Shifting here triggers this state's OnLeave, which pauses the game and
                        // shows the menu.
                        Shift(typeof(MainMenuState));
                    }

                    ((UIMenu)machine.Owner).buttons.AlphaModifier = 0;

                    // The menu background is hidden once its animation ends. OnEnter starts
                    // animation 2 there, so it plays through before the background disappears.
                    if (((UIMenu)machine.Owner).Background.GameScreenElement.isEnded())
                    {
                        ((UIMenu)machine.Owner).Background.IsHidden = true;
                    }
                }

                /// <summary>
                /// Passes the owning state machine to the base State.
                /// </summary>
                public InactiveState(IndieEngine.Components.StateMachineComponent owner)
                    : base(owner)
                { }

                /// <summary>
                /// Leaving gameplay for the menu: pauses the game, shows the buttons, starts
                /// background animation 0, frees the mouse, shows the cursor and hides the level's
                /// own interface.
                /// </summary>
                public override void OnLeave(State nextState)
                {
                    base.OnLeave(nextState);
                    // Both pause flags are set together. OnEnter clears both again.
                    TheGame.Get.IsPaused = true;
                    TheGame.Get.pause = true;
                    ((UIMenu)machine.Owner).SetButtonsVisible(true);
                    ((UIMenu)machine.Owner).Background.GameScreenElement.PlayAnimation(0);
                    ((UIMenu)machine.Owner).Background.IsHidden = false;
                    // The mouse is unpinned and its offsets reset, so the menu cursor does not
                    // jump by motion gathered while it was pinned.
                    InputModule.Get.MouseControl.PinMouse = false;
                    InputModule.Get.MouseControl.ResetOffsets();

                    // Running Update and PreUpdate once with zero time brings the cursor up to
                    // date at once, before the next regular frame.
                    UIMenu.Get.cursor.IsHidden = false;
                    UIMenu.Get.cursor.Update(TimeSpan.Zero);
                    UIMenu.Get.cursor.PreUpdate();
                    Level.Get.SetInterfaceHidden(true);
                }
                /// <summary>
                /// Returning to gameplay undoes OnLeave: unpauses, hides buttons and cursor, plays
                /// background animation 2, pins the mouse again and shows the level interface.
                /// </summary>
                public override void OnEnter(State previousState)
                {
                    // The base handler runs before the pause flags are cleared.
                    base.OnEnter(previousState);
                    TheGame.Get.IsPaused = false;
                    TheGame.Get.pause = false;
                    ((UIMenu)machine.Owner).SetButtonsVisible(false);
                    ((UIMenu)machine.Owner).Background.GameScreenElement.PlayAnimation(2);
                    // The mouse is pinned again, with offsets reset so the game does not see a
                    // jump left over from menu use.
                    InputModule.Get.MouseControl.PinMouse = true;
                    InputModule.Get.MouseControl.ResetOffsets();

                    UIMenu.Get.cursor.IsHidden = true;
                    Level.Get.SetInterfaceHidden(false);
                }
            }



            //#########################################################################
            //#                       Confirm Quit State                              #
            //#########################################################################
            public class ConfirmQuitState : PopupWindowState
            {
                /// <summary>
                /// Each confirm state makes its own popup component, owned by the machine's owner.
                /// </summary>
                public ConfirmQuitState(IndieEngine.Components.StateMachineComponent machine) : base(machine)
                {
                    uiComponent = new UIConfirmQuitComponent(machine.Owner);
                }

                /// <summary>
                /// Back and no return to MainMenuState. For yes, the first branch that matches is
                /// used: pause menu returns to the game's menu, demo goes to DemoExitState,
                /// external links allowed goes to GreenlightState, otherwise the game exits. The
                /// base handler always runs afterwards.
                /// </summary>
                public override void ProcessAction(string action)
                {
                    if (action.Equals("menu_back") || action.Equals("no"))
                    {
                        CloseAndGoToState(typeof(UIMenu.MenuStateMachineComponent.MainMenuState));
                    }
                    if (action.Equals("yes"))
                    {
                        if ((machine.Owner as UIMenu).isPauseMenu)
                        {
                            TheGame.Get.ReturnToAppropriateMenu();
                        }
                        else if (TheGame.Get.IsDemo)
                        {
                            CloseAndGoToState(typeof(DemoExitState));
                        }
                        else if (!TheGame.Get.NoExternalLinks)
                        {
                            CloseAndGoToState(typeof(GreenlightState));
                        }
                        else
                        {
                            TheGame.Get.Exit();
                        }
                        // After yes, the popup's control is switched off on every branch.
                        uiComponent.ControlEnabled = false;
                    }
                    base.ProcessAction(action);
                }

                /// <summary>
                /// A two-button popup: NO on the left, YES on the right, laid out horizontally
                /// under a message image.
                /// </summary>
                private class UIConfirmQuitComponent : UIMenu.MenuStateMachineComponent.PopupWindowState.UIPopupWindowComponent
                {
                    public UIConfirmQuitComponent(IndieEngine.GameObject owner)
                        : base(owner, 21/*are you sure you want to quit?*/, false)
                    {
                        OptionHeight = 40f;
                        // The window is moved 56 down, and the buttons are then placed 180 to
                        // either side with opposite vertical offsets of 20.
                        Root.Position += new Vector2(0, 56);

                        // Options are added NO first, so NO is item 0 and YES is item 1 in the
                        // horizontal order.
                        AddOption(CreateSmallButtonBackground(), 32 /*NO*/, "no", "");
                        options.Last().Parent.Position += new Vector2(-180f, 20f);
                        AddOption(CreateSmallButtonBackground(), 31 /*YES*/, "yes", "");
                        options.Last().Parent.Position += new Vector2(180f, -20);

                        // Horizontal traversal lets left and right move between the two buttons.
                        traversionAxis = TraversionAxis.Horizontal;
                        optionsGroup.Position = new Vector2(0, 45);

                        // The message image is a fixed cell of the language texture, drawn centred
                        // 20 above the window's middle.
                        D2Image image = new D2Image(Root, UIMenu.Get.LanguageTexture); image.SetTextureCoords(UIMenu.Get.LanguageTextureInfo, 42);
                        image.HorizontalAlignment = D2Element.HorizontalAlignmentType.MIDDLE;
                        image.VerticalAlignment = D2Element.VerticalAlignmentType.MIDDLE;
                        image.Position = new Vector2(0, -20);
                    }
                }
            }

            //#########################################################################
            //#             Restart Confirm State                                     #
            //#########################################################################
            private class ConfirmRestartState : PopupWindowState
            {
                /// <summary>
                /// Same shape as ConfirmQuitState, with its own restart popup component.
                /// </summary>
                public ConfirmRestartState(IndieEngine.Components.StateMachineComponent machine) : base(machine)
                {
                    uiComponent = new UIConfirmRestartComponent(machine.Owner);
                }

                /// <summary>
                /// Back or no goes to MainMenuState. Yes clears the checkpoint state, resets the
                /// level, closes to InactiveState, which resumes play, and turns off the popup's
                /// control.
                /// </summary>
                public override void ProcessAction(string action)
                {
                    if (action.Equals("menu_back") || action.Equals("no"))
                    {
                        CloseAndGoToState(typeof(UIMenu.MenuStateMachineComponent.MainMenuState));
                    }
                    if (action.Equals("yes"))
                    {
                        // The checkpoint state is cleared before resetLevel runs.
                        TheGame.Get.level.clearCheckpointState();
                        TheGame.Get.level.resetLevel();
                        CloseAndGoToState(typeof(InactiveState));
                        uiComponent.ControlEnabled = false;
                    }
                    base.ProcessAction(action);
                }

                /// <summary>
                /// Same layout as the quit popup, with the message 46 and a message image from the
                /// second language texture.
                /// </summary>
                private class UIConfirmRestartComponent : UIMenu.MenuStateMachineComponent.PopupWindowState.UIPopupWindowComponent
                {
                    /// <summary>
                    /// As with the quit popup, the two numbers select text; their inline comments
                    /// name them.
                    /// </summary>
                    public UIConfirmRestartComponent(IndieEngine.GameObject owner)
                        : base(owner, 46/*Are you sure you want to restart this level?*/, false)
                    {
                        OptionHeight = 40f;
                        Root.Position += new Vector2(0, 56);

                        // As in the quit popup, NO is item 0 on the left and YES is item 1 on the
                        // right.
                        AddOption(CreateSmallButtonBackground(), 32 /*NO*/, "no", "");
                        options.Last().Parent.Position += new Vector2(-180f, 20f);
                        AddOption(CreateSmallButtonBackground(), 31 /*YES*/, "yes", "");
                        options.Last().Parent.Position += new Vector2(180f, -20);

                        traversionAxis = TraversionAxis.Horizontal;
                        optionsGroup.Position = new Vector2(0, 45);

                        // Uses the second language texture set, cell 1, for the restart question.
                        D2Image image = new D2Image(Root, UIMenu.Get.LanguageTexture2); image.SetTextureCoords(UIMenu.Get.LanguageTextureInfo2, 1);
                        image.HorizontalAlignment = D2Element.HorizontalAlignmentType.MIDDLE;
                        image.VerticalAlignment = D2Element.VerticalAlignmentType.MIDDLE;
                        image.Position = new Vector2(0, -20);
                    }
                }
            }

            //#########################################################################
            //#                       Greenlight State                                #
            //#########################################################################
            public class GreenlightState : State
            {
                /// <summary>
                /// A movie with show, idle and hide animations, indices 0, 1 and 2 in that order,
                /// plus YES and NO buttons that show only their images. The selected one is drawn
                /// larger.
                /// </summary>
                public class UIGreenlightComponent : D2OoziChoiceMenuComponent
                {
                    /// <summary>
                    /// PlayingMovie is public, so GreenlightState can drive its animations.
                    /// </summary>
                    public D2GameScreenElement PlayingMovie;
                    /// <summary>
                    /// time is a phase in radians, kept in 0 to 2π, and is reset when the selection
                    /// changes.
                    /// </summary>
                    private float time;
                    /// <summary>
                    /// prevSelection holds the last frame's selection, so a change can be seen.
                    /// </summary>
                    private int prevSelection;

                    public UIGreenlightComponent(IndieEngine.GameObject owner) : base(owner)
                    {
                        PlayingMovie = new D2GameScreenElement(Root, new GameScreenElement(
                            "skel/Worlds/Movies/Greenlight_Intro_01/Greenlight_Intro_01_Show",
                            "skel/Worlds/Movies/Greenlight_Intro_01/Greenlight_Intro_01_Idle",
                            "skel/Worlds/Movies/Greenlight_Intro_01/Greenlight_Intro_01_Hide"));
                        // The movie starts hidden; GreenlightState.OnEnter reveals it.
                        PlayingMovie.AlignToCenter();
                        PlayingMovie.IsHidden = true;

                        AddOption(CreateSmallButtonBackground(), 31 /*YES*/, "yes", "");
                        Vector2 mov = new Vector2(-296, 14);
                        // Both buttons share the offset mov plus their own shift. YES ends up at
                        // (-376, 258) and NO at (-106, 210) relative to where AddOption placed
                        // them.
                        options.Last().Parent.Position += mov + new Vector2(-80, 244);
                        // Each button gets an image child on its option's parent. The option
                        // element itself is scaled 1.6 and made fully transparent, so only the
                        // image is seen.
                        D2Image img0 = new D2Image(options.Last().Parent, UIMenu.Get.buttonVoteYes);
                        img0.PositionModifier = new Vector2(0, 0);
                        img0.AlignToCenter();
                        options.Last().Scale = 1.6f;
                        options.Last().AlphaModifier = 0;

                        AddOption(CreateSmallButtonBackground(), 32 /*NO*/, "no", "");
                        options.Last().Parent.Position += mov + new Vector2(+190, 196);
                        D2Image img = new D2Image(options.Last().Parent, UIMenu.Get.buttonVoteNo);
                        img.AlignToCenter();
                        img.PositionModifier = new Vector2(0, 0);
                        options.Last().Scale = 1.6f;
                        options.Last().AlphaModifier = 0;

                        // Horizontal traversal lets left and right move between the two buttons.
                        traversionAxis = TraversionAxis.Horizontal;
                        optionsGroup.Position = new Vector2(0, 45);

                        // move to front
                        Root.RemoveChild(optionsGroup);
                        // Removing and adding optionsGroup again puts it last among Root's
                        // children, after the movie that was added first.
                        Root.AddChild(optionsGroup);
                    }

                    /// <summary>
                    /// Advances the phase and wraps it by subtracting 2π. The phase jumps to 0.2
                    /// when the selection changes. Then it scales the third child of each option's
                    /// parent to 1.3 for the selected option and 1 for the others.
                    /// </summary>
                    public override void Update(TimeSpan timeSpan)
                    {
                        base.Update(timeSpan);
                        time += Extensions.TotalSecondsF(timeSpan);
                        if (time > 2 * (float)Math.PI)
                        {
                            time -= 2 * (float)Math.PI;
                        }

                        if (prevSelection != selectedItem)
                        {
                            time = 0.2f;
                        }
                        prevSelection = selectedItem;

                        for (int i = 0; i < options.Count; i++)
                        {
                            D2Element e = options[i];
                            float extra = 1;
                            if (i == selectedItem)
                                extra = 1.3f;
                            // Children[2] relies on the child order each option's parent had when
                            // built.
                            e.Parent.Children[2].Scale = extra;
                        }
                    }
                }

                /// <summary>
                /// This state's component is separate from the popup uiComponent used by the
                /// confirm states.
                /// </summary>
                UIGreenlightComponent uiComponent;
                /// <summary>
                /// previousState records the state that opened this one, so Update can decide what
                /// to do after the hide animation.
                /// </summary>
                State previousState;
                public GreenlightState(IndieEngine.Components.StateMachineComponent machine) : base(machine)
                {
                    uiComponent = new UIGreenlightComponent(machine.Owner);
                }

                /// <summary>
                /// Drives the movie: when show (0) ends it loops idle (1), and when hide (2) ends
                /// it leaves. Coming from ConfirmQuitState exits the game; anything else shifts to
                /// WaitForMenuReadyState.
                /// </summary>
                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);

                    if (uiComponent.PlayingMovie.GameScreenElement.PlayedAnimation == 0 &&
                        uiComponent.PlayingMovie.GameScreenElement.isEnded())
                    {
                        uiComponent.PlayingMovie.GameScreenElement.PlayAnimation(1);
                    }
                    if (uiComponent.PlayingMovie.GameScreenElement.PlayedAnimation == 2 &&
                        uiComponent.PlayingMovie.GameScreenElement.isEnded())
                    {
                        if (previousState is ConfirmQuitState)
                        {
                            TheGame.Get.Exit();
                            // Returns straight after Exit, so no state shift follows it.
                            return;
                        }
                        Shift(typeof(WaitForMenuReadyState));
                    }
                }

                /// <summary>
                /// previousState is stored before the base handler runs.
                /// </summary>
                public override void OnEnter(State previousState)
                {
                    this.previousState = previousState;
                    base.OnEnter(previousState);
                    uiComponent.Enabled = true;
                    ((UIMenu)machine.Owner).buttons.AlphaModifier = 0;
                    base.OnEnter(previousState);
                    // Hides the game-screen fade overlay, then starts the show animation from the
                    // beginning.
                    TheGame.Get.gameScreenFadeInOut.Visible = false;
                    uiComponent.PlayingMovie.IsHidden = false;
                    uiComponent.PlayingMovie.GameScreenElement.PlayAnimation(0);
                    // Scales to fit a 1080×700 layout into the viewport, taking the smaller ratio.
                    // A 1920×1080 viewport gives min(1.78, 1.54) ≈ 1.54.
                    uiComponent.Root.Scale = Math.Min(GraphicsModule.Get.ViewportSize.X / 1080.0f, GraphicsModule.Get.ViewportSize.Y / 700.0f);
                    // Makes the buttons visible again; ProcessAction sets them transparent.
                    uiComponent.optionsGroup.AlphaModifier = 255;
                }

                /// <summary>
                /// The component is disabled before the base handler runs.
                /// </summary>
                public override void OnLeave(State nextState)
                {
                    uiComponent.Enabled = false;
                    base.OnLeave(nextState);
                }

                /// <summary>
                /// Both answers start the hide animation and make the buttons transparent. Update
                /// then leaves once the hide ends. Yes also opens a web page through the operating
                /// system's shell. The base handler always runs.
                /// </summary>
                public override void ProcessAction(string action)
                {
                    if (action.Equals("menu_back") || action.Equals("no"))
                    {
                        // PlayAnimationOnce is used here, so hide is not looped; Update waits for
                        // it to end.
                        uiComponent.PlayingMovie.GameScreenElement.PlayAnimationOnce(2);
                        uiComponent.optionsGroup.AlphaModifier = 0;
                    }
                    if (action.Equals("yes"))
                    {
                        uiComponent.PlayingMovie.GameScreenElement.PlayAnimationOnce(2);
                        // Process.Start hands the address to the shell, which opens it outside the
                        // game.
                        System.Diagnostics.Process.Start("http://www.vote.example");
                        uiComponent.optionsGroup.AlphaModifier = 0;
                    }
                    base.ProcessAction(action);
                }
            }
            //#########################################################################
            //#                       Splash Screen State                             #
            //#########################################################################
            public partial class SplashScreenState : State
            {
                /// <summary>
                /// targetScreenTime is fixed at 4.0. The other fields hold the splash component,
                /// which screen and movie are showing, and the time spent on them.
                /// </summary>
                private const float targetScreenTime = 4.0f;
                private UISplashScreenComponent uiComponent;
                private int currentScreen;
                private float currentScreenTime;
                private float animationTime;
                private int currentMovie;
            }
         
        }
    }
}
