/*
 * Builds two level-picking menus inside the UIMenu state machine and reads unlocks and star counts
 * from TheGame.Get.GameState to show them. The demo picker lays out three level cards and moves a
 * highlight with the main controller's axis, with auto-repeat while the axis is held. Accept
 * either closes into ChooseDifficultyState or loads one of two fixed challenges. LevelChoiceState
 * builds a scrolling challenge list once in its constructor. OnEnter refreshes that list's lock,
 * completion and star sprites from the game state. ProcessAction then turns "challenge" plus index
 * actions, the action names the list gives its options, into challenge loads, and "menu_back"
 * returns to ChooseModeState.
 */
using System.Collections.Generic;
using System.Linq;
using IndieEngine;
using IndieEngine.Components;
using IndieEngine.Components.D2;
using Microsoft.Xna.Framework;
using System;

namespace Oozi
{

    /*
     * Constains the state machine component which controls all of UIMenu
     */
    public partial class UIMenu : GameObject
    {
        public partial class MenuStateMachineComponent : StateMachineComponent
        {

            /*
             * Lets users pick a demo level
             */
            public partial class DemoChoiceState : PopupWindowState
            {

                /*
                 * Renders the menu containing 3 demo levels
                 */
                public class UIDemoChoiceComponent : UIPopupWindowComponent
                {
                    #region COMPONENTS

                    /*
                     * The number of demo levels
                     */
                    private const int numLevels = 3;
                    /*
                     * The number of images rendered which depict the 3 consecutive levels
                     * Just 3 latest ones are showed 
                     */
                    private const int numImages = 3;

                    /*
                     * Info about the currently selected level, ex. for challenges unlocked message
                     */
                    D2Image info;

                    /*
                     * The levels themselves
                     */
                    D2Image[] images;

                    /*
                     * Stars D2Image for each level
                     * Contains star D2Images for each level in order to render the quest info
                     */
                    D2Image[][] stars;

                    /*
                     * The active level selection
                     */
                    D2GameScreenElement activeSelection;

                    /*
                     * The highest selectable level index
                     */
                    private const int maxLevel = 2;

                    /*
                    * The index of the challenge demo background
                    */
                    public const int challengeIndex = 3;

                    /*
                    * The index of the challenge bonus demo background
                    */
                    public const int bonusChallengeIndex = 8;

                    /*
                     * The offset used to render this menu
                     */
                    private int offset;

                    /*
                     * The level currently selected by user
                     */
                    private int selectedLevel;

                    /*
                     * Demo infobox explanation
                     */
                    D2Image selectionInfo;

                    /*
                     * Holds all rendered elements in this menu
                     */
                    D2Group background;

                    /*
                     * How much time the user is holding a D-PAD button to select a demo level
                     */
                    private float holdingTime;

                    /*
                     * The state containing this menu
                     */
                    private PopupWindowState ownerState;
                    #endregion

                    /*
                     * Creates the demo levels menu, animating the images of the 3 demo levels as the user navigates through the menu
                     */
                    public UIDemoChoiceComponent(GameObject owner, bool challengeMode, bool storyMode, PopupWindowState ownerState)
                        : base(owner, 27, true)
                    {
                        // Creation lays out sprites only. The highlight position, card textures
                        // and star visibility are all worked out in Update every frame, and the
                        // whole group stays invisible until the first Update sets its alpha.
                        IsQuickScrollEnabled = true;
                        this.ownerState = ownerState;
                        background = new D2Group(Root);
                        background.HorizontalAlignment = IndieEngine.Components.D2.D2Element.HorizontalAlignmentType.CENTER;
                        background.VerticalAlignment = IndieEngine.Components.D2.D2Element.VerticalAlignmentType.MIDDLE;
                        background.Position = new Vector2(0, 50);
                        // Starts fully transparent; Update raises it to 255 on the first frame the
                        // owner state is neither closing nor closed.
                        background.AlphaModifier = 0;

                        selectionInfo = new D2Image(Root, UIMenu.Get.DemoTexture);
                        // Starts on the same texture cell that Update uses for selection 0, so the
                        // info box is right even before the first Update.
                        selectionInfo.SetTextureCoords(UIMenu.Get.DemoTextureInfo, 7);
                        selectionInfo.HorizontalAlignment = IndieEngine.Components.D2.D2Element.HorizontalAlignmentType.CENTER;
                        selectionInfo.VerticalAlignment = IndieEngine.Components.D2.D2Element.VerticalAlignmentType.MIDDLE;
                        selectionInfo.Position = new Vector2(0, 130);

                        images = new D2Image[numImages];
                        stars = new D2Image[numImages][];
                        // Cards sit at x = -187, 0 and 187 under the shared background group, so
                        // fading or moving the group carries all three cards and their stars with
                        // it.
                        for (int i = 0; i < numImages; i++)
                        {
                            D2Image img = new D2Image(background, Get.DemoTexture);
                            images[i] = img;
                            img.SetTextureCoords(Get.DemoTextureInfo, 7 + i);
                            img.AlignToCenter();
                            img.Position = new Vector2(-187 + i * 187, -100);
                            // Each card gets five star sprites as children, spaced 25 apart from x
                            // = -50 to 50 just below the card. Update decides per frame which of
                            // them are visible.
                            stars[i] = new D2Image[5];

                            for (int j = 0; j < 5; j++)
                            {
                                D2Image star = new D2Image(img, Get.InterfaceTexture3);
                                star.AlignToCenter();
                                star.Position = new Vector2(-50 + j * 25, 91);
                                star.SetTextureCoords(Get.InterfaceTexture3Info, 57);
                                stars[i][j] = star;
                            }
                        }

                        // A single animated frame that Update moves under whichever card is
                        // selected.
                        activeSelection = new D2GameScreenElement(Root, new GameScreenElement("skel/GUI/Demo_Selection_01/Demo_Selection_01_Idle"));
                        activeSelection.AlignToCenter();
                    }

