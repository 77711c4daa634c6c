/*
 * Builds the popups of the menu state machine that lead into a story game: a two-option window
 * with "continue" and "newGame" actions, a yes/no prompt, a difficulty picker, a story level
 * carousel and a demo level picker. Each state creates its UI component in its constructor. Option
 * actions reach ProcessAction, which switches state through CloseAndGoToState. Choosing a
 * difficulty writes flags into TheGame.Get.GameState, zeroes story progress and closes toward
 * PlayingMovieState; OnLeave then marks the game as started and saves. The level carousel reads
 * StoryModeLevel and StoryStarsObtained every frame to decide what is shown and what may be
 * started.
 */
using System;
using System.Linq;
using IndieEngine;
using IndieEngine.Components;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using IndieEngine.Components.D2;
using Oozi.Model;

namespace Oozi
{
    public partial class UIMenu : GameObject
    {
        public partial class MenuStateMachineComponent : StateMachineComponent
        {
            private partial class NewGameState : PopupWindowState
            {
                private partial class UINewGameComponent : UIPopupWindowComponent
                {
                    /// <summary>
                    /// Each AddOption is followed by options.Last(), so the scale line must stay
                    /// directly after the AddOption call it belongs to, or it would scale a
                    /// different button.
                    /// </summary>
                    public UINewGameComponent(GameObject owner)
                        : base(owner, 27, true)
                    {
                        OptionHeight = 70;

                        AddOption(D2OoziChoiceMenuComponent.CreateButtonBackground(), 23, "continue", "");
                        options.Last().Parent.Scale = .85f;

                        AddOption(D2OoziChoiceMenuComponent.CreateButtonBackground(), 25, "newGame", "");
                        options.Last().Parent.Scale = .85f;
                        // The options group is moved down so the buttons sit below the title at y
                        // -75 and the progress text at y -54.5.
                        optionsGroup.Position = new Vector2(0, 60);

                        D2Image optionTitle;
                        optionTitle = new D2Image(Root, UIMenu.Get.LanguageTexture);
                        OoziExtenstions.SetTextureCoords(optionTitle, UIMenu.Get.LanguageTextureInfo, 33);
                        optionTitle.HorizontalAlignment = HorizontalAlignmentType.Center;
                        optionTitle.VerticalAlignment = VerticalAlignmentType.Center;
                        optionTitle.Position = new Vector2(0, -75);

                        progressText = D2OoziChoiceMenuComponent.CreateProgressText(Root);
                        // The x offset depends on the language flags: PL, CZ and RU use -40, TR
                        // uses -35, and every other language uses -50. For example, Turkish places
                        // the text at (-35, -54.5).
                        progressText.Position = new Vector2(isPL ? -40 : (isCZ ? -40 : isRU ? -40 : (isTR ? -35 : -50)), -54.5f);
                        progressText.AlignToCenter();
                        progressText.TextVerticalAlignment = D2Element.VerticalAlignmentType.Center;
                        progressText.TextHorizontalAlignment = D2Element.HorizontalAlignmentType.Center;

                        // The difficulty image is placed to the right of the progress text at
                        // (125, -51). Its texture coordinates are set only here.
                        difficulty = new D2Image(Root, UIMenu.Get.LanguageTexture2);
                        OoziExtenstions.SetTextureCoords(difficulty, UIMenu.Get.LanguageTextureInfo2, 14);
                        difficulty.Position = new Vector2(125, -51);
                        difficulty.AlignToCenter();

                    }
                }
            }


