/*
 * Runs the menu state machine's main menu and its popup windows. Each state shows its menu
 * component with enter animations and maps selected action strings to a target state type. It then
 * plays hide animations and shifts to that target only after they finish. MainMenuState reveals
 * its options one by one, fades the version and demo images, and waits for the main menu's
 * animations to stop before shifting. PopupWindowState moves a popup through Opening, Open,
 * Closing and Closed, driven by the frame's show, idle and hide clips, and accepts input only
 * while open. ChooseModeState and NewGameState build on it, filling progress and difficulty
 * displays from the game state on entry and routing their actions onward.
 */
using System;
using System.Linq;
using IndieEngine;
using Microsoft.Xna.Framework;
using IndieEngine.Components.D2;
using Microsoft.Xna.Framework.Graphics;
using IndieEngine.Components;
using ProjectMercury.Emitters;

namespace Oozi
{
    public partial class UIMenu : GameObject
    {
        public partial class MenuStateMachineComponent : IndieEngine.Components.StateMachineComponent
        {
            partial class MainMenuState : IndieEngine.Components.StateMachineComponent.State
            {
                /// <summary>
                /// Runs each frame: fades the version label, and the demo image when present, in or
                /// out; reveals menu options in a staggered order; and completes a pending close
                /// once the animations end.
                /// </summary>
                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);

                    // The fade-in runs only while hidingVersionTime is -1, meaning no hide fade
                    // has started, and reaches full alpha after half a second in the state.
                    // Example: at 0.25 s, 0.25*2 = 0.5, times 255 = 127.5, which the byte cast
                    // turns into 127.
                    if (wasInactive && hidingVersionTime == -1f)
                    {
                        UIMenu.Get.version.AlphaModifier = (byte)(MathHelper.Clamp(machine.TimeInActiveState * 2f, 0, 1) * 255f);
                        if (UIMenu.Get.demoImage != null)
                        {
                            UIMenu.Get.demoImage.AlphaModifier = UIMenu.Get.version.AlphaModifier;
                        }
                    }

                    // A hide fade starts at 1, set by resume or menu_back, and drops by 4 per
                    // second, so it lasts a quarter second. At 0.1 s the value is 0.6, giving
                    // alpha 153. Once it reaches zero or below, neither branch runs, so the alpha
                    // stays at zero.
                    if (hidingVersionTime > 0f)
                    {
                        hidingVersionTime -= timeSpan.TotalSecondsF() * 4f;
                        UIMenu.Get.version.AlphaModifier = (byte)(MathHelper.Clamp(hidingVersionTime, 0, 1) * 255f);
                        if (UIMenu.Get.demoImage != null)
                        {
                            UIMenu.Get.demoImage.AlphaModifier = UIMenu.Get.version.AlphaModifier;
                        }
                    }

                    // While no close is pending, options appear one at a time: option i is
                    // revealed once the state has been active longer than i*0.1 s, so with four
                    // options the last appears after 0.3 s. The IsHidden check makes each reveal
                    // happen only once.
                    if (goToWhenClosed == null)
                    {
                        for (int i = 0; i < mainMenu.options.Count; i++)
                        {
                            D2GameScreenElement option = mainMenu.options[i] as D2GameScreenElement;
                            if (option.Parent.IsHidden && machine.TimeInActiveState > i * 0.1f)
                            {
                                option.Parent.IsHidden = false;
                                option.GameScreenElement.PlayAnimation(option.ShowAnimationIndex);
                                // Each option has its own "showOption" animation set on the menu,
                                // named by its index.
                                mainMenu.PlayAnimationSet("showOption" + i);
                            }
                        }
                    }
                    else if (!mainMenu.IsPlayingAnimation)
                    {
                        // After CloseAndGoToState, the shift waits until every menu animation set
                        // has stopped, so the transition never cuts the hide animations short.
                        this.Shift(goToWhenClosed);
                    }
                }

                /// <summary>
                /// Records the target state and starts the hide animations for every option: both
                /// the menu's "hideOption" set and each element's own hide clip. Update performs
                /// the shift later. Setting goToWhenClosed also stops the staggered reveal in
                /// Update.
                /// </summary>
                public void CloseAndGoToState(Type stateType)
                {
                    goToWhenClosed = stateType;
                    for (int i = 0; i < mainMenu.options.Count; i++)
                    {
                        mainMenu.PlayAnimationSet("hideOption" + i);
                        D2GameScreenElement option = mainMenu.options[i] as D2GameScreenElement;
                        option.GameScreenElement.PlayAnimation(option.HideAnimationIndex);
                    }
                }