                    /// <summary>
                    /// Sets the starting highlight: the second card when challenge 0 is unlocked,
                    /// otherwise the first.
                    /// </summary>
                    public void UpdateFromGameState()
                    {
                        // The value is not clamped here; Update clamps it to 0..maxLevel before
                        // using it.
                        selectedLevel = 0;
                        if (TheGame.Get.GameState.ChallengesUnlocked[0])
                            selectedLevel = 1;
                    }

                    /// <summary>
                    /// Runs once per frame. It steps the selection from the axis, restyles the
                    /// cards and stars for the new selection, then checks Accept. Input is ignored
                    /// while the owner state is closing or closed.
                    /// </summary>
                    public override void Update(TimeSpan timeSpan)
                    {
                        base.Update(timeSpan);
                        if (ownerState.status == PopupWindowState.Status.Closing || ownerState.status == PopupWindowState.Status.Closed)
                            return;

                        // Undoes the zero alpha set in the constructor; it is reapplied every
                        // frame rather than once.
                        background.AlphaModifier = 255;

                        // The change reports a single step when the axis is first pushed. The raw
                        // value tells whether it is still held and drives the auto-repeat below.
                        int change = InputModule.Get.MainController.GetAxisChange(113730);
                        int axis = (int)InputModule.Get.MainController.getFloat(113730);
                        if (axis == 0)
                        {
                            // -1 marks "axis released", so the next push starts a fresh initial
                            // delay instead of continuing an old countdown.
                            holdingTime = -1;
                        }

                        // The first frame of a hold arms a 0.4 s delay before repeating starts;
                        // the immediate step comes from the axis change itself.
                        if (axis != 0 && holdingTime == -1)
                            holdingTime = 0.4f;

                        if (axis != 0)
                        {
                            // Once the countdown drops below zero, the step is forced to the axis
                            // direction and the timer reloads with 0.27 s. Holding right for about
                            // 1 s therefore gives one step at once, then one at 0.4 s and one near
                            // 0.67 s, and so on.
                            holdingTime -= timeSpan.TotalSecondsF();
                            if (holdingTime < 0)
                            {
                                holdingTime = 0.27f;
                                change = axis;
                            }
                        }

                        selectedLevel += change;

                        // Clamping rather than wrapping keeps the selection in 0..2, so holding
                        // past either end just stays on the end card.
                        if (selectedLevel < 0)
                            selectedLevel = 0;
                        if (selectedLevel > maxLevel)
                            selectedLevel = maxLevel;

                        if (selectedLevel == 0)
                        {
                            // The info box picks a texture cell per selection: 7 for 0, 8 for 1
                            // and 6 for 2.
                            selectionInfo.SetTextureCoords(Get.DemoTextureInfo, 7);
                        }
                        if (selectedLevel == 1)
                        {
                            selectionInfo.SetTextureCoords(Get.DemoTextureInfo, 8);
                        }
                        if (selectedLevel == 2)
                        {
                            selectionInfo.SetTextureCoords(Get.DemoTextureInfo, 6);
                        }

                        // Since selectedLevel is already within 0..2, both branches below map 0
                        // and 2 to 1, so middle is always 1 and the three cards never scroll.
                        int middle = selectedLevel;
                        if (middle == 0)
                            middle = 1;

                        if (middle == 2)
                            middle = 1;

                        //the index of the level image to be in the middle
                        int indexMiddle = middle > selectedLevel ? 0 : (middle < selectedLevel ? 2 : 1);

                        // The selection frame sits 48 units below the centre of the highlighted
                        // card.
                        activeSelection.Position = images[indexMiddle].Position + new Vector2(0, 48);

                        for (int i = 0; i < numImages; i++)
                        {
                            D2Image img = images[i];
                            // With middle at 1 this is i + 1, so the cards use texture cells 1, 2
                            // and 3 unless one of the lock checks below replaces them.
                            int index = 1 + middle + (i - 1);
                            img.SetTextureCoords(Get.DemoTextureInfo, index);

                            // The second card shows cell 10 while challenge 0 is locked. The third
                            // card shows cell 4 while challenge 6 is locked. These are the same
                            // flags the Accept check tests for selections 1 and 2.
                            if (i == 1 && !TheGame.Get.GameState.ChallengesUnlocked[0])
                            {
                                img.SetTextureCoords(Get.DemoTextureInfo, 10);
                            }

                            if (i == 2 && !TheGame.Get.GameState.ChallengesUnlocked[6])
                            {
                                img.SetTextureCoords(Get.DemoTextureInfo, 4);
                            }

                            // The highlighted card is drawn full size and opaque; the other two
                            // shrink to 90% and fade to alpha 180.
                            if (i == indexMiddle)
                            {
                                img.Scale = 1.0f;
                                img.AlphaModifier = 255;
                            }
                            else
                            {
                                img.Scale = 0.9f;
                                img.AlphaModifier = 180;
                            }

                            // With middle at 1 this equals i, so card 0 reads story level 0's star
                            // count.
                            int levelCurrent = middle + i - 1;

                            for (int star = 0; star < 5; star++)
                            {
                                // The first card lights its first N stars, where N is
                                // StoryStarsObtained for that level; for example, 3 stars obtained
                                // lights stars 0 to 2.
                                bool toShow = (star < TheGame.Get.GameState.StoryStarsObtained[levelCurrent]);

                                // Every sixth story level (index % 6 == 5) never shows stars. This
                                // also matches the story list below, which hides stars on those
                                // levels.
                                if (levelCurrent % 6 == 5)
                                    toShow = false;

                                if (i == 1)
                                {
                                    // The challenge cards treat the stored star value as a
                                    // threshold: star s (s >= 1) shows when the value is at least
                                    // 2^(s-1). A stored 5 shows stars 1, 2 and 3, because 5, 2 and
                                    // 1 are positive after the shifts and 0 is not.
                                    toShow = (TheGame.Get.GameState.ChallengeStarsObtained[challengeIndex] >> (star - 1)) > 0;
                                }

                                if (i == 2)
                                {
                                    toShow = (TheGame.Get.GameState.ChallengeStarsObtained[bonusChallengeIndex] >> (star - 1)) > 0;
                                }

                                if (i == 1 || i == 2)
                                {
                                    // Star 0 is always hidden on the two challenge cards, so they
                                    // show at most four stars. This also overrides whatever the
                                    // shift produced for star 0.
                                    if (star == 0)
                                        toShow = false;
                                }

                                stars[i][star].AlphaModifier = (byte)(toShow ? 255 : 0);
                            }
                        }

                        // Accept launches only what the lock textures advertise as open, unless
                        // Configuration.UnlockAllLevels overrides the locks. On a locked card
                        // nothing happens.
                        if (InputModule.Get.MainController.getBool(InputModuleButtons.ACCEPT, true))
                        {
                            int _selectedLevel = selectedLevel;
                            if (Configuration.UnlockAllLevels || _selectedLevel == 0 || (_selectedLevel == 1 && TheGame.Get.GameState.ChallengesUnlocked[0])
                                || (_selectedLevel == 2 && TheGame.Get.GameState.ChallengesUnlocked[6]))
                            {
                                // Cleared before any of the three launches, so both the story path
                                // and the two challenges start as non-arcade play.
                                TheGame.Get.IsArcade = false;
                                if (_selectedLevel == 0)
                                {
                                    // The first card does not load anything directly; it closes
                                    // the popup and continues to difficulty selection.
                                    ownerState.CloseAndGoToState(typeof(ChooseDifficultyState));
                                }
                                else if (_selectedLevel == 1)
                                {
                                    // The second and third cards load fixed challenges:
                                    // challengeIndex (3) and bonusChallengeIndex (8). These are
                                    // the same indices whose star values the cards display.
                                    TheGame.Get.loadChallenge(challengeIndex);
                                }
                                else if (_selectedLevel == 2)
                                {
                                    TheGame.Get.loadChallenge(bonusChallengeIndex);
                                }
                            }
                        }
                    }
                }

            }