            /// <summary>
            /// Difficulty picker with three options. A pick stores the difficulty flags, zeroes
            /// story progress and closes toward PlayingMovieState; "menu_back" returns to
            /// ChooseModeState.
            /// </summary>
            private class ChooseDifficultyState : PopupWindowState
            {
                public ChooseDifficultyState(StateMachineComponent machine)
                    : base(machine)
                {
                    uiComponent = new UIChooseDifficultyComponent(machine.Owner);
                }
                private class UIChooseDifficultyComponent : UIPopupWindowComponent
                {
                    D2Image diffInfo;
                    /// <summary>
                    /// Options are added in the order easy, normal, hardcore, which makes them
                    /// selectedItem 0, 1 and 2 in Update and SelectNormal. Each button's
                    /// Children[1] is cast with "as"; if that child is not a D2Image, the cast
                    /// gives null and the next line throws.
                    /// </summary>
                    public UIChooseDifficultyComponent(GameObject owner)
                        : base(owner, 25, true)
                    {
                        OptionHeight = 40;
                        AddOption(D2OoziChoiceMenuComponent.CreateButtonBackground(), 32, "easy", "");
                        // These offsets are added to the position AddOption already gave each
                        // button, so they shift the buttons relative to that layout rather than
                        // set it.
                        options.Last().Parent.Position += new Vector2(0, -25);
                        var gameSt = options.Last().Parent.Children[1] as D2Image;
                        gameSt.Image = UIMenu.Get.InterfaceTexture3;
                        OoziExtenstions.SetTextureCoords(gameSt, UIMenu.Get.InterfaceTexture3Info, 59);

                        AddOption(D2OoziChoiceMenuComponent.CreateButtonBackground(), 32, "normal", "");
                        options.Last().Parent.Position += new Vector2(0, -5);
                        var gameSt2 = options.Last().Parent.Children[1] as D2Image;
                        gameSt2.Image = UIMenu.Get.LanguageTexture2;
                        OoziExtenstions.SetTextureCoords(gameSt2, UIMenu.Get.LanguageTextureInfo2, 18);

                        AddOption(D2OoziChoiceMenuComponent.CreateButtonBackground(), 31, "hardcore", "");
                        options.Last().Parent.Position += new Vector2(0, 15);
                        var gameSt3 = options.Last().Parent.Children[1] as D2Image;
                        gameSt3.Image = UIMenu.Get.LanguageTexture2;
                        OoziExtenstions.SetTextureCoords(gameSt3, UIMenu.Get.LanguageTextureInfo2, 19);

                        // The whole group is moved up and drawn at 80% size. The title and info
                        // image are placed outside it, at y -138 and y 119.
                        optionsGroup.Position = new Vector2(0, -63);
                        optionsGroup.Scale = .8f;
                        D2Image optionTitle;
                        optionTitle = new D2Image(Root, UIMenu.Get.LanguageTexture);
                        OoziExtenstions.SetTextureCoords(optionTitle, UIMenu.Get.LanguageTextureInfo, 52);
                        optionTitle.HorizontalAlignment = HorizontalAlignmentType.Center;
                        optionTitle.VerticalAlignment = VerticalAlignmentType.Center;
                        optionTitle.Position = new Vector2(0, -138);

                        // The starting coordinates (16) match the ones Update uses for
                        // selectedItem 1, so the first frame matches the normal option that
                        // OnEnter selects.
                        diffInfo = new D2Image(Root, UIMenu.Get.LanguageTexture2);
                        OoziExtenstions.SetTextureCoords(diffInfo, UIMenu.Get.LanguageTextureInfo2, 16);
                        diffInfo.HorizontalAlignment = HorizontalAlignmentType.Center;
                        diffInfo.VerticalAlignment = VerticalAlignmentType.Center;
                        diffInfo.Position = new Vector2(0, 119);
                    }
                    /// <summary>
                    /// Each frame the info image follows the highlighted option. Item 0 switches to
                    /// InterfaceTexture3 at index 60. Item 1 uses LanguageTexture2 at index 16, and
                    /// any other index uses LanguageTexture2 at index 15. The texture is swapped
                    /// before the coordinates because the index refers to the texture just
                    /// assigned.
                    /// </summary>
                    public override void Update(TimeSpan timeSpan)
                    {
                        base.Update(timeSpan);
                        if (selectedItem == 0)
                        {
                            diffInfo.Image = UIMenu.Get.InterfaceTexture3;
                            OoziExtenstions.SetTextureCoords(diffInfo, UIMenu.Get.InterfaceTexture3Info, 60);
                        }
                        else
                        {
                            diffInfo.Image = UIMenu.Get.LanguageTexture2;
                            if (selectedItem == 1)
                            {
                                OoziExtenstions.SetTextureCoords(diffInfo, UIMenu.Get.LanguageTextureInfo2, 16);
                            }
                            else
                            {
                                OoziExtenstions.SetTextureCoords(diffInfo, UIMenu.Get.LanguageTextureInfo2, 15);
                            }
                        }
                        diffInfo.PreUpdate();
                    }
                    /// <summary>
                    /// Selects index 1 (normal) and reports it through OnElementSelected, so
                    /// traversionList must hold at least two entries when this runs.
                    /// </summary>
                    public void SelectNormal() {
                        selectedItem = 1;
                        OnElementSelected(traversionList[selectedItem], false);
                    }
                }
                /// <summary>
                /// While the popup closes toward PlayingMovieState, the game-screen fade is made
                /// visible once the popup animation's playingTime passes 0.22. Closing toward
                /// ChooseModeState leaves the fade untouched.
                /// </summary>
                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);
                    if (status == Status.Closing && goToWhenClosed.Equals(typeof(PlayingMovieState))
                        && uiComponent.popup.GameScreenElement.playingTime > 0.22f)
                        TheGame.Get.gameScreenFadeInOut.Visible = true;
                }
                /// <summary>
                /// Every time the state is entered, normal is preselected, whatever was highlighted
                /// last time.
                /// </summary>
                public override void OnEnter(StateMachineComponent.State previousState)
                {
                    base.OnEnter(previousState);
                    ((UIChooseDifficultyComponent)uiComponent).SelectNormal();
                }
                /// <summary>
                /// Only a difficulty pick closes toward PlayingMovieState, so only then is
                /// GameEverStarted set and saved. ProcessAction runs before this, so the save file
                /// holds the already zeroed progress.
                /// </summary>
                public override void OnLeave(StateMachineComponent.State nextState)
                {
                    base.OnLeave(nextState);

                    if (goToWhenClosed.Equals(typeof(PlayingMovieState))) {
                        TheGame.Get.GameState.GameEverStarted = true;
                        TheGame.Get.GameState.StoreToSaveFile();
                    }
                }
                public override void ProcessAction(string action) //called when the player selects one of the options
                {
                    if (action.Equals("menu_back"))
                    {
                        // ControlEnabled is turned off together with the close request, so the
                        // popup takes no further option input while it closes.
                        CloseAndGoToState(typeof(ChooseModeState));
                        uiComponent.ControlEnabled = false;
                    }
                    // The three picks map to two flags: hardcore sets IsHardcore, easy sets
                    // IsEasy, and normal clears both. No branch sets both flags at once.
                    if (action.Equals("hardcore") || action.Equals("normal") || action.Equals("easy"))
                    {
                        if (action.Equals("hardcore"))
                        {
                            TheGame.Get.GameState.IsHardcore = true;
                            TheGame.Get.GameState.IsEasy = false;
                        }
                        else if (action.Equals("normal"))
                        {
                            TheGame.Get.GameState.IsHardcore = false;
                            TheGame.Get.GameState.IsEasy = false;
                        }
                        else
                        {
                            TheGame.Get.GameState.IsHardcore = false;
                            TheGame.Get.GameState.IsEasy = true;
                        }

                        uiComponent.ControlEnabled = false;

                        // Story progress is reset for a fresh game: level 0, score 0, and every
                        // score and star count zeroed. The loop is bounded by
                        // StoryModeScores.Length, so StoryStarsObtained must be at least as long,
                        // or an IndexOutOfRangeException follows.
                        TheGame.Get.GameState.StoryModeLevel = 0;
                        TheGame.Get.score = 0;
                        for (int i = 0; i < TheGame.Get.GameState.StoryModeScores.Length; i++)
                        {
                            TheGame.Get.GameState.StoryModeScores[i] = 0;
                            TheGame.Get.GameState.StoryStarsObtained[i] = 0;
                        }
                        CloseAndGoToState(typeof(PlayingMovieState));
                    }


                    // base.ProcessAction runs for every action, including the ones handled above.
                    base.ProcessAction(action);
                }

            }


