/*
 * Implements several popups of the main menu state machine as nested states of
 * MenuStateMachineComponent. Each state builds its UI component in its constructor, turns input
 * into action strings passed to ProcessAction, moves on with CloseAndGoToState, and then always
 * hands the action to the base ProcessAction. The level choice component's Update turns wheel,
 * slider drag, hover and arrow clicks into a row offset and a selected item, on a list where each
 * world's items follow a separator row. The arcade and story lists share that component but differ
 * in level mapping and unlock rules. The options state saves on leaving and reapplies the display
 * mode only when a screen option changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IndieEngine.Components;
using IndieEngine;
using Oozi.Model;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using IndieEngine.Components.D2;

namespace Oozi
{
    public partial class UIMenu : GameObject
    {
        public partial class MenuStateMachineComponent : StateMachineComponent
        {
            public partial class LevelChoiceState : PopupWindowState
            {
                public partial class UILevelChoiceComponent : UIPopupWindowComponent
                {
                    /// <summary>
                    /// Runs each frame. It merges scroll wheel, slider drag, hover and arrow clicks
                    /// into a scroll offset counted in rows and a selected item index. It then
                    /// scrolls so the selection stays inside an 8-row window, moves the slider and
                    /// hides every row outside the window. Rows include one separator row before
                    /// each world's items, so row numbers and item indices differ.
                    /// </summary>
                    public override void Update(TimeSpan timeSpan)
                    {
                        base.Update(timeSpan);

                        int selectedBefore = selectedItem;
                        int offsetChange = 0;
                        // Only the sign of the wheel delta is used, so any wheel movement in a
                        // frame scrolls exactly one row. A positive delta lowers offset and a
                        // negative one raises it.
                        int offsetAfterScroll = -Math.Sign(InputModule.Get.MouseControl.ScrollWheelValue - InputModule.Get.MouseControl.PreviousScrollWheelValue);
                        // Add offsetAfterScroll to offset 
                        offset += offsetAfterScroll;

                        if (ControlEnabled)
                        {
                            //Set grab position
                            if (InputModule.Get.MouseControl.IsNewClick() && slider != null && slider.IsInside(InputModule.Get.MouseControl.MousePosition))
                                sliderGrabPosition = InputModule.Get.MouseControl.MousePosition;

                            //Update slider while grab position is active
                            if (InputModule.Get.MouseControl.IsButtonLeft)
                            {
                                // Vector2.Zero means no grab is active. A grab starts only with a
                                // new click inside the slider and is cleared as soon as the left
                                // button is up.
                                if (sliderGrabPosition != Vector2.Zero)
                                {
                                    //Calculate offsetAfterSlider
                                    int offsetAfterSlider = (int)Math.Round((InputModule.Get.MouseControl.MousePosition.Y - sliderGrabPosition.Y) / ((1f / (options.Count - 1)) * 173f));

                                    //Add offsetAfterSlider to position and mouse grab to prevent "stuck" slider
                                    if (offsetAfterSlider != 0)
                                    {
                                        // The divisor is the pixel distance per item on the
                                        // 173-pixel track. With 21 options it is 173/20 = 8.65, so
                                        // an 18-pixel drag rounds to 2 items. Both offset and
                                        // offsetChange get the step, so the list and the selection
                                        // move together.
                                        offset += offsetAfterSlider;
                                        offsetChange += offsetAfterSlider;
                                        // Re-anchoring at the current mouse position makes the
                                        // next frame measure only new movement, so the same drag
                                        // distance is not applied twice.
                                        sliderGrabPosition = InputModule.Get.MouseControl.MousePosition;
                                    }
                                }
                            }
                            else
                                sliderGrabPosition = Vector2.Zero;


                            //Update selected item after interaction with slider & levels
                            offset = MathHelper.Clamp(offset, 0, traversionList.Count - 8 + 4);
                            // Offset has just been clamped to 0..Count-4. Hovering a visible entry
                            // replaces any slider change, because offsetChange is set so the
                            // selection lands exactly on that entry. A new click also runs the
                            // entry's first key-pressed action. Entries with AlphaModifier 0 are
                            // scrolled out and ignored.
                            for (int i = 0; i < traversionList.Count; i++)
                            {
                                if (traversionList[i].IsInside(InputModule.Get.MouseControl.MousePosition) && traversionList[i].Parent.AlphaModifier > 0)
                                {
                                    offsetChange = i - selectedItem;

                                    if (InputModule.Get.MouseControl.IsNewClick())
                                        ProcessAction(traversionList[i].OnKeyPressedActions[0].Value);
                                }
                            }
							// Arrow clicks add to offsetChange after the hover pass, so an arrow
							// click moves the selection one step from wherever hover put it.
							if (InputModule.Get.MouseControl.IsNewClick()) {
								if (arrowUpProxy.IsInside(InputModule.Get.MouseControl.MousePosition)) {
									offsetChange -= 1;
								}
								if (arrowDownProxy.IsInside(InputModule.Get.MouseControl.MousePosition)) {
									offsetChange += 1;
								}
							}
                            // Clamping keeps selectedItem a valid index into traversionList, which
                            // the select and deselect calls below index with.
                            selectedItem = MathHelper.Clamp(selectedItem + offsetChange, 0, traversionList.Count - 1);
							

                            if (selectedBefore != selectedItem)
                            {
                                // A previous value of -1 means nothing was selected, so there is
                                // nothing to deselect.
                                if (selectedBefore != -1)
                                    OnElementDeselected(traversionList[selectedBefore]);

                                OnElementSelected(traversionList[selectedItem]);
                            }
                        }

                        optionsGroup.AlphaModifier = 255;

                        // Only lists longer than 8 rows scroll. The loops move offset one row at a
                        // time until the selected item's row lies in [offset, offset+8). That row
                        // is the index, plus one separator per completed world, plus the leading
                        // separator. The shared counter i caps both loops at 100 steps in total,
                        // so they always end.
                        if (options.Count > 8)
                        {
                            int i = 100;

                            //Offset calculation # no crash
                            for (; selectedItem + selectedItem / itemsPerWorld + 1 - offset >= 8 && i > 0; i--)
                                offset += 1;

                            for (; selectedItem - offset + 1 + selectedItem / itemsPerWorld < 0 && selectedItem >= 0 && i > 0; i--)
                                offset -= 1;
                        }


                        // Each row of offset shifts the whole group up by OptionHeight pixels.
                        optionsGroup.PositionModifier = new Vector2(0f, -OptionHeight * offset);

                        // The knob moves along the same 173-pixel track in proportion to the
                        // selection. For example, item 10 of 21 lands at 10/20*173 = 86.5.
                        if (slider != null)
                            slider.PositionModifier = new Vector2(0f, (float)(selectedItem / (float)(options.Count - 1)) * 173);


                        // This gives item i's row. With itemsPerWorld of 5, items 0-4 sit in rows
                        // 1-5 and item 7 in row 7 + 1 + 1 = 9. An item is shown only when its row
                        // lies in [offset, offset+8).
                        for (int i = 0; i < options.Count; i++)
                        {
                            var modOption = i;
                            modOption = i + i / itemsPerWorld + 1;
                            options[i].Parent.AlphaModifier = modOption < offset || modOption >= 8 + offset ? (byte)0 : (byte)255;
                        }
                        // Separator i takes row i*(itemsPerWorld+1), which is 0, 6 and 12 with
                        // itemsPerWorld of 5. These are exactly the rows the item formula above
                        // leaves free.
                        for (int i = 0; i < separators.Count; i++)
                        {
                            separators[i].AlphaModifier = i * (itemsPerWorld + 1) < offset || i * (itemsPerWorld + 1) >= 8 + offset ? (byte)0 : (byte)255;
                        }
                    }
                }
            }

            /// <summary>
            /// Arcade level list. It reuses the level choice component and refreshes it from the
            /// game state on each entry.
            /// </summary>
            private class ArcadeChoiceState : PopupWindowState
            {
                public ArcadeChoiceState(StateMachineComponent machine)
                    : base(machine)
                {
                    uiComponent = new LevelChoiceState.UILevelChoiceComponent(machine.Owner, false, false);
                }

                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);

                    (uiComponent as LevelChoiceState.UILevelChoiceComponent).UpdateFromGameState();
                }

                /// <summary>
                /// Actions starting with "arcade" carry a level number, read with
                /// CommonTools.ParseInt. Arcade index n loads story level n + n/5, so arcade 0-4
                /// map to 0-4 and 5-9 to 6-10, skipping every sixth story level. Since &amp;&amp;
                /// binds tighter than ||, UnlockAllLevels alone admits any level. Otherwise the
                /// index must be below the unlocked count and, in the demo, the mapped level must
                /// be a demo level.
                /// </summary>
                public override void ProcessAction(string action)
                {
                    if (action.StartsWith("arcade"))
                    {
                        int levelIndex = CommonTools.ParseInt(action);
                        if (levelIndex < TheGame.Get.GameState.ArcadeLevelsUnlocked && (!TheGame.Get.IsDemo || IsDemoLevel(levelIndex + levelIndex / 5)) || Configuration.UnlockAllLevels)
                        {
                            TheGame.Get.IsArcade = true;
                            TheGame.Get.loadStoryModeLevel(levelIndex + levelIndex / 5);
                            // Turning control off stops later clicks or hover in this component
                            // from starting another load.
                            uiComponent.ControlEnabled = false;
                        }
                    }

                    if (action.Equals("menu_back"))
                    {
                        CloseAndGoToState(typeof(ChooseModeState));
                    }


                    // This runs for every action after the handling above, even after a level was
                    // started or the state closed.
                    base.ProcessAction(action);
                }

            }

            /// <summary>
            /// Story level list. It uses the same component and differs only in the last
            /// constructor flag.
            /// </summary>
            private class StoryChoiceState : PopupWindowState
            {
                    public StoryChoiceState(StateMachineComponent machine)
                    : base(machine)
                {
                    uiComponent = new LevelChoiceState.UILevelChoiceComponent(machine.Owner, false, true);
                }

                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);

                    (uiComponent as LevelChoiceState.UILevelChoiceComponent).UpdateFromGameState();
                }

                public override void ProcessAction(string action)
                {
                    if (action.StartsWith("arcade"))
                    {
                        int levelIndex = CommonTools.ParseInt(action);
                        // Any level up to and including the stored story progress can start; with
                        // StoryModeLevel 6, levels 0-6 are allowed. Unlike arcade, the index is
                        // loaded unchanged.
                        if (levelIndex <= TheGame.Get.GameState.StoryModeLevel || Configuration.UnlockAllLevels)
                        {
                            TheGame.Get.IsArcade = false;
                            TheGame.Get.loadStoryModeLevel(levelIndex);
                            uiComponent.ControlEnabled = false;
                        }
                    }

                    if (action.Equals("menu_back"))
                    {
                        CloseAndGoToState(typeof(ChooseModeState));
                    }


                    base.ProcessAction(action);
                }

            }

            /// <summary>
            /// Controls popup. The back key or a menu_back action returns to the main menu.
            /// </summary>
            private class ControlsState : PopupWindowState
            {
                public ControlsState(StateMachineComponent machine)
                    : base(machine)
                {
                    uiComponent = new UIControlsComponent(machine.Owner);
                }

                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);

                    if (InputModule.Get.MainController.getBool(PlayerControlKeys.ACTION_BACK))
                        ProcessAction("menu_back");
                }

                public override void ProcessAction(string action)
                {
                    if (action.Equals("menu_back"))
                    {
                        CloseAndGoToState(typeof(MainMenuState));
                    }


                    base.ProcessAction(action);
                }

                /// <summary>
                /// Adds only a centred title image from the language texture sheet, placed 12
                /// pixels below centre.
                /// </summary>
                class UIControlsComponent : UIPopupWindowComponent
                {
                    public UIControlsComponent(GameObject owner)
                        : base(owner, 24, true)
                    {
                        OptionHeight = 40;


                        D2Image title = new D2Image(Root, Get.LanguageTexture);
                        title.SetTextureCoords(Get.LanguageTextureInfo, (int)UIMenu.Strings.CLEAN_POP_UPS);
                        title.HorizontalAlignment = D2Element.HorizontalAlignmentType.Center;
                        title.VerticalAlignment = D2Element.VerticalAlignmentType.Center;
                        title.Position = new Vector2(0, 12);
                    }

                }
            }

            class ChallengeInfoState : PopupWindowState
            {
                /// <summary>
                /// Resets the popup on each entry. The root starts fully transparent, and the info
                /// element restarts at animation 0 with animation 1 queued next. The constructor
                /// added animations in show, idle, hide order, so 0 is show and 1 is idle.
                /// playingTime is then set to 2.1.
                /// </summary>
                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);
                    ChallengeInfoState.UIChallengeInfoComponent uiChallengeInfoComponent = uiComponent as ChallengeInfoState.UIChallengeInfoComponent;
                    uiChallengeInfoComponent.Enabled = true;
                    uiChallengeInfoComponent.Root.AlphaModifier = 0;
                    uiChallengeInfoComponent.info.Position = new Vector2(184, 4);
                    uiChallengeInfoComponent.info.GameScreenElement.PlayAnimation(0);
                    uiChallengeInfoComponent.info.GameScreenElement.SetNextAnimation(1);
                    uiChallengeInfoComponent.info.GameScreenElement.playingTime = 2.1f;
                }

                public ChallengeInfoState(StateMachineComponent machine)
                    : base(machine)
                {
                    uiComponent = new ChallengeInfoState.UIChallengeInfoComponent(machine.Owner);
                }

                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);
                    ChallengeInfoState.UIChallengeInfoComponent component = uiComponent as ChallengeInfoState.UIChallengeInfoComponent;

                    // Back or cancel starts the hide animation only while show or idle is playing,
                    // so repeated presses don't restart it. The close request is sent at once
                    // either way.
                    if (InputModule.Get.MainController.getBool(PlayerControlKeys.ACTION_BACK) || InputModule.Get.MainController.getBool(PlayerControlKeys.ACTION_CANCEL))
                    {
                        if (component.info.GameScreenElement.PlayedAnimation <= GameScreenElement.ANIM_IDLE)
                            component.info.GameScreenElement.PlayAnimation(GameScreenElement.ANIM_HIDE);

                        ProcessAction("menu_back");
                    }

                    // While the hide animation plays, the elapsed seconds are added to playingTime
                    // here on every frame.
                    if (component.info.GameScreenElement.PlayedAnimation == GameScreenElement.ANIM_HIDE)
                    {
                        component.info.GameScreenElement.playingTime += timeSpan.TotalSecondsF() * 1f;
                    }
                }

                public override void ProcessAction(string action)
                {
                    if (action.Equals("menu_back"))
                    {
                        CloseAndGoToState(typeof(MainMenuState));
                    }


                    base.ProcessAction(action);
                }

                /// <summary>
                /// Builds the challenge popup. It sets the header from the second language sheet
                /// and places an info panel and loading base in a group raised 20 pixels. It adds
                /// an animated element with the show, idle and hide animations of the game's
                /// loading screen, and registers a fade-in targeting the root under "showLate".
                /// </summary>
                class UIChallengeInfoComponent : UIPopupWindowComponent
                {
                    public D2GameScreenElement info;
                    public D2Image loadingBase;
                    public D2Image infoPanel;

                    public UIChallengeInfoComponent(GameObject owner)
                        : base(owner, 24, true)
                    {
                        OptionHeight = 40;

                        header.Image = Get.LanguageTexture2;
                        header.SetTextureCoords(Get.LanguageTextureInfo2, (int)UIMenu.Strings.CHALLENGE);

                        D2Group group = new D2Group(Root);
                        group.Position = new Vector2(0, -20);

                        infoPanel = new D2Image(group, TheGame.Get.gameScreenLoading.animationIdle.texture);
                        infoPanel.SetTextureCoords(TheGame.Get.gameScreenLoading.animationIdle.textureInfo, (int)InGameUI.Silhouettes.INFO_PANEL);

                        loadingBase = new D2Image(group, TheGame.Get.gameScreenLoading.animationIdle.texture);
                        loadingBase.SetTextureCoords(TheGame.Get.gameScreenLoading.animationIdle.textureInfo, (int)InGameUI.Silhouettes.LOADING_BASE);

                        GameScreenElement gameScreenElement = new GameScreenElement(new[] { "" });

                        gameScreenElement.AddAnimation(TheGame.Get.gameScreenLoading.animationShowExtra);
                        gameScreenElement.AddAnimation(TheGame.Get.gameScreenLoading.animationIdleExtra);
                        gameScreenElement.AddAnimation(TheGame.Get.gameScreenLoading.animationHideExtra);

                        info = new D2GameScreenElement(Root, gameScreenElement);
                        info.AlignToCenter();

                        D2Animation showLateAnimation = D2AnimationFactory.CreateLateFadeInAnimation(1.6f);
                        showLateAnimation.Target = Root;
                        AddAnimationToSet(showLateAnimation, "showLate");

                        infoPanel.AlignToCenter();
                        infoPanel.Position = new Vector2(0f, 45f);
                        loadingBase.AlignToCenter();
                        loadingBase.Position = new Vector2(0, -104);
                    }

                    public override void Draw(Vector2 screenOffset)
                    {
                        base.Draw(screenOffset);
                    }
                }
            }


            public partial class OptionsState : PopupWindowState
            {
                public OptionsState(StateMachineComponent machine)
                    : base(machine)
                {
                    uiComponent = new OptionsState.UIOptionsComponent(machine.Owner);
                }

                public override void ProcessAction(string action)
                {
                    if (action.Equals("menu_back"))
                    {
                        CloseAndGoToState(typeof(MainMenuState));
                    }


                    base.ProcessAction(action);
                }

                /// <summary>
                /// Clears the screen-change flag and runs one Update with zero time, so the
                /// component reflects current settings as soon as it opens.
                /// </summary>
                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);

                    (uiComponent as OptionsState.UIOptionsComponent).screenOptionsChanged = false;
                    uiComponent.Update(TimeSpan.Zero);
                }

                /// <summary>
                /// Settings are saved on every exit. The display mode is reapplied through Clear
                /// with ApplyDisplayMode only when the flag is set, so unchanged visits skip that
                /// step.
                /// </summary>
                public override void OnLeave(State nextState)
                {
                    base.OnLeave(nextState);

                    TheGame.Get.GameState.StoreToSaveFile();

                    if ((uiComponent as UIOptionsComponent).screenOptionsChanged)
                    {
                        TheGame.Get.Clear(TheGame.Get.ApplyDisplayMode);
                    }
                }

                public partial class UIOptionsComponent : UIPopupWindowComponent
                {
                    /// <summary>
                    /// OptionsState.OnLeave reads this flag to decide whether to reapply the
                    /// display mode. OnEnter resets it.
                    /// </summary>
                    public bool screenOptionsChanged = false;

                    /// <summary>
                    /// Segment count of each volume bar, used by CreateBar.
                    /// </summary>
                    const int NumBarElements = 10;

                    D2Image vibrationCheck;
                    D2Image bloomCheck;
                    D2Image fullscreenCheck;
                    List<D2Image> soundVolumeBar = new List<D2Image>();
                    List<D2Image> musicVolumeBar = new List<D2Image>();

                    D2Image vibrationBackground;
                    D2Image fullscreenBackground;

                    public int chosenResolutionIndex = 0;

                    D2Text resolutionText;

                    /// <summary>
                    /// Lays out the options popup. Sound and music rows get volume bars. Vibration,
                    /// bloom, fullscreen and resolution rows are shifted down by sweetSpot, with
                    /// checkboxes or text on the right. manipulator is set true before any use, so
                    /// every ternary below takes its first value.
                    /// </summary>
                    public UIOptionsComponent(GameObject owner)
                        : base(owner, 26, true)
                    {
                        bool manipulator = false;

                        OptionHeight = 40;
                        manipulator = true;
                        AddOption(D2OoziChoiceMenuComponent.CreateSelectionBackground(), (int)UIMenu.Strings.SOUND, "", "");
                        (options.Last() as D2GameScreenElement).HideAnimationIndex = -1; (options.Last() as D2GameScreenElement).ShowAnimationIndex = -1;
                        // Moves the row's second child 150 pixels left of the row centre.
                        options.Last().Parent.Children[1].Position = new Vector2(-150, 0);
                        // Bars and checkboxes are parented to Root, not to the rows. Their
                        // position therefore adds the same -95 vertical shift that optionsGroup
                        // gets below, which keeps them level with their rows.
                        Vector2 barOffset = new Vector2(80, (manipulator ? -95 : -80));
                        CreateBar(options.Last().Parent.Position + barOffset, soundVolumeBar);

                        AddOption(D2OoziChoiceMenuComponent.CreateSelectionBackground(), (int)UIMenu.Strings.MUSIC, "", "");
                        (options.Last() as D2GameScreenElement).HideAnimationIndex = -1; (options.Last() as D2GameScreenElement).ShowAnimationIndex = -1;
                        options.Last().Parent.Children[1].Position = new Vector2(-150, 0);
                        CreateBar(options.Last().Parent.Position + barOffset, musicVolumeBar);

                        optionsGroup.Position = new Vector2(0f, manipulator ? -95f : -80);
                        D2Image optionsHeader = new D2Image(Root, Get.LanguageTexture);
                        optionsHeader.SetTextureCoords(Get.LanguageTextureInfo, (int)UIMenu.Strings.OPTIONS);
                        optionsHeader.HorizontalAlignment = D2Element.HorizontalAlignmentType.Center;
                        optionsHeader.VerticalAlignment = D2Element.VerticalAlignmentType.Center;
                        optionsHeader.Position = new Vector2(0f, manipulator ? -145 : -133);

                        D2Image visuallHeader = new D2Image(Root, Get.LanguageTexture);
                        visuallHeader.SetTextureCoords(Get.LanguageTextureInfo, (int)UIMenu.Strings.VISUALS);
                        visuallHeader.HorizontalAlignment = D2Element.HorizontalAlignmentType.Center;
                        visuallHeader.VerticalAlignment = D2Element.VerticalAlignmentType.Center;
                        visuallHeader.Position = new Vector2(0f, manipulator ? -5 : 40);

                        Vector2 checkboxOffset = new Vector2(74, (manipulator ? -95f : -80));
                        int sweetSpot = manipulator ? 60 : 75;
                        AddOption(D2OoziChoiceMenuComponent.CreateSelectionBackground(), (int)UIMenu.Strings.VIBRATION, "", "");
                        (options.Last() as D2GameScreenElement).HideAnimationIndex = -1; (options.Last() as D2GameScreenElement).ShowAnimationIndex = -1;
                        options.Last().Parent.Children[1].Position = new Vector2(-150, 0);
                        // sweetSpot adds 60 pixels to each visual row, placing these rows below
                        // the visuals header at -5.
                        options.Last().Parent.Position += new Vector2(0f, sweetSpot);
                        CreateCheckbox(options.Last().Parent.Position + checkboxOffset, ref vibrationCheck, ref vibrationBackground);

                        AddOption(D2OoziChoiceMenuComponent.CreateSelectionBackground(), (int)UIMenu.Strings.BLOOM, "", "");
                        (options.Last() as D2GameScreenElement).HideAnimationIndex = -1; (options.Last() as D2GameScreenElement).ShowAnimationIndex = -1;
                        options.Last().Parent.Children[1].Position = new Vector2(-150, 0);
                        options.Last().Parent.Position += new Vector2(0f, sweetSpot);
                        // Bloom keeps no background reference, so its ref argument is a local that
                        // is then discarded.
                        D2Image unused = null;
                        CreateCheckbox(options.Last().Parent.Position + checkboxOffset, ref bloomCheck, ref unused);

                        AddOption(D2OoziChoiceMenuComponent.CreateSelectionBackground(), (int)UIMenu.Strings.FULLSCREEN, 2, "", "");
                        (options.Last() as D2GameScreenElement).HideAnimationIndex = -1; (options.Last() as D2GameScreenElement).ShowAnimationIndex = -1;
                        options.Last().Parent.Children[1].Position = new Vector2(-150, 0);
                        options.Last().Parent.Position += new Vector2(0f, sweetSpot);
                        CreateCheckbox(options.Last().Parent.Position + checkboxOffset, ref fullscreenCheck, ref fullscreenBackground);

                        AddOption(D2OoziChoiceMenuComponent.CreateSelectionBackground(), (int)UIMenu.Strings.RESOLUTION, 2, "", "");
                        (options.Last() as D2GameScreenElement).HideAnimationIndex = -1; (options.Last() as D2GameScreenElement).ShowAnimationIndex = -1;
                        options.Last().Parent.Children[1].Position = new Vector2(-150, 0);
                        options.Last().Parent.Position += new Vector2(0f, sweetSpot);


                        // The resolution text is a child of its row, so unlike the bars it moves
                        // with the row. Its (80, -4) position is relative to that row.
                        resolutionText = new D2Text(options.Last().Parent);
                        resolutionText.SetText("1234:567");
                        resolutionText.SetFont("small");
                        resolutionText.AlignToCenter();
                        resolutionText.TextHorizontalAlignment = D2Element.HorizontalAlignmentType.Center;
                        resolutionText.TextVerticalAlignment = D2Element.VerticalAlignmentType.Center;
                        resolutionText.ProcessText();
                        resolutionText.Position = new Vector2(80, -4);
                    }

                    /// <summary>
                    /// Adds a background and NumBarElements segment images to Root, centred on
                    /// position. Segments step 14 pixels from -63 to +63. They are appended to list
                    /// left to right, so list index i is the i-th segment from the left.
                    /// </summary>
                    public void CreateBar(Vector2 position, List<D2Image> list)
                    {
                        D2Image background = new D2Image(Root, Get.InterfaceTexture);
                        background.SetTextureCoords(Get.InterfaceTextureInfo, (int)InGameUI.Silhouettes.VOLUME_BACKGROUND);
                        background.HorizontalAlignment = D2Element.HorizontalAlignmentType.Center;
                        background.VerticalAlignment = D2Element.VerticalAlignmentType.Center;
                        background.Position = position + new Vector2(0f, 0f);

                        for (int i = 0; i < NumBarElements; i++)
                        {
                            D2Image barElement = new D2Image(Root, Get.InterfaceTexture);
                            barElement.SetTextureCoords(Get.InterfaceTextureInfo, (int)InGameUI.Silhouettes.VOLUME_BAR);
                            barElement.HorizontalAlignment = D2Element.HorizontalAlignmentType.Center;
                            barElement.VerticalAlignment = D2Element.VerticalAlignmentType.Center;
                            barElement.Position = position + new Vector2(-63 + i * 14, 0);

                            list.Add(barElement);
                        }
                    }
                }
            }
        }
    }
}