            /*
            * Lets users pick a level
            */
            public partial class LevelChoiceState : PopupWindowState
            {
                /*
                 * Creates the state with a challenge level list
                 */
                public LevelChoiceState(StateMachineComponent machine)
                    : base(machine)
                {
                    // The list is always built in challenge mode here, so it gets 44 options named
                    // "challenge0" to "challenge43". These are the names ProcessAction receives.
                    uiComponent = new UILevelChoiceComponent(machine.Owner, true, false);
                }

                public override void OnEnter(StateMachineComponent.State previousState)
                {
                    // The base enter runs first; then the list's statuses, stars and highlighted
                    // row are refreshed from the game state each time the state is entered, so
                    // progress made since the last visit shows up.
                    base.OnEnter(previousState);
                    ((UILevelChoiceComponent)uiComponent).UpdateFromGameState();
                    TheGame.Get.IsArcade = false;
                }

                /// <summary>
                /// Any action whose name starts with "challenge" carries the option index given in
                /// the constructor. It is loaded only when that challenge is unlocked or
                /// UnlockAllLevels is set. The base handler still runs for every action, including
                /// the two handled here.
                /// </summary>
                public override void ProcessAction(string action)
                {
                    if (action.StartsWith("challenge"))
                    {
                        int level = CommonTools.ParseInt(action);
                        if (TheGame.Get.GameState.ChallengesUnlocked[level] || Configuration.UnlockAllLevels)
                        {
                            TheGame.Get.loadChallenge(level);
                            // Turning control off after starting a load stops further input from
                            // triggering another load or navigation while the challenge starts.
                            uiComponent.ControlEnabled = false;
                        }
                    }
                    if (action.Equals("menu_back"))
                    {
                        // Backing out closes this popup and moves to the mode selection state.
                        CloseAndGoToState(typeof(ChooseModeState));
                    }
                    base.ProcessAction(action);
                }