            /// <summary>
            /// Yes/no popup: "no" or "menu_back" returns to NewGameState, and "yes" moves on to
            /// difficulty selection.
            /// </summary>
            private class ConfirmOverwriteState : PopupWindowState
            {
                public ConfirmOverwriteState(StateMachineComponent machine)
                    : base(machine)
                {
                    uiComponent = new UIConfirmOverwriteComponent(machine.Owner);
                }

                private class UIConfirmOverwriteComponent : UIPopupWindowComponent
                {
                    public UIConfirmOverwriteComponent(GameObject owner)
                        : base(owner, 25, false)
                    {
                        OptionHeight = 40;
                        // The whole popup root is shifted 56 units down from its base position.
                        Root.Position += new Vector2(0, 56);

                        // "no" is added first, so it is index 0 and sits on the left; "yes" is
                        // index 1 and sits on the right.
                        AddOption(D2OoziChoiceMenuComponent.CreateSmallButtonBackground(), 32, "no", "");
                        options.Last().Parent.Position += new Vector2(-180, 20);

                        AddOption(D2OoziChoiceMenuComponent.CreateSmallButtonBackground(), 31, "yes", "");
                        options.Last().Parent.Position += new Vector2(180, -20);

                        // Horizontal traversion matches the side-by-side layout, so left and right
                        // input moves between no and yes.
                        traversionAxis = TraversionAxis.Horizontal;

                        optionsGroup.Position = new Vector2(0, 45);

                        D2Image optionTitle;
                        optionTitle = new D2Image(Root, UIMenu.Get.LanguageTexture);
                        OoziExtenstions.SetTextureCoords(optionTitle, UIMenu.Get.LanguageTextureInfo, 43);
                        optionTitle.HorizontalAlignment = HorizontalAlignmentType.Center;
                        optionTitle.VerticalAlignment = VerticalAlignmentType.Center;
                        optionTitle.Position = new Vector2(0, -20);
                    }

                }
                /// <summary>
                /// The two ifs are independent, but no action matches both. Input is disabled only
                /// on "yes", before the close toward ChooseDifficultyState.
                /// </summary>
                public override void ProcessAction(string action) //called when the player selects one of the options
                {
                    if (action.Equals("menu_back") || action.Equals("no"))
                    {
                        CloseAndGoToState(typeof(NewGameState));
                    }
                    if (action.Equals("yes"))
                    {
                        uiComponent.ControlEnabled = false;
                        CloseAndGoToState(typeof(ChooseDifficultyState));
                    }
                    base.ProcessAction(action);
                }

            }