                /// <summary>
                /// Maps menu action strings to transitions. Each check is an independent if, so an
                /// action that matches several checks runs all of them, and base.ProcessAction
                /// always runs last.
                /// </summary>
                public override void ProcessAction(string action)
                {
                    if (action.Equals("resume"))
                    {
                        CloseAndGoToState(typeof(InactiveState));
                        // Starting the hide fade at 1 makes Update fade out the version label
                        // while the menu closes.
                        hidingVersionTime = 1f;
                    }
                    if (action.Equals("restart"))
                    {
                        CloseAndGoToState(typeof(ConfirmRestartState));
                    }
                    if (action.Equals("play"))
                    {
                        CloseAndGoToState(typeof(ChooseModeState));
                    }
                    if (action.Equals("resume"))
                    {
                        CloseAndGoToState(typeof(InactiveState));
                    }
                    if (action.Equals("challengeInfo"))
                    {
                        CloseAndGoToState(typeof(ChallengeInfoState));
                    }
                    if (action.Equals("buy"))
                    {
                        // Before the full game is unlocked, buy starts a purchase for the main
                        // player's controller; after unlocking, the same action calls tellAFriend.
                        if (!PlatformModule.IsFullGameUnlocked)
                        {
                            PlatformModule.buy(InputModule.Get.MainPlayerIndex);
                        }
                        else
                        {
                            PlatformModule.tellAFriend();
                        }
                    }
                    if (action.Equals("steam"))
                    {
                        // Opens an external web page through the operating system shell instead of
                        // changing menu state.
                        System.Diagnostics.Process.Start("http://www.promo.example");
                    }
                    if (action.Equals("controls"))
                    {
                        CloseAndGoToState(typeof(ControlsState));
                    }
                    if (action.Equals("quit"))
                    {
                        // Quit shifts immediately, without CloseAndGoToState, so no option hide
                        // animations play.
                        this.Shift(typeof(ConfirmQuitState));
                    }
                    if (action.Equals("options"))
                    {
                        CloseAndGoToState(typeof(OptionsState));
                        InputModule.Get.MainController.Locked = true;
                    }
                    if (action.Equals("credits"))
                    {
                        InputModule.Get.MainController.Locked = true;
                    }
                    // menu_back closes this menu only when it is the pause menu; otherwise the
                    // action just passes to the base handler.
                    if (action.Equals("menu_back") && isPauseMenu)
                    {
                        CloseAndGoToState(typeof(InactiveState));
                        hidingVersionTime = 1f;
                    }
                    base.ProcessAction(action);
                }

                public override void OnLeave(IndieEngine.Components.StateMachineComponent.State nextState)
                {
                    base.OnLeave(nextState);

                    // Disabling the menu component on leave covers every exit, including the
                    // immediate quit shift.
                    mainMenu.Enabled = false;
                }
            }

            /// <summary>
            /// Base state for popup menus. Derived states assign uiComponent in their constructor;
            /// this class animates it in on enter, tracks the animation phase in status, and shifts
            /// to goToWhenClosed after the hide clip ends.
            /// </summary>
            public class PopupWindowState : IndieEngine.Components.StateMachineComponent.State
            {
                /// <summary>
                /// The phases follow the frame's clips: Opening while clip 1 (show) plays, Open on
                /// clip 0 (idle), Closing while clip 2 (hide) plays, and Closed once the shift is
                /// issued.
                /// </summary>
                public enum Status { Opening, Open, Closing, Closed }
                public Status status;
                protected UIPopupWindowComponent uiComponent;
                protected System.Type goToWhenClosed;

                /// <summary>
                /// A derived state can clear this before calling base OnEnter to enter without
                /// showing the popup, as NewGameState does when it redirects straight to another
                /// state.
                /// </summary>
                protected bool ShowUIComponentOnEnter = true;

                public PopupWindowState(IndieEngine.Components.StateMachineComponent owner)
                    : base(owner)
                {
                    
                }