                /*
                 * Renders the menu for choosing the levels
                 */
                public partial class UILevelChoiceComponent : UIPopupWindowComponent
                {
                    /*
                     * The info about the level (info about the challenge if in challenge mode)
                     */
                    D2Image info;

                    /*
                     * The status of each level (board image indicating whether the level is locked, unlocked or completed)
                     */
                    D2Image[] statuses;

                    /*
                     * The stars in the background of the level, newly obtained stars pop in here
                     */
                    D2Image[] starsBGs;

                    /*
                     * The stars of each level
                     */
                    D2Image[][] stars;

                    /*
                     * The slider
                     */
                    D2Image slider;

                    /*
                     * The number of levels
                     */
                    private int numLevels;

                    /*
                     * Whether we are in challenge mode
                     */
                    private bool challengeMode;

                    /*
                     * Whether we are in story mode
                     */
                    private bool storyMode;

                    /*
                     * Used for selecting and hoverig the slider area
                     * 
                     * The up arrow proxy
                     */
                    D2Image arrowUpProxy;

                    /*
                     * The down arrow proxy
                     */
                    D2Image arrowDownProxy;

                    /*
                     * The offest used for positioning
                     */
                    private int offset;

                    /*
                     * The sprites used to seperate sections of level in the view
                     * e.g. "Training Facility"
                     */
                    private List<D2Image> separators = new List<D2Image>();

                    /*
                     * The number of items per group of level
                     */
                    private int itemsPerWorld = 100;

                    /*
                     * This point stores the position of the current slider additional hold position, used when grabbing the slider at description
                     */
                    private Vector2 sliderGrabPosition;