            /// <summary>
            /// Story level selection state. Entering it loads the saved progress into the carousel,
            /// and "menu_back" returns to ChooseModeState. Starting a level is handled by the
            /// component itself, not by ProcessAction.
            /// </summary>
            public class NewStoryChoiceState : PopupWindowState
            {
                public NewStoryChoiceState(StateMachineComponent machine)
                    : base(machine)
                {
                    // The state passes itself to the component, which reads its status and calls
                    // CloseAndGoToState on it to start level 0.
                    uiComponent = new UIStoryChoiceComponent(machine.Owner, true, false, this);
                }
                /// <summary>
                /// Control is re-enabled on every entry because the component switches it off after
                /// starting a level.
                /// </summary>
                public override void OnEnter(StateMachineComponent.State previousState)
                {
                    base.OnEnter(previousState);
                    ((UIStoryChoiceComponent)uiComponent).UpdateFromGameState();
                    TheGame.Get.IsArcade = false;
                    uiComponent.ControlEnabled = true;
                }
                public override void ProcessAction(string action) //called when the player selects one of the options
                {
                    if (action.Equals("menu_back"))
                    {
                        CloseAndGoToState(typeof(ChooseModeState));
                    }

                    base.ProcessAction(action);
                }
                /// <summary>
                /// Three-slot carousel around the selected story level. Each frame Update turns
                /// stick, mouse and hold input into a step of -1, 0 or +1, clamps the selection,
                /// redraws thumbnails, locks, stars, title and counter, and starts the level on
                /// accept.
                /// </summary>
                public class UIStoryChoiceComponent : UIPopupWindowComponent
                {
                    /// <summary>
                    /// Number of thumbnail slots: left, middle and right.
                    /// </summary>
                    private const int numImages = 3;

