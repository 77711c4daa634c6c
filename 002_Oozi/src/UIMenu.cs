/*
 * Builds the game's main menu and its pause menu as one GameObject whose behaviour is driven by a
 * nested state machine. The constructor picks a background animation, loads the shared GUI texture
 * atlases, creates the fading button-hint group and then builds MenuStateMachineComponent, which
 * registers the menu states and shifts into a starting one. The main menu picks its background by
 * story progress, while the pause menu's is fixed. Each frame, Update moves the background from
 * its show clip to its idle clip and, if the configuration asks for a level, starts loading it
 * once. ProcessAction forwards input actions to the state machine. States reach the menu through
 * the static Get instance and the GoTo flags, which WaitForMenuReadyState consumes once the
 * background is ready.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using IndieEngine;
using IndieEngine.Components;
using IndieEngine.Components.D2;
using Oozi.Model;

namespace Oozi
{
    public partial class UIMenu : GameObject
    {
        #region Properties

        /// <summary>
        /// Set by every constructor call, so after a pause menu is built Get returns that pause
        /// menu rather than any main menu built earlier.
        /// </summary>
        private static UIMenu instance;
        public static UIMenu Get
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Static, so the splash screen is entered only by the first MenuStateMachineComponent
        /// built in the process, whether that belongs to a main menu or a pause menu.
        /// </summary>
        private static bool splashScreenShown = false; 

        private MenuStateMachineComponent stateMachine;
        public MenuStateMachineComponent StateMachine
        {
            get { return stateMachine; }
        }

        /// <summary>
        /// One-shot requests read by WaitForMenuReadyState once MenuReady is true. Only the first
        /// set flag, checked in the order challenge, arcade, choose mode, is cleared and acted on
        /// in a given frame.
        /// </summary>
        public bool GoToChallengeSelection { get; set; }

        public bool GoToArcadeSelection { get; set; }

        public bool GoToChooseMode { get; set; }

        /// <summary>
        /// Animated screen element built from the path array in the constructor: clip 0 is the show
        /// animation and clip 1 the idle loop, and the pause menu's array adds a hide clip 2.
        /// </summary>
        D2GameScreenElement background;

        /// <summary>
        /// Parented to the background, not to the button group. MainMenuState sets its alpha to 0
        /// when entered from InactiveState.
        /// </summary>
        public D2Image version;

        /// <summary>
        /// Created only in demo builds and left null otherwise, which is why MainMenuState checks
        /// it before touching it.
        /// </summary>
        public D2Image demoImage;

        /// <summary>
        /// Holds the two button hints. Its AlphaModifier is driven by the showButtons and
        /// hideButtons animation sets, and the state machine's Update reacts to accept or back only
        /// when it equals 255.
        /// </summary>
        D2Group buttons; 

        public D2GameScreenElement Background
        {
            get
            {
                return background;
            }
        }
        
        bool isPauseMenu; 
        
        public bool CanEnterMenu { get; set; }

        D2Component mainMenuBG;
        /// <summary>
        /// Static language switches. The state machine constructor reads isPL to decide whether
        /// GreenlightState is registered.
        /// </summary>
        public static bool isPL = false;
    	public static bool isRU = true;
    	public static bool isCZ = false;
    	public static bool isTR = false;

        Texture2D buttonVoteYes;
        Texture2D buttonVoteNo;

        public Cursor cursor;

        /// <summary>
        /// Each TextureInfo is loaded from the path of its Texture2D atlas with a "_fil" suffix,
        /// and SetTextureCoords takes such an info plus a frame index to pick a region of that
        /// atlas.
        /// </summary>
        public TextureInfo LanguageTextureInfo { get; private set; }
        public Texture2D LanguageTexture { get; private set; }

        public TextureInfo LanguageTextureInfo2 { get; private set; }
        public Texture2D LanguageTexture2 { get; private set; }

        public TextureInfo InterfaceTextureInfo { get; private set; }
        public Texture2D InterfaceTexture { get; private set; }

        public TextureInfo InterfaceTexture2Info { get; private set; }
        public Texture2D InterfaceTexture2 { get; private set; }

        public TextureInfo InterfaceTexture3Info { get; private set; }
        public Texture2D InterfaceTexture3 { get; private set; }

        public TextureInfo DemoTextureInfo { get; private set; }
        public Texture2D DemoTexture { get; private set; }

        public static void LoadContent()
        {

        }

        /// <summary>
        /// Skips the shift when the menu is already inactive, but locks the main controller in
        /// either case.
        /// </summary>
        public void GoToInactive()
        {
            if (!(stateMachine.CurrentState is MenuStateMachineComponent.InactiveState))
            {
                stateMachine.Shift(typeof(MenuStateMachineComponent.InactiveState));
            }
            InputModule.Get.MainController.Locked = true;
        }
        /// <summary>
        /// Has no effect while the press-start screen is the current state.
        /// </summary>
        public void ShowTrialExpireScreen()
        {
            if (!(stateMachine.CurrentState is MenuStateMachineComponent.PressStartState))
            {
                stateMachine.Shift(typeof(MenuStateMachineComponent.TrialExpireScreenState));
            }
        }
        /// <summary>
        /// Restarts a random track from the "Menu" music set, then enters PlayingMovieState. Which
        /// movie plays and which state follows it were fixed when the state machine was built.
        /// </summary>
        public void ShowOutro()
        {
            MusicModule.Get.SetCurrentSet("Menu");
            MusicModule.Get.playRandomFromCurrentSet();
            stateMachine.Shift(typeof(MenuStateMachineComponent.PlayingMovieState));
        }
        /// <summary>
        /// Same music restart as ShowOutro, followed by the game-finished screen.
        /// </summary>
        public void ShowGameFinished() 
        {
            MusicModule.Get.SetCurrentSet("Menu");
            MusicModule.Get.playRandomFromCurrentSet();
            stateMachine.Shift(typeof(MenuStateMachineComponent.GameFinishedScreenState));
        }

        /// <summary>
        /// Reads TheGame.Get's game state, content and demo flag and the viewport size, and its
        /// state machine reads Level.Get for a pause menu, so those must be ready before
        /// construction.
        /// </summary>
        public UIMenu(bool isPauseMenu)
        {
            instance = this;
            this.isPauseMenu = isPauseMenu; 

            // Root container that the background and the button group hang from. It also owns the
            // named animation sets played by SetButtonsVisible.
            mainMenuBG = new D2Component(this, true);

            string[] gsiles;

            string[] chapter1Idle = new string[]
		    {
			    "skel\\Gui\\MainMenu_Xbox_Idle_01\\MainMenu_Xbox_Idle_01_Show",
			    "skel\\Gui\\MainMenu_Xbox_Idle_01\\MainMenu_Xbox_Idle_01_Idle",
		    };

            string[] chapter2Idle = new string[]
		    {
			    "skel\\Gui\\MainMenu_Xbox_Idle_02\\MainMenu_Xbox_Idle_02_Show",
			    "skel\\Gui\\MainMenu_Xbox_Idle_02\\MainMenu_Xbox_Idle_02_Idle",
		    };

            string[] chapter3Idle = new string[]
		    {
			    "skel\\Gui\\MainMenu_Xbox_Idle_03\\MainMenu_Xbox_Idle_03_Show",
			    "skel\\Gui\\MainMenu_Xbox_Idle_03\\MainMenu_Xbox_Idle_03_Idle",
		    };

            string[] chapter4Idle = new string[]
		    {
			    "skel\\Gui\\MainMenu_Xbox_Idle_04\\MainMenu_Xbox_Idle_04_Show",
			    "skel\\Gui\\MainMenu_Xbox_Idle_04\\MainMenu_Xbox_Idle_04_Idle",
		    };

            // Chapter background by story progress: above 17 gives chapter 4, above 11 chapter 3,
            // above 5 chapter 2, otherwise chapter 1. For example, level 12 selects chapter 3 and
            // level 5 selects chapter 1.
            if (!isPauseMenu)
                gsiles = TheGame.Get.GameState.StoryModeLevel > 23 ? chapter4Idle : TheGame.Get.GameState.StoryModeLevel > 17 ? chapter4Idle : TheGame.Get.GameState.StoryModeLevel > 11 ? chapter3Idle : TheGame.Get.GameState.StoryModeLevel > 5 ? chapter2Idle : chapter1Idle;
            else
                gsiles = new string[] { "skel\\Gui\\Xbox_PauseMenu_Ep01_01\\Xbox_PauseMenu_Ep01_01_Show", "skel\\Gui\\Xbox_PauseMenu_Ep01_01\\Xbox_PauseMenu_Ep01_01_Idle", "skel\\Gui\\Xbox_PauseMenu_Ep01_01\\Xbox_PauseMenu_Ep01_01_Hide" };


            if (!isPauseMenu)
            {
                background = new D2GameScreenElement(mainMenuBG.Root, new GameScreenElement(gsiles));
                // Scales the width of 1280 to the viewport width plus 0.2 percent. For example, a
                // 1920-wide viewport gives 1.002 × 1920 / 1280 = 1.503.
                background.Scale = 1.002f * GraphicsModule.Get.ViewportSize.X / 1280;
                background.VerticalAlignment = D2Element.VerticalAlignmentType.CENTER;
                background.HorizontalAlignment = D2Element.HorizontalAlignmentType.CENTER;

                // Starts the show clip. Update switches to the idle clip 1 when it ends, and
                // MenuReady waits for that.
                background.GameScreenElement.PlayAnimation(0);

            } else
            {
                background = new D2GameScreenElement(mainMenuBG.Root, new GameScreenElement(gsiles));
                background.VerticalAlignment = D2Element.VerticalAlignmentType.CENTER;
                background.HorizontalAlignment = D2Element.HorizontalAlignmentType.CENTER;

                // Same scale rule as the main-menu branch, so both backgrounds fit the viewport
                // width identically.
                background.Scale = 1.002f * GraphicsModule.Get.ViewportSize.X / 1280;
                background.GameScreenElement.PlayAnimation(0);

            }

            // Each atlas is loaded through the game's content manager as a pair of a TextureInfo
            // and a Texture2D from matching asset paths.
            LanguageTextureInfo = TheGame.Get.Content.Load<TextureInfo>("images/GUI/Language_01_fil");
            LanguageTexture = TheGame.Get.Content.Load<Texture2D>("images/GUI/Language_01");

            LanguageTextureInfo2 = TheGame.Get.Content.Load<TextureInfo>("images/GUI/Language_02_fil");
            LanguageTexture2 = TheGame.Get.Content.Load<Texture2D>("images/GUI/Language_02");

            InterfaceTextureInfo = TheGame.Get.Content.Load<TextureInfo>("images/GUI/Interface_01_fil");
            InterfaceTexture = TheGame.Get.Content.Load<Texture2D>("images/GUI/Interface_01");

            InterfaceTexture2Info = TheGame.Get.Content.Load<TextureInfo>("images/GUI/Interface_02_fil");
            InterfaceTexture2 = TheGame.Get.Content.Load<Texture2D>("images/GUI/Interface_02");

            InterfaceTexture3Info = TheGame.Get.Content.Load<TextureInfo>("images/GUI/Interface_03_pc_fil");
            InterfaceTexture3 = TheGame.Get.Content.Load<Texture2D>("images/GUI/Interface_03_pc");

            // The demo atlas is loaded only in demo builds, so DemoTexture and DemoTextureInfo
            // stay null otherwise.
            if (TheGame.Get.IsDemo)
            {
                DemoTextureInfo = TheGame.Get.Content.Load<TextureInfo>("images/GUI/Interface_Demo_fil");
                DemoTexture = TheGame.Get.Content.Load<Texture2D>("images/GUI/Interface_Demo");
            }

            buttonVoteYes = TheGame.Get.Content.Load<Texture2D>("images/GUI/Btn_YES");
            buttonVoteNo = TheGame.Get.Content.Load<Texture2D>("images/GUI/Btn_No");

            // Sibling of the background under the component root rather than a child of it.
            buttons = new D2Group(mainMenuBG.Root); 

            D2Image buttonB = new D2Image(buttons, InterfaceTexture);
            // Uses different atlas frames depending on whether a gamepad is in use, so the hint
            // matches the active input device.
            buttonB.SetTextureCoords(InterfaceTextureInfo, IndieEngine.PlatformModule.IsUsingGamePad ? 34 : 54);
            buttonB.AlignToCenter();
            // Offsets of ±300 on x and 224 on y from centre. The particle offsets in the state
            // machine's Update sit near these same x positions at the same height.
            buttonB.Position = new Vector2(-300, 224);

            D2Image buttonA = new D2Image(buttons, InterfaceTexture);
            buttonA.SetTextureCoords(InterfaceTextureInfo, IndieEngine.PlatformModule.IsUsingGamePad ? 33 : 55);
            buttonA.AlignToCenter();
            buttonA.Position = new Vector2(300, 224);

            // Parented to the background, so it is hidden or shown together with the background
            // art.
            version = new D2Image(background, InterfaceTexture);
            version.SetTextureCoords(InterfaceTextureInfo, 62);
            version.AlignToCenter();
            version.Position = new Vector2(-540, 259);

            // The fade-in and fade-out are registered as named sets on mainMenuBG and are played
            // only through SetButtonsVisible.
            D2Animation showButtonsAnim = D2AnimationFactory.CreateFadeInAnimation();
            showButtonsAnim.Target = buttons;
            mainMenuBG.AddAnimationToSet(showButtonsAnim, "showButtons");
            
            D2Animation hideButtonsAnim = D2AnimationFactory.CreateFadeOutAnimation();
            hideButtonsAnim.Target = buttons;
            mainMenuBG.AddAnimationToSet(hideButtonsAnim, "hideButtons");
            // The hints start fully transparent, so the accept and back feedback in the state
            // machine's Update stays off until some state calls SetButtonsVisible(true).
            buttons.AlphaModifier = 0;

            if (TheGame.Get.IsDemo)
            {
                demoImage = new D2Image(background, DemoTexture);
                demoImage.SetTextureCoords(DemoTextureInfo, 9);
                demoImage.Position = new Vector2(437, 106);
            }

            // Built after the background, buttons, version and demo image exist, because its
            // constructor already shifts into a starting state and its states read those members.
            stateMachine = new MenuStateMachineComponent(this, isPauseMenu);

            // Flags this object to keep updating while the game is paused, which the pause menu
            // depends on.
            this.UpdateThoughPaused = true;
            cursor = new Cursor(this);
        }

        /// <summary>
        /// The current menu state handles the action before the base GameObject handling runs.
        /// </summary>
        public override void ProcessAction(string action)
        {
            stateMachine.ProcessAction(action);
            
            base.ProcessAction(action);
        }

        /// <summary>
        /// Only starts a fade. The hints reach full alpha when the showButtons set finishes, not
        /// when this call returns.
        /// </summary>
        public void SetButtonsVisible(bool visible)
        {
            if (visible)
            {
                mainMenuBG.PlayAnimationSet("showButtons");
            }
            else
            {
                mainMenuBG.PlayAnimationSet("hideButtons");
            }
        }

       /// <summary>
       /// True once the show clip 0 has ended, or as soon as the idle clip 1 is playing. For
       /// example, it is false during the show clip, and true from the frame Update switches to
       /// clip 1.
       /// </summary>
       public bool MenuReady()
        {
           
           return ((background != null) && ((background.GameScreenElement.isEnded()) && (background.GameScreenElement.PlayedAnimation == 0)))
               || background.GameScreenElement.PlayedAnimation == 1 ;
        
        }
        /// <summary>
        /// Static, so a configuration-requested level is loaded only once per process, even when
        /// menus are rebuilt later.
        /// </summary>
        static bool configurationLevelLoaded = false;

        /// <summary>
        /// Runs the base update first, then advances the background clip, then checks for a
        /// configuration-driven level load.
        /// </summary>
        public override void Update(TimeSpan timeSpan)
        {
            base.Update(timeSpan);

            if (background != null)
            {

                // Chains the show clip into the idle loop. MenuReady relies on this switch.
                if ((background.GameScreenElement.isEnded()) && (background.GameScreenElement.PlayedAnimation == 0))
                {
                    background.GameScreenElement.PlayAnimation(1);
                }
                
            }
            // Triggers when a level index is configured (anything other than -1) or a map name is
            // set.
            if (Configuration.LoadLevel != -1 || !Configuration.LOAD_MAP.Equals(""))
            {
                if (!configurationLevelLoaded)
                {

                    // Before loading, the debug controller is activated and save-file loading is
                    // started.
                    InputModule.Get.ActivateDebugController();

                    TheGame.Get.GameState.StartLoadingSaveFile();

                    configurationLevelLoaded = true;
                    
                    
                    // Makes the loading screen continue without waiting for an input action.
                    TheGame.Get.gameScreenLoading.dontWaitForAction = true; 
                    if (!Configuration.LOAD_MAP.Equals(""))
                    {
                        // If both a map name and an index are configured, both loads are
                        // requested, with the map name first.
                        TheGame.Get.LoadLevel(Configuration.LOAD_MAP);
                    }

                    if (Configuration.LoadLevel != -1)
                    {
                        // The configured index is one-based. For example, LoadLevel = 3 loads
                        // level index 2.
                        TheGame.Get.LoadLevel(Configuration.LoadLevel - 1);
                    }

                    
                } 

            }

        }


        #endregion

        #region State

        public partial class MenuStateMachineComponent : StateMachineComponent
        {
            #region States

            /// <summary>
            /// Entered by a main menu that already has a main controller. It waits for the
            /// background to be ready, then chooses where the menu goes next.
            /// </summary>
            private class WaitForMenuReadyState : State
            {
                public WaitForMenuReadyState(StateMachineComponent owner)
                    : base(owner)
                {

                }
                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);
                    // Starts a random menu track each time the state is entered.
                    MusicModule.Get.SetCurrentSet("Menu");
                    MusicModule.Get.playRandomFromCurrentSet(); 

                }

                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);
                    // Nothing happens until MenuReady is true, so the next state never appears
                    // over an unfinished show animation.
                    if ((machine.Owner as UIMenu).MenuReady())
                    {
                       
                        // Each GoTo branch clears its flag and fades in the button hints, because
                        // the target state is entered directly and skips LoadingSaveState, whose
                        // OnLeave normally shows the hints.
                        if (UIMenu.Get.GoToChallengeSelection)
                        {
                            UIMenu.Get.GoToChallengeSelection = false;
                            this.Shift(typeof(MenuStateMachineComponent.LevelChoiceState));
                            UIMenu.Get.SetButtonsVisible(true);
                        }
                        else if (UIMenu.Get.GoToArcadeSelection)
                        {
                            UIMenu.Get.GoToArcadeSelection = false;
                            this.Shift(typeof(MenuStateMachineComponent.ArcadeChoiceState));
                            UIMenu.Get.SetButtonsVisible(true);
                        }
                        else if (UIMenu.Get.GoToChooseMode)
                        {
                            UIMenu.Get.GoToChooseMode = false;
                            this.Shift(typeof(MenuStateMachineComponent.ChooseModeState));
                            UIMenu.Get.SetButtonsVisible(true);
                        }
                        else if (IndieEngine.InputModule.Get.MainController == null)
                        {
                            
                                this.Shift(typeof(MenuStateMachineComponent.PressStartState));
                            
                            
                        }
                        else if (IndieEngine.PlatformModule.IsXbox)
                        {
                            this.Shift(typeof(MenuStateMachineComponent.MainMenuState));
                        }
                        else
                        {
                            this.Shift(typeof(MenuStateMachineComponent.LoadingSaveState));
                        }
                        
                    }
                }
            }


            /// <summary>
            /// Waits for a controller to join, makes it the main controller, plays the hide
            /// animation and then moves on to save loading.
            /// </summary>
            public class PressStartState : State
            {
                #region Components

                /// <summary>
                /// Screen element with three clips: show (0), idle (1) and hide (2), placed 115
                /// units from the centre on y.
                /// </summary>
                class UIPressStartComponent : D2Component
                {
                    public D2GameScreenElement pressStart;

                    public UIPressStartComponent(GameObject owner) : base(owner, true)
                    {
                        string[] gsi = new string[]{ "skel\\Gui\\PressStart_01\\PressStart_01_Show", "skel\\Gui\\PressStart_01\\PressStart_01_Idle", "skel\\Gui\\PressStart_01\\PressStart_01_Hide" };
                        pressStart = new D2GameScreenElement(this.Root, new GameScreenElement(gsi));
                        pressStart.AlignToCenter();
                        pressStart.Position = new Vector2(0, 115);
                        
                    }

                   

                }


                #endregion

                #region Fields

                UIPressStartComponent uiComponent;

              


                #endregion

                #region Methods

                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);
                    // The component is enabled only while this state is current. Entering also
                    // plays the show clip and forces the button hints fully transparent.
                    uiComponent.Enabled = true;
                    uiComponent.pressStart.GameScreenElement.PlayAnimation(0);
                    ((UIMenu)machine.Owner).buttons.AlphaModifier = 0;

                }

                public override void OnLeave(State nextState)
                {
                    base.OnLeave(nextState);
                    uiComponent.Enabled = false;
                }

                /// <summary>
                /// Creates the press-start component on the menu object up front and keeps it
                /// disabled until the state is entered.
                /// </summary>
                public PressStartState(StateMachineComponent machine) : base(machine)
                {
                    uiComponent = new UIPressStartComponent(machine.Owner);
                    uiComponent.Enabled = false;
                }

                /// <summary>
                /// While clip 2 is not playing, the show clip is chained into idle and joins are
                /// polled. Once a join starts the hide clip, further joins are ignored, and the
                /// state shifts to LoadingSaveState when that clip ends.
                /// </summary>
                public override void Update(TimeSpan timeSpan)
                {

                    base.Update(timeSpan);
                    if (uiComponent.pressStart.GameScreenElement.PlayedAnimation != 2)
                    {
                        if (uiComponent.pressStart.GameScreenElement.isEnded())
                        {
                            if (uiComponent.pressStart.GameScreenElement.PlayedAnimation == 0)
                            {
                                uiComponent.pressStart.GameScreenElement.PlayAnimation(1);
                            }
                        }
                        if (InputModule.Get.GetJoiningController() != null)
                        {
                            Controller tempController = InputModule.Get.GetJoiningController();
                            // The joining controller becomes the one that WaitForMenuReadyState
                            // and the state machine's Update read.
                            InputModule.Get.MainController = tempController;

                            uiComponent.pressStart.GameScreenElement.PlayAnimation(2);
                        }
                    }
                    else
                    {
                        if (uiComponent.pressStart.GameScreenElement.isEnded())
                        {

                            this.Shift(                                
                                typeof(MenuStateMachineComponent.LoadingSaveState)
                                );
                        }
                    }
                }

                #endregion

            }

            /// <summary>
            /// Polls the storage module every frame and moves to the main menu as soon as it
            /// reports it is not working.
            /// </summary>
            public class LoadingSaveState : State
            {
                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);
                    
                }

                /// <summary>
                /// Leaving this state is what fades in the button hints on the normal start-up
                /// path.
                /// </summary>
                public override void OnLeave(State nextState)
                {
                    base.OnLeave(nextState);
                    ((UIMenu)machine.Owner).SetButtonsVisible(true);
                    
                }
                public LoadingSaveState(StateMachineComponent machine)
                    : base(machine)
                {
                }

                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);
                    if (!StorageModule.Get.IsWorking)
                    {
                        this.Shift(typeof(MenuStateMachineComponent.MainMenuState));
                    }

                }
            }
            private partial class MainMenuState : State
            {
                #region Fields

                /// <summary>
                /// Menu component created by this state for the same owner, telling it whether it
                /// serves the pause menu.
                /// </summary>
                UIMainMenuComponent mainMenu;
                /// <summary>
                /// Cleared to null on every entry.
                /// </summary>
                System.Type goToWhenClosed;
                bool isPauseMenu;
                /// <summary>
                /// Records whether the state was entered from InactiveState, meaning the pause menu
                /// was just opened.
                /// </summary>
                bool wasInactive;

                /// <summary>
                /// Reset to -1 on every entry.
                /// </summary>
                float hidingVersionTime;

                #endregion

                #region Properties

                #endregion

                #region Methods
                public MainMenuState(StateMachineComponent owner, bool isPauseMenu)
                    : base(owner)
                {
                    this.isPauseMenu = isPauseMenu;
                    mainMenu = new UIMainMenuComponent(owner.Owner, isPauseMenu);
                }

                public override void OnEnter(State previousState)
                {
                    base.OnEnter(previousState);
                    mainMenu.Enabled = true;

                    // On each entry every option's parent is hidden and its second child made
                    // fully transparent, so every option starts from the same hidden look.
                    for (int i = 0; i < mainMenu.options.Count; i++)
                    {
                        mainMenu.options[i].Parent.IsHidden = true;
                        mainMenu.options[i].Parent.Children[1].AlphaModifier = 0;

                    }

                    goToWhenClosed = null;
                    // Selection goes back to the default every time the menu is entered, not to
                    // where it was left.
                    mainMenu.ResetSelectionToDefault();

                    wasInactive = previousState is MenuStateMachineComponent.InactiveState;

                    hidingVersionTime = -1;

                    // When opened from the inactive state, the version image and the demo image
                    // (if any) start transparent.
                    if (wasInactive)
                    {
                        UIMenu.Get.version.AlphaModifier = 0;
                        if (UIMenu.Get.demoImage != null)
                            UIMenu.Get.demoImage.AlphaModifier = 0;
                    }

                }

                #endregion
            }

            
            #endregion

            #region Methods

            /// <summary>
            /// Registers the states available to this menu. A few depend on build or context:
            /// DemoExitState only in demo builds, ChallengeInfoState only in a pause menu on a
            /// challenge level, and GreenlightState only when isPL is set and external links are
            /// allowed.
            /// </summary>
            public MenuStateMachineComponent(GameObject owner, bool isPauseMenu) : base(owner)
            {
                AddState(new WaitForMenuReadyState(this));

                
                AddState(new LoadingSaveState(this));
                AddState(new MainMenuState(this, isPauseMenu));
                AddState(new InactiveState(this));
                if (TheGame.Get.IsDemo)
                    AddState(new DemoExitState(this));
                AddState(new ChooseModeState(this));
                AddState(new NewGameState(this));
                AddState(new ConfirmOverwriteState(this));
                AddState(new ControlsState(this));
                AddState(new LevelChoiceState(this));
                AddState(new ArcadeChoiceState(this));
                AddState(new NewStoryChoiceState(this));
                AddState(new OptionsState(this));
                AddState(new ConfirmQuitState(this));
                AddState(new PressStartState(this));
                AddState(new ConfirmRestartState(this));
                AddState(new ChooseDifficultyState(this));
                AddState(new LoadNextLevelState(this));
                // Level.Get is read only for a pause menu, because the && stops evaluation when
                // isPauseMenu is false.
                if (isPauseMenu && Level.Get.isChallengeLevel())
                {
                    AddState(new ChallengeInfoState(this));
                }
                if (UIMenu.isPL && !TheGame.Get.NoExternalLinks)
                {
                    AddState(new GreenlightState(this));
                }
                AddState(new LoadFirstLevelState(this));

                if (!isPauseMenu)
                {
                    // The main menu's movie is the intro, and LoadFirstLevelState follows it.
                    AddState(new PlayingMovieState(
                        this,
                        "skel/Worlds/Movies/Intro_01/Intro_01_Idle",
                        typeof(LoadFirstLevelState),
                        true)
                    );

                }
                else
                {
                    // The pause menu picks the cut scene for the current level's original name, in
                    // gamepad or PC form. If no name matches, the name stays empty. For example,
                    // Level_0206 with a gamepad selects CutScene_02.
                    string movieName = "";
                    if (Level.Get.originalLevelName.Equals("Level_0106"))
                    {
                        movieName = PlatformModule.IsUsingGamePad ? "skel/Worlds/Movies/CutScene_01/CutScene_01_Idle" :
                            "skel/Worlds/Movies/CutScene_PC_01/CutScene_PC_01_Idle";
                    }
                    if (Level.Get.originalLevelName.Equals("Level_0206"))
                    {
                        movieName = PlatformModule.IsUsingGamePad ? "skel/Worlds/Movies/CutScene_02/CutScene_02_Idle":
                            "skel/Worlds/Movies/CutScene_PC_02/CutScene_PC_02_Idle";
                    }
                    if (Level.Get.originalLevelName.Equals("Level_0306"))
                    {
                        movieName = PlatformModule.IsUsingGamePad ? "skel/Worlds/Movies/CutScene_03/CutScene_03_Idle":
                            "skel/Worlds/Movies/CutScene_PC_03/CutScene_PC_03_Idle";
                    }
                    if (Level.Get.originalLevelName.Equals("Level_0406"))
                    {
                        movieName = PlatformModule.IsUsingGamePad ? "skel/Worlds/Movies/Outro_04/Outro_04_Idle" :
                            "skel/Worlds/Movies/Outro_PC_01/Outro_PC_01_Idle";
                    }
                    // In a demo build, Level_0201 gets the demo-end movie. This check runs last,
                    // so it overrides any earlier match.
                    if (TheGame.Get.IsDemo && Level.Get.originalLevelName.Equals("Level_0201"))
                    {
                        movieName = PlatformModule.IsUsingGamePad ? "skel/Worlds/Movies/DemoEnd_Xbox_01/DemoEnd_Xbox_01_Idle" :
                            "skel/Worlds/Movies/DemoEnd_PC_01/DemoEnd_PC_01_Idle";
                    }
 
                    // Level_0406 and, in a demo build, Level_0201 lead to the game-finished screen
                    // after the movie. Every other level leads to LoadNextLevelState.
                    System.Type nextState = Level.Get.originalLevelName.Equals("Level_0406") ? typeof(GameFinishedScreenState) : typeof(LoadNextLevelState);
                    if (TheGame.Get.IsDemo && Level.Get.originalLevelName.Equals("Level_0201"))
                    {
                        nextState = typeof(GameFinishedScreenState);
                    }
                    AddState(new PlayingMovieState(
                        this,
                        movieName,
                        nextState,
                        false)
                    );
				}
				// Both end screens are registered for every menu, so ShowTrialExpireScreen and
				// ShowGameFinished have a state to shift to.
				AddState(new TrialExpireScreenState(this));
                AddState(new GameFinishedScreenState(this));

                AddState(new SplashScreenState(this));

                // Main menu only. Without a controller the machine is not shifted here and stays
                // in whatever state StateMachineComponent starts in. The pause menu always starts
                // Inactive until it is opened. A main menu built after a level frees the mouse
                // that play pinned, as opening the pause menu does.
                if (!isPauseMenu)
                {
                    InputModule.Get.MouseControl.PinMouse = false;
                    if (InputModule.Get.MainController != null)
                        Shift(typeof (MenuStateMachineComponent.WaitForMenuReadyState));
                }

                if (isPauseMenu)
                    Shift(typeof(MenuStateMachineComponent.InactiveState));
                // Runs after the shifts above, so the first menu built in the process is sent to
                // the splash screen even if it was already shifted elsewhere.
                if (!UIMenu.splashScreenShown)
                {
                    UIMenu.splashScreenShown = true;
                    Shift(typeof(MenuStateMachineComponent.SplashScreenState));
                }
            }

            /// <summary>
            /// Returns true only for level indices 0, 2 and 6. For example, 1 returns false.
            /// </summary>
            static bool IsDemoLevel(int levelIndex)
            {
                switch (levelIndex)
                {
                    case 0:
                    case 2:
                    case 6:
                        return true;

                    default:
                        return false;

                }

            }
            /// <summary>
            /// Gives press feedback for accept and back only when no load is running, the hints are
            /// fully visible, and the current state is not one of the four full-screen states
            /// listed.
            /// </summary>
            public override void Update(TimeSpan timeSpan)
            {
                base.Update(timeSpan);

                if (!TheGame.Get.IsLoading && UIMenu.Get.buttons.AlphaModifier == 255
                    && !(CurrentState is TrialExpireScreenState)
                    && !(CurrentState is GameFinishedScreenState)
                    && !(CurrentState is PlayingMovieState)
                    && !(CurrentState is ChooseDifficultyState))
                {

                    

                    if (InputModule.Get.MainController.getBool(InputModuleButtons.ACCEPT, true))
                    {
                        // Particles are placed relative to the viewport centre. On a 1280×720
                        // viewport, menu_A lands at (287, 584) and menu_B at (991, 584).
                        TheGame.Get.ParticleManager.TriggerParticle("menu_A", GraphicsModule.Get.ViewportSize * 0.5f + new Vector2(-353, 224));
                        Level.playSound("GUI_Button_Pressed");
                    }

                    if (InputModule.Get.MainController.getBool(PlayerControlKeys.ACTION_BACK, true))
                    {
                        TheGame.Get.ParticleManager.TriggerParticle("menu_B", GraphicsModule.Get.ViewportSize * 0.5f + new Vector2(351, 224));
                        Level.playSound("GUI_Button_Pressed");
                    }

                }
            }
            #endregion
        }

        #endregion


    }
}