                /// <summary>
                /// Input stays off here; Update turns ControlEnabled on only when the show clip
                /// ends.
                /// </summary>
                public override void OnEnter(IndieEngine.Components.StateMachineComponent.State previousState)
                {
                    base.OnEnter(previousState);
                    if (ShowUIComponentOnEnter)
                    {
                        uiComponent.Enabled = true;
                        uiComponent.popup.GameScreenElement.PlayAnimation(1);
                        status = Status.Opening;
                        foreach (var item in uiComponent.options)
                        {
                            D2GameScreenElement d2ga = item as D2GameScreenElement;
                            // An index of -1 marks an option with no show clip, so it is skipped.
                            if (d2ga.ShowAnimationIndex != -1)
                            {
                                d2ga.GameScreenElement.PlayAnimation(d2ga.ShowAnimationIndex);
                            }
                        }
                        uiComponent.PlayAnimationSet("show");
                        // Selection returns to the default option each time the popup opens, so
                        // the highlight from an earlier visit does not carry over.
                        uiComponent.ResetSelectionToDefault();


                        Level.playSound("GUI_Popup_Show");
                    }

                }

                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);

                    // When the show clip finishes, the frame switches to its idle loop and only
                    // then accepts input, so no choice can be made mid-animation.
                    if (status == Status.Opening && uiComponent.popup.GameScreenElement.isEnded())
                    {
                        uiComponent.popup.GameScreenElement.PlayAnimation(0);
                        status = Status.Open;
                        uiComponent.ControlEnabled = true;
                    }