                    private D2Image info;
                    private D2Image[] images;
                    private D2Image[][] stars;
                    /// <summary>
                    /// Animated marker drawn under whichever slot holds the selected level.
                    /// </summary>
                    private D2GameScreenElement activeSelection;

                    private int offset = 0;
                    private int selectedLevel;

                    private D2Image levelTitle;
                    private D2Text levelCounter;
                    private D2Image arrowLeft;
                    private D2Image arrowRight;
                    private D2Image background;

                    private D2Image[] locked;

                    /// <summary>
                    /// Levels are indexed 0 to 23: numLevels is the count shown in the counter, and
                    /// maxLevel is the last index.
                    /// </summary>
                    private int numLevels = 24;

                    private int maxLevel = 23;

                    /// <summary>
                    /// Repeat timer for held input. A value of -1 means nothing is held; otherwise
                    /// it counts down to the next automatic step.
                    /// </summary>
                    private float holdingTime = 0;

                    private PopupWindowState ownerState;

                    public UIStoryChoiceComponent(GameObject owner,  bool challengeMode, bool storyMode, PopupWindowState ownerState)
                        : base(owner, 27, true)

                    {
                        IsQuickScrollEnabled = true;
                        this.ownerState = ownerState;
                        // The background parents the thumbnails, arrows, title and counter. It
                        // starts fully transparent and is set to 255 by Update once the state is
                        // neither closing nor closed.
                        background = new D2Image(Root, Get.InterfaceTexture3);
                        OoziExtenstions.SetTextureCoords(background, Get.InterfaceTexture3Info, 52);

                        background.HorizontalAlignment = HorizontalAlignmentType.Center;
                        background.VerticalAlignment = VerticalAlignmentType.Center;
                        background.Position = new Vector2(0, 50);
                        background.AlphaModifier = 0;

                        D2Image backdrop;
                        backdrop = new D2Image(Root, UIMenu.Get.LanguageTexture2);
                        backdrop.AlignToCenter();
                        backdrop.Position = new Vector2(0, -131);
                        OoziExtenstions.SetTextureCoords(backdrop, UIMenu.Get.LanguageTextureInfo2, 39);


                        images = new D2Image[numImages];
                        stars = new D2Image[numImages][];
                        locked = new D2Image[numImages];

                        for (int i = 0; i < numImages; i++)
                        {
                            D2Image selItem = images[i] = new D2Image(background, Get.InterfaceTexture3);
                            OoziExtenstions.SetTextureCoords(selItem, Get.InterfaceTexture3Info, 7 + i);
                            selItem.AlignToCenter();
                            // Slot x positions are -187, 0 and 187 for i = 0, 1 and 2.
                            selItem.Position = new Vector2((-187 + i * 187f), -25);

                            stars[i] = new D2Image[5];

                            // The lock overlay is a child of its thumbnail, so it follows the
                            // thumbnail's position and scale.
                            locked[i] = new D2Image(selItem, Get.InterfaceTexture3);
                            OoziExtenstions.SetTextureCoords(locked[i], Get.InterfaceTexture3Info, 25);
                            locked[i].AlignToCenter();

                            for (int j = 0; j < 5; j++)
                            {
                                D2Image star;
                                star = new D2Image(selItem, Get.InterfaceTexture3);
                                star.AlignToCenter();
                                // Five stars per slot sit at x -50, -25, 0, 25 and 50, at y 65
                                // below the thumbnail.
                                star.Position = new Vector2(-50f + j * 25f, 65);

                                OoziExtenstions.SetTextureCoords(star, Get.InterfaceTexture3Info, 57);
                                stars[i][j] = star;
                            }
                        }

                        levelTitle = new D2Image(background, Get.InterfaceTexture3);
                        OoziExtenstions.SetTextureCoords(levelTitle, Get.InterfaceTexture3Info, 28);
                        levelTitle.AlignToCenter();
                        levelTitle.Position = new Vector2(0, 86);

                        levelCounter = new D2Text(background);
                        levelCounter.SetFont("small");
                        // Placeholder only; Update rewrites the counter every frame.
                        levelCounter.SetText("1/24");
                        levelCounter.TextHorizontalAlignment = D2Element.HorizontalAlignmentType.Center;
                        levelCounter.TextVerticalAlignment = D2Element.VerticalAlignmentType.Center;
                        levelCounter.Position = new Vector2(0, 116);


                        arrowLeft = new D2Image(background, Get.InterfaceTexture3);
                        OoziExtenstions.SetTextureCoords(arrowLeft, Get.InterfaceTexture3Info, 27);
                        arrowLeft.AlignToCenter();
                        arrowLeft.Position = new Vector2(-285f, -30);

                        arrowRight = new D2Image(background, Get.InterfaceTexture3);
                        OoziExtenstions.SetTextureCoords(arrowRight, Get.InterfaceTexture3Info, 26);
                        arrowRight.AlignToCenter();
                        arrowRight.Position = new Vector2(285f, -30);

                        activeSelection = new D2GameScreenElement(Root, new GameScreenElement("skel/GUI/StoryMode_Selection_01/StoryMode_Selection_01_Idle"));
                        activeSelection.AlignToCenter();
                    }
                    /// <summary>
                    /// Clamps the saved level to the last index; for example, a saved
                    /// StoryModeLevel of 30 selects level 23. It also unhides the root, which
                    /// Update may have hidden while closing.
                    /// </summary>
                    public void UpdateFromGameState()
                    {
                        selectedLevel = Math.Min(TheGame.Get.GameState.StoryModeLevel, maxLevel);
                        Root.IsHidden = false;
                    }
                    public override void Update(TimeSpan timeSpan)
                    {
                        base.Update(timeSpan);

                        // When starting level 0 closes the state, the root is hidden in the last
                        // 0.1 of the popup animation, and PreUpdate applies the change in the same
                        // frame.
                        if (popup.GameScreenElement.playingTime + 0.1f > popup.GameScreenElement.currentAnimation.totalAnimationTime 
                            && selectedLevel == 0 && ownerState.status == Status.Closing)
                        {
                            Root.IsHidden = true;
                            Root.PreUpdate();
                        }

                        // No input is read and nothing is redrawn once the owner state is closing
                        // or closed.
                        if (ownerState.status == Status.Closing || ownerState.status == Status.Closed)
                            return;

                        background.AlphaModifier = 255;
                        // change holds a single-step axis move for this frame. dred holds the
                        // current axis value truncated to an int and drives the hold repeat below.
                        int change = InputModule.Get.MainController.GetAxisChange(113730);

                        int dred = (int)InputModule.Get.MainController.getFloat(113730);

                        // Timer trace: while nothing is held it stays at -1. On the first held
                        // frame it is set to 0.4 and then counts down. When the axis is held and
                        // the timer drops below 0, one step in the axis direction is taken and the
                        // timer resets to 0.27. So a held stick repeats after about 0.4 s, then
                        // every 0.27 s.
                        if (dred == 0 && !InputModule.Get.MouseControl.IsButtonLeft)
                            holdingTime = -1;
                        if (dred != 0 || InputModule.Get.MouseControl.IsButtonLeft)
                        {
                            if (holdingTime == -1)
                                holdingTime = 0.4f;
                        }
                        if (dred != 0 || InputModule.Get.MouseControl.IsButtonLeft)
                        {
                            holdingTime -= timeSpan.TotalSecondsF();
                            if (dred != 0 && holdingTime < 0)
                            {
                                holdingTime = 0.27f;
                                change = dred;
                            }
                        }
                        // A held mouse button repeats once the same timer runs out, and that
                        // repeat reuses the click checks below.
                        bool hold = InputModule.Get.MouseControl.IsButtonLeft && holdingTime < 0;

                        if (InputModule.Get.MouseControl.IsNewClick() || hold)
                        {
                            // Left arrow or left slot steps back, and right arrow or right slot
                            // steps forward. The middle slot moves only at the ends: at level 0 it
                            // shows level 1, so it steps right; at level 23 it shows level 22, so
                            // it steps left.
                            if (arrowLeft.IsInside(InputModule.Get.MouseControl.MousePosition, 0) || images[0].IsInside(InputModule.Get.MouseControl.MousePosition, 0))
                                if (selectedLevel > 0)
                                    change = -1;
                            if (images[1].IsInside(InputModule.Get.MouseControl.MousePosition, 0))
                            {
                                if (selectedLevel == 0)
                                    change = 1;
                                if (selectedLevel == numLevels - 1)
                                    change = -1;
                            }
                            if (arrowRight.IsInside(InputModule.Get.MouseControl.MousePosition, 0) || images[2].IsInside(InputModule.Get.MouseControl.MousePosition, 0))
                                if (selectedLevel < numLevels - 1)
                                    change = 1;
                            // After a mouse-hold step the timer is rearmed to 0.27.
                            if (hold)
                                holdingTime = 0.27f;
                        }

                        // The step is applied, then clamped to 0..23.
                        selectedLevel += change;

                        if (selectedLevel < 0)
                            selectedLevel = 0;
                        if (selectedLevel > numLevels - 1)
                            selectedLevel = numLevels - 1;

                        // Without UnlockAllLevels or demo mode, the selection cannot pass the
                        // highest reached level. In demo mode, locks come from IsDemoLevel further
                        // below.
                        if (selectedLevel > TheGame.Get.GameState.StoryModeLevel && !Configuration.UnlockAllLevels && !TheGame.Get.IsDemo)
                            selectedLevel = TheGame.Get.GameState.StoryModeLevel;


                        // image is the level shown in the middle slot, kept within 1..22 so three
                        // real levels are always shown. wtf is the slot of the selected level. For
                        // example, selectedLevel 23 gives image 22, slots showing levels 21, 22
                        // and 23, and wtf 2; selectedLevel 0 gives wtf 0.
                        int image = selectedLevel;
                        if (image == 0) image = 1;
                        if (image == maxLevel) image = maxLevel - 1;
                        arrowLeft.IsHidden = selectedLevel <= 0;
                        arrowRight.IsHidden = selectedLevel >= maxLevel;
                        int wtf = image > selectedLevel ? 0 : image < selectedLevel ? 2 : 1;

                        if (Get.InterfaceTexture3Info == null)
                            System.Threading.Thread.Sleep(5000); //shitty anti texture bug for debugging beta mc

                        // The marker sits 48 units below the highlighted slot.
                        activeSelection.Position = images[wtf].Position + new Vector2(0, 48);

                        for (int i = 0; i < numImages; i++)
                        {
                            D2Image tmp = images[i];
                            // The thumbnail index is 7 plus the slot's level, wrapped by 24 once
                            // it reaches 25. For example, level 18 gives 25, which becomes 1, and
                            // level 23 gives 30, which becomes 6.
                            int levelThumb = image + 7 + (i - 1);
                            if (levelThumb >= 25)
                                levelThumb -= 24;
                            OoziExtenstions.SetTextureCoords(tmp, Get.InterfaceTexture3Info, levelThumb);
                            // The highlighted slot is drawn at full size and opacity; the other
                            // two at 0.9 scale and alpha 180.
                            if (i == wtf)
                            {
                                tmp.Scale = 1;
                                tmp.AlphaModifier = 255;
                            }
                            else
                            {
                                tmp.Scale = 0.9f;
                                tmp.AlphaModifier = 180;
                            }
                            // A slot's lock is hidden for levels up to StoryModeLevel. In demo
                            // mode, any non-demo level stays locked.
                            int level = image + i - 1;
                            locked[i].IsHidden = level <= TheGame.Get.GameState.StoryModeLevel;

                            if (TheGame.Get.IsDemo && !IsDemoLevel(level))
                                locked[i].IsHidden = false;

                            for (int j = 0; j < 5; j++)
                            {
                                // The first StoryStarsObtained[level] stars are shown. Levels 5,
                                // 11, 17 and 23 (level % 6 == 5) show none. The array must cover
                                // indices up to 23.
                                bool vis = j < TheGame.Get.GameState.StoryStarsObtained[level];

                                if (level % 6 == 5)
                                    vis = false;
                                stars[i][j].AlphaModifier = (byte)(vis ? 255 : 0);

                            }

                        }

                        // The title index is 28 plus the level, so levels 0 to 23 use 28 to 51.
                        OoziExtenstions.SetTextureCoords(levelTitle, Get.InterfaceTexture3Info, 28 + selectedLevel);



                        // The counter is rebuilt in place; for example, selectedLevel 4 shows
                        // "5/24".
                        levelCounter.Text.Clear();
                        levelCounter.Text.Append(selectedLevel + 1);
                        levelCounter.Text.Append("/");
                        levelCounter.Text.Append(numLevels);
                        levelCounter.ProcessText();

                        // A mouse click starts a level only if it hit the marker in a frame with
                        // no step, so a click that moved the selection does not also start a
                        // level. In the condition, && binds before ||, so UnlockAllLevels alone
                        // lets any level start.
                        if (InputModule.Get.MainController.getBool(InputModuleButtons.ACCEPT, true) || (activeSelection.IsInside(InputModule.Get.MouseControl.MousePosition, 0) && InputModule.Get.MouseControl.IsNewClick() && change == 0))
                        {
                            int lvl = selectedLevel;
                            if (lvl <= TheGame.Get.GameState.StoryModeLevel && (!TheGame.Get.IsDemo || IsDemoLevel(lvl)) || Configuration.UnlockAllLevels)
                            {
                                TheGame.Get.IsArcade = false;

                                // Level 0 goes through PlayingMovieState via the owner state;
                                // other levels load directly. Either way input is disabled until
                                // OnEnter turns it back on.
                                if (lvl == 0)
                                {
                                    ownerState.CloseAndGoToState(typeof(PlayingMovieState));
                                }
                                else
                                {
                                    TheGame.Get.loadStoryModeLevel(lvl);
                                }
                                base.ControlEnabled = false;
                            }
                        }
                    }
                }
            }
            /// <summary>
            /// Demo choice state, quite the same as the story level selection state, but you can only select demo levels
            /// </summary>
            public partial class DemoChoiceState : PopupWindowState
            {
                /// <summary>
                /// Builds the demo picker component with the same arguments the story choice state
                /// uses.
                /// </summary>
                public DemoChoiceState(StateMachineComponent machine)
                    : base(machine)
                {
                    uiComponent = new UIDemoChoiceComponent(machine.Owner, true, false, this);
                }
                /// <summary>
                /// Entry mirrors NewStoryChoiceState: refresh from saved progress, leave arcade
                /// mode and re-enable input.
                /// </summary>
                public override void OnEnter(StateMachineComponent.State previousState)
                {
                    base.OnEnter(previousState);
                    ((UIDemoChoiceComponent)uiComponent).UpdateFromGameState();
                    TheGame.Get.IsArcade = false;
                    uiComponent.ControlEnabled = true;
                }
                public override void ProcessAction(string action) //called when the player selects one of the options
                {
                    // Unlike the story picker, "menu_back" returns here to MainMenuState.
                    if (action.Equals("menu_back"))
                    {
                        CloseAndGoToState(typeof(MainMenuState));
                    }

                    base.ProcessAction(action);
                }
            }
        }
    }
}