                    /*
                     * Create a level choice menu
                     */
                    public UILevelChoiceComponent(GameObject owner, bool challengeMode, bool storyMode)
                        : base(owner, 27, true)
                    {
                        // Lays out every row, its name lines, status sprite and star slots up
                        // front. UpdateFromGameState later fills in only alpha and texture cells,
                        // so row counts and array sizes are fixed here for the component's
                        // lifetime.
                        IsQuickScrollEnabled = true;
                        //custom control
                        hoverSelectionEnabled = false;
                        // Both flags are kept for UpdateFromGameState, which chooses which game
                        // state arrays to read from them.
                        this.challengeMode = challengeMode;
                        this.storyMode = storyMode;
                        OptionHeight = 28;

                        //determine how many levels will be rendered
                        if (challengeMode) numLevels = 11;
                        else if (storyMode) numLevels = 6;
                        else numLevels = 5;
                        // The counts that take effect are set on this and the next lines: 44
                        // challenges in groups of 11, 24 story levels with itemsPerWorld left at
                        // 100, and 20 arcade levels in groups of 5.
                        if (storyMode) numLevels = 24;
                        if (challengeMode) { numLevels = 44; itemsPerWorld = 11; }
                        if (!challengeMode && !storyMode)
                        {
                            itemsPerWorld = 5;
                            numLevels = 20;
                        }

                        //grab statics
                        /*
                         * Background board
                         */
                        D2Image board = new D2Image(Root, UIMenu.Get.InterfaceTexture2);
                        // The static board is centred and shifted 50 units down, the same offset
                        // the demo picker uses for its group.
                        board.SetTextureCoords(UIMenu.Get.InterfaceTexture2Info, 3);
                        board.HorizontalAlignment = IndieEngine.Components.D2.D2Element.HorizontalAlignmentType.CENTER;
                        board.VerticalAlignment = IndieEngine.Components.D2.D2Element.VerticalAlignmentType.MIDDLE;
                        board.Position = new Vector2(0, 50);
                        //arrays to hold statuses and stars
                        statuses = new D2Image[numLevels];
                        stars = new D2Image[numLevels][];
                        starsBGs = new D2Image[numLevels];
                        // the celle header "ArcadeMode" or "ChallengeMode"
                        D2Image header = new D2Image(Root, UIMenu.Get.InterfaceTexture);
                        // The story list uses header cell 49; the challenge and arcade lists use
                        // cell 42.
                        header.SetTextureCoords(UIMenu.Get.InterfaceTextureInfo, storyMode ? 49 : 42);
                        header.AlignToCenter();
                        header.Position = new Vector2(-20, -68);
                        //grab the control display elements, slider and what2show description box
                        if (numLevels > 8)
                        {
                            slider = new D2Image(Root, UIMenu.Get.InterfaceTexture);
                            slider.SetTextureCoords(UIMenu.Get.InterfaceTextureInfo, 51);
                            slider.AlignToCenter();
                            slider.Position = new Vector2(264, -42);
                        }
                        //hide the contents until they are shown through animations when navigating the level choice menu
                        optionsGroup.AlphaModifier = 0;
                        //iterate through each level to fill images with needed content
                        for (int i = 0; i < numLevels; i++)
                        {
                            //which type of image background to render for the level
                            int type = 0;
                            //which type of name to render for the level
                            int index = (challengeMode ? 5 : (storyMode ? 25 : 48)) + i;
                            if (!challengeMode && i == 4 && !storyMode)
                                index = 47;


                            if (challengeMode)
                            {
                                //first challenge is like a tutorial and has no limitations
                                if (i == 0) { index = 31; type = 1; }
                                else if (i <= 5)
                                {
                                    //next levels are normal
                                    index = 5 + (i - 1);
                                }
                                else
                                {
                                    //next levels are mistery
                                    index = 20 + (i - 6);
                                    type = 1;
                                }
                            }
                            if (storyMode)
                            {
                                // Story rows first get type 1, but the next block sets type 2, so
                                // story rows end up with type 2.
                                type = 1;
                            }
                            if (storyMode)
                            {
                                type = 2;
                                // Story rows use cells 55 to 59 for levels 0 to 4, then three
                                // shifted runs. Every sixth level (5, 11, 17, 23) is forced to
                                // cell 60, the same levels whose stars are hidden.
                                if (i <= 4) index = 55 + i;
                                else if (i <= 10) index = 25 + i - 6;
                                else if (i <= 16) index = 42 + i - 12;
                                else index = 61 + i - 18;

                                if (i % 6 == 5)
                                {
                                    index = 60;
                                }
                            }

                            // line1index and line2index point into the converter table for extra
                            // name lines; -1 means the line is not drawn. line2offset is the x
                            // position of those extra lines and varies by language.
                            bool isLineBreak;
                            int line1index = -1, line2index = -1, line2offset = 0;
                            if (challengeMode)
                            {
                                //render the challenges into code
                                type = 2;
                                // Inside each group of 11 challenges, the first six (positions 0
                                // to 5) are plain rows using cell 67; positions 6 to 10 are
                                // line-break rows using cell 69.
                                isLineBreak = !(i >= 0 && i <= 5 || i >= 11 && i <= 16 || i >= 22 && i <= 27 || i >= 33 && i <= 38);
                                index = isLineBreak ? 69 : 67;
                                // For a plain row the second line is position + 6 × group:
                                // challenge 14 (group 1, position 3) gives 9. For a line-break row
                                // it is position - 6 + 5 × group: challenge 7 gives 1.
                                line1index = isLineBreak ? ((i) % 11 - 6 + 5 * (i / 11)) : ((i) % 11 + 6 * (i / 11));
                                line2offset = (isLineBreak ? (UIMenu.isPL ? 115 : UIMenu.isCZ ? 86 : UIMenu.isRU ? 100 : UIMenu.isTR ? 67 : 90) : (UIMenu.isPL ? 51 : UIMenu.isCZ ? 75 : UIMenu.isRU ? 90 : UIMenu.isTR ? 25 : 81));
                            }

                            if (!storyMode && !challengeMode)
                            {
                                type = 2;
                                index = 68;
                                // Arcade rows get a two-part suffix from the group number (i / 5)
                                // and the position in the group (i % 5); for example, arcade 7
                                // gives line1index 1 and line2index 2.
                                line1index = (i) / 5;
                                line2offset = (UIMenu.isPL ? 133 : UIMenu.isCZ ? 87 : UIMenu.isRU ? 86 : UIMenu.isTR ? 111 : 63);
                                line2index = (i % 5);
                            }
                            /*
                             * Head level image
                             */
                            AddOption(D2OoziChoiceMenuComponent.CreateLevelButtonBackground(), index, type, "" + (challengeMode ? "challenge" : "arcade") + i, "");
                            //test for separator (challenge group header image, training facility or south school sprites ...)
                            int extraSpacing = 0;
                            // Each group adds another 28 units of gap, leaving room for its
                            // separator. Challenge 12 (group 1) gets 56, so the rows sit 28 lower
                            // than the group above. Story mode never reaches a second group, so it
                            // always gets 28.
                            extraSpacing = 28 * (i / itemsPerWorld + 1);
                            // One separator starts each group. Groups 0 to 2 use cells 54 to 56,
                            // and any later group, such as challenges 33 to 43, reuses cell 53.
                            if (i % itemsPerWorld == 0)
                            {
                                //create separator
                                D2Image separator = new D2Image(optionsGroup, Get.InterfaceTexture3);
                                separators.Add(separator);
                                separator.AlignToCenter();
                                separator.SetTextureCoords(Get.InterfaceTexture3Info, i / itemsPerWorld < 3 ? 54 + i / itemsPerWorld : 53);

                                // The separator is placed from the row position before the row is
                                // shifted on the next step, so it lands 28 units above the row:
                                // row at +7+extraSpacing, separator at +7+extraSpacing-28.
                                separator.Position = options.Last().Parent.Position + new Vector2(-10, 7 + (extraSpacing) - 28);
                            }
                            //position the last rendered row of level choice images
                            options.Last().Parent.Position += new Vector2(-18, 7 + extraSpacing);
                            (options.Last() as D2GameScreenElement).HideAnimationIndex = -1;
                            (options.Last() as D2GameScreenElement).ShowAnimationIndex = -1;

                            // Moves the second child of the row's parent to x = -80.
                            options.Last().Parent.Children[1].Position = new Vector2(-18 - 62, 0 + 0);
                            //the rendered textname
                            D2Image foreground = new D2Image(options.Last().Parent, UIMenu.Get.LanguageTexture);

                            // The table holds 8 + 36 = 44 entries, one per row index up to the
                            // largest list (44 challenges). The extra name lines also index into
                            // it with line1index and line2index.
                            int[] converter = {
                                13,14,15,16,17,20, 19, 12, //challenges
                                53,54,55,56,57,58,59,60,61,62,63,64,65,66,67,68,69,70,71,72,73,74,75,76,77,78,79,80,81,82,83,84,85,86,87,88
						    };

                            foreground.SetTextureCoords(Get.LanguageTextureInfo, converter[i]);
                            foreground.Position = new Vector2(-55, 4);

                            /*
                             * The second line of name which contains subtasks to complete in order for the challenge
                             * to be fully completed
                             * not used in story mode
                             */
                            if (line1index != -1)
                            {
                                // The extra name line sits at the language-specific x offset and 3
                                // units down, just beside the main name.
                                D2Image level_text_line_2 = new D2Image(options.Last().Parent, UIMenu.Get.LanguageTexture);
                                level_text_line_2.SetTextureCoords(Get.LanguageTextureInfo, converter[line1index]);
                                level_text_line_2.Position = new Vector2(line2offset, 3);
                            }

                            if (line2index != -1)
                            {
                                // Arcade rows add a prefix cell 89 at offset + 12 and the
                                // position-in-group text at offset + 23.
                                D2Image level_text_line_3prefix = new D2Image(options.Last().Parent, UIMenu.Get.LanguageTexture);
                                level_text_line_3prefix.SetTextureCoords(Get.LanguageTextureInfo, 89);
                                level_text_line_3prefix.Position = new Vector2(line2offset + 12, 3);

                                D2Image level_text_line_3 = new D2Image(options.Last().Parent, UIMenu.Get.LanguageTexture);
                                level_text_line_3.SetTextureCoords(Get.LanguageTextureInfo, converter[line2index]);
                                level_text_line_3.Position = new Vector2(line2offset + 23, 3);
                            }
                            //display the status of the level (star info, lock, etc.)
                            D2Image completionStatus = new D2Image(options.Last().Parent, UIMenu.Get.LanguageTexture);
                            // The status sprite gets its texture only in UpdateFromGameState,
                            // which picks cell 1, 2 or 3 by lock and completion.
                            completionStatus.Position = new Vector2(233, 4);
                            statuses[i] = completionStatus;
                            /*
                             * Grab the star images
                             */
                            D2Image starsBG = new D2Image(options.Last().Parent, UIMenu.Get.InterfaceTexture);
                            // Story rows use a wider star background (cell 52) for five stars;
                            // other modes use cell 44 for three.
                            starsBG.SetTextureCoords(UIMenu.Get.InterfaceTextureInfo, storyMode ? 52 : 44);
                            starsBG.Position = storyMode ? new Vector2(353, 3.5f) : new Vector2(351, 0.5f);
                            starsBGs[i] = starsBG;
                            // The star background stays hidden on every sixth story level, so
                            // those rows show no star frame even when unlocked.
                            if (storyMode && i % 6 == 5)
                            {
                                starsBG.IsHidden = true;
                            }

                            // Star slots are 5 wide in story mode (19 apart) and 3 wide otherwise
                            // (23 apart). UpdateFromGameState iterates the same count, so these
                            // two sizes must stay in step.
                            stars[i] = new D2Image[storyMode ? 5 : 3];
                            for (int star = 0; star < (storyMode ? 5 : 3); star++)
                            {
                                D2Image starImage = new D2Image(options.Last().Parent, UIMenu.Get.InterfaceTexture);
                                starImage.Position = new Vector2(351 + (star * (storyMode ? 19 : 23)), -0.5f);
                                starImage.SetTextureCoords(Get.InterfaceTextureInfo, 43);
                                stars[i][star] = starImage;
                                // Stars start invisible; only completed levels light them.
                                starImage.AlphaModifier = 0;

                            }

                        }

                        //make sure the pop up doesnt cycle over to top when down arrow is pressed on last option
                        IsCyclic = false;

                        //move the level choice images group lower
                        optionsGroup.Position = new Vector2(0, -50);

                        //grab the what2show, for story mode, a different sprite
                        if (!storyMode)
                        {
                            // The challenge list uses info cell 35, arcade uses 34, and story uses
                            // a different language texture with cell 39.
                            info = new D2Image(Root, UIMenu.Get.LanguageTexture);
                            info.SetTextureCoords(Get.LanguageTextureInfo, challengeMode ? 35 : 34);
                        }
                        else
                        {
                            info = new D2Image(Root, UIMenu.Get.LanguageTexture2);
                            info.SetTextureCoords(Get.LanguageTextureInfo2, 39);
                        }

                        /*
                         * Create the slider arrow proxies, invincible areas on top and bottom of the slider
                         */
                        //up arrow proxy on the slider
                        arrowUpProxy = new D2Image(Root, RenderTools.WhiteSquareTexture);
                        // Invisible 30 × 30 hit areas sit 30 above the slider position and 200
                        // below it. This needs the slider, which the counts above guarantee
                        // exists.
                        arrowUpProxy.Position = slider.Position + new Vector2(0, -10 - 20);
                        arrowUpProxy.Size = new Vector2(30, 30);
                        arrowUpProxy.AlignToCenter();
                        arrowUpProxy.IsHidden = true;
                        //down arrow proxy
                        arrowDownProxy = new D2Image(Root, RenderTools.WhiteSquareTexture);
                        arrowDownProxy.Position = slider.Position + new Vector2(0, 200);
                        arrowDownProxy.AlignToCenter();
                        arrowDownProxy.Size = new Vector2(30, 30);
                        arrowDownProxy.IsHidden = true;
                        //position info box
                        info.HorizontalAlignment = IndieEngine.Components.D2.D2Element.HorizontalAlignmentType.CENTER;
                        info.VerticalAlignment = IndieEngine.Components.D2.D2Element.VerticalAlignmentType.MIDDLE;
                        info.Position = new Vector2(0, -135);
                        //hide backgrounds (stop rendering them) until the list reachese the render refresh level choice images
                        //through the use of animations
                        for (int i = 0; i < options.Count; i++)
                        {
                            options[i].Parent.AlphaModifier = 0;
                        }
                    }