                    // Disabling the component before Shift hides the popup on the same frame the
                    // next state starts.
                    if (status == Status.Closing && uiComponent.popup.GameScreenElement.isEnded())
                    {
                        status = Status.Closed;
                        uiComponent.Enabled = false;
                        this.Shift(goToWhenClosed);
                    }
                }

                /// <summary>
                /// Starts the close sequence. The frame plays its hide clip, input turns off at
                /// once so no second action can fire, and each option plays its own hide clip
                /// unless it has none (-1). Update shifts to stateType when the frame's hide clip
                /// ends.
                /// </summary>
                public void CloseAndGoToState(Type stateType)
                {
                    goToWhenClosed = stateType;
                    uiComponent.popup.GameScreenElement.PlayAnimation(2);
                    status = Status.Closing;
                    uiComponent.ControlEnabled = false;

                    foreach (var item in uiComponent.options)
                    {
                        D2GameScreenElement d2ga = item as D2GameScreenElement;
                        if (d2ga.HideAnimationIndex != -1)
                        {
                            d2ga.GameScreenElement.PlayAnimation(d2ga.HideAnimationIndex);
                        }
                    }

                    uiComponent.PlayAnimationSet("hide");
                }

                /// <summary>
                /// Also disables the component when the state is left by a direct Shift that skips
                /// the closing phase.
                /// </summary>
                public override void OnLeave(IndieEngine.Components.StateMachineComponent.State nextState)
                {
                    base.OnLeave(nextState);

                    uiComponent.Enabled = false;
                }

                /// <summary>
                /// Popup menu component with a centered big or small frame, an optional header
                /// image from the language texture and, on big popups only, a mouse-driven back
                /// button.
                /// </summary>
                public class UIPopupWindowComponent : D2OoziChoiceMenuComponent
                {
                    protected D2Image header;
                    public D2GameScreenElement popup;
                    D2GameScreenElement backButton;
                    public UIPopupWindowComponent(GameObject owner, int headerIndex, bool bigPopup)
                        : base(owner)
                    {
                        // The order of the three clip paths gives the frame's animation indices: 0
                        // idle, 1 show, 2 hide, which PopupWindowState relies on.
                        if (bigPopup)
                        {
                            popup = new D2GameScreenElement(Root, new GameScreenElement(new string[] { 
                        "skel\\Gui\\PopupMenu_Big_01\\PopupMenu_Big_01_Idle",
                        "skel\\Gui\\PopupMenu_Big_01\\PopupMenu_Big_01_Show",
                        "skel\\Gui\\PopupMenu_Big_01\\PopupMenu_Big_01_Hide"}));
                        }
                        else
                        {
                            popup = new D2GameScreenElement(Root, new GameScreenElement(new string[] { 
                        "skel\\Gui\\PopupMenu_Small_01\\PopupMenu_Small_01_Idle",
                        "skel\\Gui\\PopupMenu_Small_01\\PopupMenu_Small_01_Show",
                        "skel\\Gui\\PopupMenu_Small_01\\PopupMenu_Small_01_Hide"}));
                        }
                        popup.HorizontalAlignment = HorizontalAlignmentType.CENTER;
                        popup.VerticalAlignment = VerticalAlignmentType.CENTER;
                        // The frame is placed first among Root's children, ahead of the header and
                        // options added afterwards.
                        Root.SetFirst(popup);

                        // A headerIndex of -1 means no header; any other value selects a region of
                        // the language texture. The header sits 192 units above center on big
                        // popups and 105 on small ones.
                        if (headerIndex != -1)
                        {
                            header = new D2Image(Root, Get.LanguageTexture);
                            header.SetTextureCoords(UIMenu.Get.LanguageTextureInfo, headerIndex);
                            header.HorizontalAlignment = HorizontalAlignmentType.CENTER;
                            header.VerticalAlignment = VerticalAlignmentType.CENTER;
                            if (bigPopup)
                            {
                                header.Position = new Vector2(0, -192f);
                            }
                            else
                            {
                                header.Position = new Vector2(0, -105f);
                            }
                        }


                        // The "show" and "hide" sets fade the whole Root in and out alongside the
                        // frame's clips.
                        D2Animation shownAnimation = D2AnimationFactory.CreateFadeInAnimation();
                        shownAnimation.Target = Root;
                        this.AddAnimationToSet(shownAnimation, "show");

                        D2Animation hideAnimation = D2AnimationFactory.CreateFadeOutAnimation();
                        hideAnimation.Target = Root;
                        this.AddAnimationToSet(hideAnimation, "hide");

                        // Only big popups get a back button. Its six clip indices cover normal,
                        // the selection transitions, show and hide. It sits 215 units below
                        // center, with language region 90 as its label.
                        if (bigPopup)
                        {
                            backButton = new D2GameScreenElement(Root, CreateSmallButtonBackground());
                            backButton.NormalAnimationIndex = 0;
                            backButton.OnSelectedAnimationIndex = 1;
                            backButton.SelectedAnimationIndex = 2;
                            backButton.OnDeselectedAnimationIndex = 3;
                            backButton.ShowAnimationIndex = 4;
                            backButton.HideAnimationIndex = 5;

                            backButton.HorizontalAlignment = HorizontalAlignmentType.CENTER;
                            backButton.VerticalAlignment = VerticalAlignmentType.CENTER;

                            D2Image backButtonText = new D2Image(backButton, UIMenu.Get.LanguageTexture);
                            backButtonText.SetTextureCoords(UIMenu.Get.LanguageTextureInfo, 90);
                            backButtonText.HorizontalAlignment = HorizontalAlignmentType.CENTER;
                            backButtonText.VerticalAlignment = VerticalAlignmentType.CENTER;

                            backButton.Position += new Vector2(0, 215f);
                        }
                    }

                    /// <summary>
                    /// The back button responds to the mouse only while input is enabled: hovering
                    /// selects it, and a new click sends "menu_back" through ProcessAction. Small
                    /// popups have no back button, so the null check skips them.
                    /// </summary>
                    public override void Update(TimeSpan timeSpan)
                    {
                        base.Update(timeSpan);

                        if (backButton != null && ControlEnabled)
                        {
                            backButton.IsSelected = backButton.IsInside(InputModule.Get.MouseControl.MousePosition, 0f);
                            if (backButton.IsSelected &&
                                InputModule.Get.MouseControl.IsNewClick())
                            {
                                ProcessAction("menu_back");
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Mode selection popup with story, challenge and arcade options that show progress
            /// counts; challenge and arcade are gated by unlocked arcade levels.
            /// </summary>
            class ChooseModeState : PopupWindowState
            {
                public ChooseModeState(IndieEngine.Components.StateMachineComponent machine)
                    : base(machine)
                {
                    uiComponent = new UIChooseModeComponent(machine.Owner);
                }

                /// <summary>
                /// Refreshes the displays after base OnEnter on every entry, so they reflect the
                /// current game state.
                /// </summary>
                public override void OnEnter(IndieEngine.Components.StateMachineComponent.State previousState)
                {
                    base.OnEnter(previousState);

                    UIChooseModeComponent component = uiComponent as UIChooseModeComponent;

                    // In the demo, story progress comes from StoryModeLevel: 0 gives "0/24", 2
                    // gives "1/24", 6 gives "2/24", and any other value gives "3/24".
                    if (!TheGame.Get.IsDemo)
                    {
                        component.progressTexts[0].SetText(TheGame.Get.GameState.StoryModeProgress);
                    }
                    else
                    {
                        component.progressTexts[0].SetText(TheGame.Get.GameState.StoryModeLevel == 0 ? "0/24" :
                            TheGame.Get.GameState.StoryModeLevel == 2 ? "1/24" :
                            TheGame.Get.GameState.StoryModeLevel == 6 ? "2/24" :
                            "3/24");
                    }
                    component.difficulty.Image = UIMenu.Get.LanguageTexture2;
                    // The difficulty label uses region 17 for hardcore and 14 otherwise. Easy then
                    // replaces it with 74 unless isPL is set, in which case the 14 or 17 choice
                    // stays.
                    component.difficulty.SetTextureCoords(UIMenu.Get.LanguageTextureInfo2, TheGame.Get.GameState.IsHardcore ? 17 : 14);
                    if (TheGame.Get.GameState.IsEasy)
                    {
                        if (!isPL)
                        {
                            component.difficulty.SetTextureCoords(UIMenu.Get.LanguageTextureInfo2, 74);
                        }
                    }

                    // The lock icons' color alpha is opaque only while no arcade levels are
                    // unlocked. Update's AlphaModifier fade then scales that, so once any level is
                    // unlocked the icons stay invisible.
                    if (TheGame.Get.GameState.ArcadeLevelsUnlocked == 0)
                    {
                        component.modesLocked.Color = component.modesLocked.Color.SetAlpha(255);
                    }
                    else
                    {
                        component.modesLocked.Color = component.modesLocked.Color.SetAlpha(0);
                    }

                    // Counts the true flags to build "done/total"; for example, three true entries
                    // out of ten give "3/10".
                    int arcadecount = 0;
                    for (int i = 0; i < TheGame.Get.GameState.ArcadesCompleted.Length; i++)
                    {
                        if (TheGame.Get.GameState.ArcadesCompleted[i])
                        {
                            arcadecount++;
                        }
                    }
                    component.progressTexts[2].SetText(arcadecount + "/" + TheGame.Get.GameState.ArcadesCompleted.Length);

                    int challengecount = 0;
                    for (int i = 0; i < TheGame.Get.GameState.ChallengesCompleted.Length; i++)
                    {
                        if (TheGame.Get.GameState.ChallengesCompleted[i])
                        {
                            challengecount++;
                        }
                    }
                    // The challenge progress text is forced fully visible before its count is set.
                    component.progressTexts[1].AlphaModifier = 255;
                    component.progressTexts[1].SetText(challengecount + "/" + TheGame.Get.GameState.ChallengesCompleted.Length);
                }

                /// <summary>
                /// Challenge and arcade transitions happen only once at least one arcade level is
                /// unlocked, and arcade is also refused while Configuration.IsPlaytest is set. A
                /// refused action still reaches base.ProcessAction.
                /// </summary>
                public override void ProcessAction(string action)
                {
                    if (action.Equals("menu_back"))
                    {
                        CloseAndGoToState(typeof(MainMenuState));
                    }
                    if (action.Equals("story"))
                    {
                        CloseAndGoToState(typeof(NewGameState));
                    }
                    if (action.Equals("challenge"))
                    {
                        if (TheGame.Get.GameState.ArcadeLevelsUnlocked > 0)
                        {
                            CloseAndGoToState(typeof(LevelChoiceState));
                        }
                    }
                    if (TheGame.Get.GameState.ArcadeLevelsUnlocked > 0)
                    {
                        if (action.Equals("arcade") && !Configuration.IsPlaytest)
                        {
                            CloseAndGoToState(typeof(ArcadeChoiceState));
                        }
                    }
                    base.ProcessAction(action);
                }

                /// <summary>
                /// Big popup with header region 27 and three mode buttons. Their progress texts are
                /// stored at index 0 for story, 1 for challenge and 2 for arcade, and lock icons
                /// are shown over the gated modes.
                /// </summary>
                class UIChooseModeComponent : PopupWindowState.UIPopupWindowComponent
                {
                    public D2Group modesLocked;
                    float lockedTime = 0;
                    public D2Image difficulty;
                    public D2Text[] progressTexts = new D2Text[3];
                    public UIChooseModeComponent(GameObject owner)
                        : base(owner, 27, true)
                    {
                        OptionHeight = 110;

                        AddOption(new GameScreenElement(new string[] {
                            "skel/gui/ModeButton_01/ModeButton_01_Normal",
                            "skel/gui/ModeButton_01/ModeButton_01_Normal_To_Selected",
                            "skel/gui/ModeButton_01/ModeButton_01_Selected",
                            "skel/gui/ModeButton_01/ModeButton_01_Selected_To_Normal",
                            "skel/gui/ModeButton_01/ModeButton_01_Show",
                            "skel/gui/ModeButton_01/ModeButton_01_Hide"}), 28, "story", "");
                        // Each button is moved 70 units left, and the options group is moved 70
                        // right at the end, so the buttons end up horizontally centered while the
                        // group sits 100 units up.
                        options.Last().Position = new Vector2(-70, 0f);
                        progressTexts[0] = CreateProgressText(options.Last().Parent);
                        // The story progress text moves 6.5 units right unless isRU is set.
                        progressTexts[0].Position += new Vector2(isRU ? 0 : 6.5f, 0);


                        difficulty = new D2Image(options.Last().Parent, Get.LanguageTexture2);
                        difficulty.SetTextureCoords(UIMenu.Get.LanguageTextureInfo2, 14);
                        // The difficulty label is offset by (149, 5.5) + (125, 57) = (274, 62.5)
                        // from its default place inside the story button.
                        difficulty.Position += new Vector2(149f, 5.5f) + new Vector2(125f, 57f);

                        AddOption(new GameScreenElement(new string[] {
                            "skel/gui/ModeButton_02/ModeButton_02_Normal",
                            "skel/gui/ModeButton_02/ModeButton_02_NormToSel",
                            "skel/gui/ModeButton_02/ModeButton_02_Selected",
                            "skel/gui/ModeButton_02/ModeButton_02_SelToNorm",
                            "skel/gui/ModeButton_02/ModeButton_02_Show",
                            "skel/gui/ModeButton_02/ModeButton_02_Hide"}), 30, "challenge", "");
                        options.Last().Position = new Vector2(-70, 0f);
                        progressTexts[1] = CreateProgressText(options.Last().Parent);
                        // The challenge and arcade progress texts move 20 units left unless isPL,
                        // isCZ, isRU or isTR is set, in which case they stay put.
                        progressTexts[1].Position += new Vector2(isPL ? 0 : isCZ ? 0 : isRU ? 0 : isTR ? 0 : -20, 0f);

                        AddOption(new GameScreenElement(new string[] {
                            "skel/gui/ModeButton_03/ModeButton_03_Normal",
                            "skel/gui/ModeButton_03/ModeButton_03_Normal_To_Selected",
                            "skel/gui/ModeButton_03/ModeButton_03_Selected",
                            "skel/gui/ModeButton_03/ModeButton_03_Selected_To_Normal",
                            "skel/gui/ModeButton_03/ModeButton_03_Show",
                            "skel/gui/ModeButton_03/ModeButton_03_Hide"}), 29, "arcade", "");
                        options.Last().Position = new Vector2(-70, 0f);
                        progressTexts[2] = CreateProgressText(options.Last().Parent);
                        progressTexts[2].Position += new Vector2(isPL ? 0 : isCZ ? 0 : isRU ? 0 : isTR ? 0 : -20, 0f);

                        // The lock icons share one group inside the options group and start fully
                        // transparent, so nothing flashes before Update fades them.
                        modesLocked = new D2Group(optionsGroup);
                        modesLocked.AlphaModifier = 0;

                        D2Image locked1 = new D2Image(modesLocked, Get.InterfaceTexture);
                        locked1.AlignToCenter();
                        // Positions add options[1] or options[2] to their parent's position,
                        // placing the icons in the options group's space. Two icons (region 37)
                        // sit 165 units left of the challenge and arcade buttons, and one (region
                        // 36) sits 230 units below the challenge button.
                        locked1.Position = options[1].Position + options[1].Parent.Position + new Vector2(-165f, 0f);
                        locked1.SetTextureCoords(UIMenu.Get.InterfaceTextureInfo, 37);

                        D2Image locked2 = new D2Image(modesLocked, Get.InterfaceTexture);
                        locked2.AlignToCenter();
                        locked2.Position = options[1].Position + options[1].Parent.Position + new Vector2(0f, 230f);
                        locked2.SetTextureCoords(UIMenu.Get.InterfaceTextureInfo, 36);

                        D2Image locked3 = new D2Image(modesLocked, Get.InterfaceTexture);
                        locked3.AlignToCenter();
                        locked3.Position = options[2].Position + options[2].Parent.Position + new Vector2(-165f, 0f);
                        locked3.SetTextureCoords(UIMenu.Get.InterfaceTextureInfo, 37);

                        optionsGroup.Position = new Vector2(70f, -100f);
                    }
                    /// <summary>
                    /// The lock icons fade in while challenge (1) or arcade (2) is selected and
                    /// fade out otherwise, at 6 per second, so a full fade takes about 0.17 s.
                    /// lockedTime stays clamped to 0..1.
                    /// </summary>
                    public override void Update(TimeSpan timeSpan)
                    {
                        base.Update(timeSpan);

                        float direction = -1;
                        if (selectedItem == 2 || selectedItem == 1)
                        {
                            direction = 1;
                        }

                        lockedTime += direction * timeSpan.TotalSecondsF() * 6f;
                        lockedTime = MathHelper.Clamp(lockedTime, 0, 1);
                        modesLocked.AlphaModifier = (byte)(255 * lockedTime);
                    }
                }
            }

            partial class NewGameState : PopupWindowState
            {
                /// <summary>
                /// Story popup offering continue or new game; like the other popup states, it
                /// builds its UI component in the constructor.
                /// </summary>
                public NewGameState(IndieEngine.Components.StateMachineComponent machine)
                    : base(machine)
                {
                    uiComponent = new UINewGameComponent(machine.Owner);
                }

                /// <summary>
                /// These choices must be made before base OnEnter, which reads
                /// ShowUIComponentOnEnter and then animates in the texts filled here.
                /// </summary>
                public override void OnEnter(IndieEngine.Components.StateMachineComponent.State previousState)
                {
                    // Entering the story flow clears the arcade flag.
                    TheGame.Get.IsArcade = false;

                    bool isNew = false;
                    // If no game has ever started, base OnEnter skips showing the popup, and the
                    // state then shifts straight to ChooseDifficultyState.
                    if (!TheGame.Get.GameState.GameEverStarted )
                    {
                        ShowUIComponentOnEnter = false;
                        isNew = true;
                    }
                    else
                    {
                        // The difficulty label follows the same rule as ChooseModeState, except
                        // that here easy always uses region 74, whatever the language flags.
                        ShowUIComponentOnEnter = true;
                        (uiComponent as UINewGameComponent).progressText.SetText(TheGame.Get.GameState.StoryModeProgress);
                        (uiComponent as UINewGameComponent).difficulty.SetTextureCoords(UIMenu.Get.LanguageTextureInfo2, TheGame.Get.GameState.IsHardcore ? 17 : 14);
                        if (TheGame.Get.GameState.IsEasy)
                        {
                            (uiComponent as UINewGameComponent).difficulty.SetTextureCoords(UIMenu.Get.LanguageTextureInfo2, 74);
                        }
                    }
                    


                    base.OnEnter(previousState);

                    if (isNew)
                    {
                        Shift(typeof(ChooseDifficultyState));
                    }
                }

                /// <summary>
                /// Back returns to mode choice, continue goes to NewStoryChoiceState, and newGame
                /// first asks for confirmation through ConfirmOverwriteState.
                /// </summary>
                public override void ProcessAction(string action)
                {
                    if (action.Equals("menu_back"))
                    {
                        CloseAndGoToState(typeof(ChooseModeState));
                    }
                    if (action.Equals("continue"))
                    {

                        CloseAndGoToState(typeof(NewStoryChoiceState));
                    }
                    if (action.Equals("newGame"))
                    {
                        CloseAndGoToState(typeof(ConfirmOverwriteState));
                    }
                    base.ProcessAction(action);
                }


                partial class UINewGameComponent : PopupWindowState.UIPopupWindowComponent
                {
                    /// <summary>
                    /// Both fields are filled from the game state in NewGameState.OnEnter whenever
                    /// the popup is shown.
                    /// </summary>
                    public D2Text progressText;
                    public D2Image difficulty;
                }
            }
        }
    }
}