                    /*
                     * Shows the level states
                     */
                    public void UpdateFromGameState()
                    {
                        // Rebuilds every row's status cell, star background and lit stars from the
                        // game state. It then picks the highlighted row, either from a preselected
                        // level or, in story mode, from story progress.
                        for (int level = 0; level < numLevels; level++)
                        {
                            bool unlocked = false;
                            //check if level is unlocked
                            if (challengeMode)
                                unlocked = TheGame.Get.GameState.ChallengesUnlocked[level];
                            else if (storyMode) unlocked = level <= TheGame.Get.GameState.StoryModeLevel;
                            else unlocked = level < TheGame.Get.GameState.ArcadeLevelsUnlocked && (TheGame.Get.IsDemo ? MenuStateMachineComponent.IsDemoLevel(level + level / 5) : true);
                            //hide the stars
                            for (int star = 0; star < (storyMode ? 5 : 3); star++)
                            {
                                // All stars are cleared first so that a row that was completed
                                // earlier and is now locked does not keep old stars lit.
                                stars[level][star].AlphaModifier = 0;
                            }
                            int index;
                            if (!unlocked)
                            {
                                //make stars dissapear for locked levels
                                index = 3;
                                // A locked row gets status cell 3 and a hidden star background. It
                                // skips the completion check, so its stars stay off.
                                starsBGs[level].AlphaModifier = 0;
                            }
                            else
                            {
                                //make the stars appear
                                starsBGs[level].AlphaModifier = 255;
                                bool completed = false;
                                if (challengeMode)
                                    completed = TheGame.Get.GameState.ChallengesCompleted[level];
                                else if (storyMode)
                                    completed = TheGame.Get.GameState.StoryModeLevel > level;
                                else completed = TheGame.Get.GameState.ArcadesCompleted[level];
                                //check if level is unlocked and if so, shows the stars rating
                                if (completed)
                                {
                                    //if level is completed, populate stars with bits from data
                                    index = 2;
                                    // Every sixth story level skips star lighting, in step with
                                    // its hidden star background.
                                    if (!storyMode || level % 6 != 5)
                                    {
                                        for (int star = 0; star < (storyMode ? 5 : 3); star++)
                                        {
                                            // Star s is lit when bit s is set in the stored value.
                                            // A challenge value of 5 lights stars 0 and 2. Story
                                            // mode stores a count instead, so it is turned into
                                            // all bits (31) for stars below the count.
                                            int bit = 1 << star;
                                            bool lit = false;
                                            int starData = 0;
                                            if (challengeMode)
                                            {

                                                starData = TheGame.Get.GameState.ChallengeStarsObtained[level];
                                            }
                                            else if (storyMode)
                                                starData = star < TheGame.Get.GameState.StoryStarsObtained[level] ? 31 : 0;
                                            else starData = TheGame.Get.GameState.ArcadeStarsObtained[level];
                                            lit = (starData & bit) != 0;
                                            stars[level][star].AlphaModifier = (byte)(lit ? 255 : 0);
                                        }

                                    }
                                }
                                else
                                {
                                    //if its just unlocked, render modifier pending
                                    index = 1;
                                }
                            }
                            //apply the status sprite to top right corner of level image
                            statuses[level].SetTextureCoords(UIMenu.Get.LanguageTextureInfo, index);
                        }
                        //highlight the precheck level, on link level to campaign mode challenge
                        if (!storyMode)
                        {
                            // A non-zero PreselectedLevel moves the highlight to that row once,
                            // then is reset to 0 so the next entry starts fresh.
                            if (TheGame.Get.PreselectedLevel != 0)
                            {
                                selectedItem = TheGame.Get.PreselectedLevel;
                                if (!challengeMode)
                                    selectedItem -= TheGame.Get.PreselectedLevel / 6;
                                OnElementSelected(traversionList[selectedItem], false);
                                TheGame.Get.PreselectedLevel = 0;
                            }
                        }
                        else
                        {
                            //hightlight the last played or last unlocked level	
                            selectedItem = System.Math.Min(TheGame.Get.GameState.StoryModeLevel, 23);
                            if (TheGame.Get.IsDemo && selectedItem > 6)
                                selectedItem = 6;
                            OnElementSelected(traversionList[selectedItem], false);
                        }
                    }
                }
            }
        }

    }
}
