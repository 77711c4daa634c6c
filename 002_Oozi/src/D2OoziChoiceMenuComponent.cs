/*
 * Builds a vertical menu of choice buttons inside a centred group. Each option is a row holding an
 * animated background and a localized text image cut from a language texture atlas. AddOption adds
 * each background to the base menu's traversal list with an accept action and a
 * "selected_option_N" select action. Actions raised by the menu go to the base class first, then
 * to ProcessingMachine when one is set, otherwise to the owning game object. Update adds mouse
 * support, and static helpers build the clip sets used as button backgrounds and a progress label.
 */
using System;
using System.Collections.Generic;
using IndieEngine.Components;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using IndieEngine;
using IndieEngine.Components.D2;

namespace Oozi
{
    public class D2OoziChoiceMenuComponent : UIMenuComponent
    {
        // Clips of CreateButtonBackground: INACTIVE = Show (then Normal), GONE = Hide.
        public enum ChoiceStates { INACTIVE = 4, GONE = 5 }

        /// <summary>
        /// Parent of every option row: 300 by 400, centred, shifted 20 units down.
        /// </summary>
        public D2Group optionsGroup;

        /// <summary>
        /// Both the row height and the spacing between rows; the row at index N sits at N *
        /// OptionHeight, so the third option (index 2) is at y = 100.
        /// </summary>
        protected float OptionHeight = 50;

        Texture2D optionBackgroud;

        public StateMachineComponent ProcessingMachine { get; set; }

        /// <summary>
        /// Holds the background elements, not the rows; each one's Parent is its row group and
        /// Parent.Parent is optionsGroup, which RemoveOption relies on.
        /// </summary>
        public List<D2Group> options = new List<D2Group>();

        /// <summary>
        /// Kept parallel to options: entry i is the tooltip of options[i], because both lists are
        /// appended together in AddOption.
        /// </summary>
        List<string> tooltipTexts = new List<string>();

        D2Text tooltip;

        public D2OoziChoiceMenuComponent(GameObject owner)
            : base(owner)
        {
            optionsGroup = new D2Group(Root);
            optionsGroup.Size = new Vector2(300, 400);
            optionsGroup.Position = new Vector2(0, 20);
            optionsGroup.HorizontalAlignment = D2Element.HorizontalAlignmentType.CENTER;
            optionsGroup.VerticalAlignment = D2Element.VerticalAlignmentType.MIDDLE;

            // The selection sound is only looked up when audio hardware exists; otherwise
            // SelectionSound is left as the base class set it.
            if (!SoundModule.Get.NoAudioHardware)
            {
                SelectionSound = TheGame.Get.SoundLibrary["GUI_Button_Selected"];
            }
        }

        public void AddOption(GameScreenElement optionBackgroundArg, int textIndex, String acceptAction, String tooltipText)
        {
            // Uses language texture 0, the primary atlas.
            AddOption(optionBackgroundArg, textIndex, 0, acceptAction, tooltipText);
        }

        public void AddOption(GameScreenElement optionBackground, int textIndex, int languageTextureIndex, String acceptAction, String tooltipText)
        {
            D2Group optionGroup = new D2Group(optionsGroup);
            // Uses the count before the new option is added, so the row offset matches the index
            // the option will get in options.
            optionGroup.Position = options.Count * new Vector2(0, OptionHeight) + new Vector2(0, 0);
            optionGroup.VerticalAlignment = D2Element.VerticalAlignmentType.MIDDLE;
            optionGroup.HorizontalAlignment = D2Element.HorizontalAlignmentType.CENTER;
            optionGroup.Size = new Vector2(400, OptionHeight);

            D2GameScreenElement background = new D2GameScreenElement(optionGroup, optionBackground);
            // These indices follow the clip order built by CreateButtonBackground: 0 Normal, 1
            // NormToSel, 2 Selected, 3 SelToNorm, 4 Show, 5 Hide.
            background.NormalAnimationIndex = 0;
            background.OnSelectedAnimationIndex = 1;
            background.SelectedAnimationIndex = 2;
            background.OnDeselectedAnimationIndex = 3;
            background.ShowAnimationIndex = 4;
            background.HideAnimationIndex = 5;
            background.HorizontalAlignment = D2Element.HorizontalAlignmentType.CENTER;
            background.VerticalAlignment = D2Element.VerticalAlignmentType.MIDDLE;
            // A languageTextureIndex of 0 selects LanguageTexture and its info; any other value
            // selects the second texture and info.
            D2Image image = new D2Image(optionGroup, languageTextureIndex == 0? UIMenu.Get.LanguageTexture : UIMenu.Get.LanguageTexture2);
            // textIndex is 1-based here, since the extension method reads entry textIndex - 1.
            image.SetTextureCoords( languageTextureIndex==0? UIMenu.Get.LanguageTextureInfo : UIMenu.Get.LanguageTextureInfo2,textIndex);
            image.HorizontalAlignment = D2Element.HorizontalAlignmentType.CENTER;
            image.VerticalAlignment = D2Element.VerticalAlignmentType.MIDDLE;

            // Only the background is traversable and selectable; the text image is just drawn on
            // top of it.
            AddToTraversionList(background);
            background.AddOnKeyPressedAction(InputModuleButtons.ACCEPT, acceptAction);
            // The number is fixed when the option is added, for example "selected_option_2" for
            // the third option.
            background.OnSelectAction = "selected_option_" + options.Count;
            options.Add(background);
            tooltipTexts.Add(tooltipText);
        }

        public void RemoveOption(int index)
        {
            // Removes the whole row (background plus text image) from optionsGroup.
            options[index].Parent.Parent.RemoveChild(options[index].Parent);
            RemoveFromTraversionList(options[index]);
            // Rows before index keep their position, because they add zero; rows at or after index
            // move up by one OptionHeight.
            for (int c = 0; c < options.Count; c++)
            {
                if (c < index) { options[c].Parent.Position += new Vector2(0, OptionHeight * 0); }
                else { options[c].Parent.Position -= new Vector2(0, OptionHeight * 1); }
            }
        }

        protected override void ProcessAction(string action)
        {
            // The base class handles the action first, and then it is forwarded once, either to
            // the state machine or to the owner, never to both.
            base.ProcessAction(action);
            if (action.StartsWith("selected_option_"))
            {
                int numIndex = CommonTools.ParseInt(action);
            }
            if (ProcessingMachine != null)
            {
                ProcessingMachine.ProcessAction(action);
            }
            else
            {
                Owner.ProcessAction(action);
            }
        }

        public override void Update(TimeSpan timeSpan)
        {
            base.Update(timeSpan);
            if (ControlEnabled)
            {
                if (IsHoveringItem)
                {
                    // Fires only on the frame the left button goes down (pressed now, not pressed
                    // last frame), and only when the hovered item has exactly one key action, like
                    // the single ACCEPT action added by AddOption.
                    if (InputModule.Get.MouseControl.IsButtonLeft && !InputModule.Get.MouseControl.WasButtonLeft && traversionList[selectedItem].OnKeyPressedActions.Count == 1)
                    {
                        ProcessAction(traversionList[selectedItem].OnKeyPressedActions[0].Value);
                    }
                }
            }

        }

        public override void ResetSelectionToDefault()
        {
            // A selectedItem of -1 means nothing is selected, so there is nothing to deselect.
            if (selectedItem != -1)
            {
                OnElementDeselected(traversionList[selectedItem]);
                if (traversionList[selectedItem] is D2GameScreenElement)
                {
                    D2GameScreenElement element = traversionList[selectedItem] as D2GameScreenElement;
                    // Snaps straight to the normal clip so that no selected or transition clip
                    // keeps playing after the reset.
                    element.GameScreenElement.PlayAnimation(element.NormalAnimationIndex);
                }
            }
            base.ResetSelectionToDefault();
        }

        public static GameScreenElement CreateButtonBackground()
        {
            // Six clips in the order the animation indices in AddOption expect, including Show (4)
            // and Hide (5).
            String[] names = new string[6];
            names[0] = "skel/gui/MainMenu_Button_01/MainMenu_Button_01_Normal";
            names[1] = "skel/gui/MainMenu_Button_01/MainMenu_Button_01_NormToSel";
            names[2] = "skel/gui/MainMenu_Button_01/MainMenu_Button_01_Selected";
            names[3] = "skel/gui/MainMenu_Button_01/MainMenu_Button_01_SelToNorm";
            names[4] = "skel/gui/MainMenu_Button_01/MainMenu_Button_01_Show";
            names[5] = "skel/gui/MainMenu_Button_01/MainMenu_Button_01_Hide";
            GameScreenElement buttonBackground = new GameScreenElement(names);
            return buttonBackground;
        }

        public static GameScreenElement CreateSmallButtonBackground()
        {
            String[] names = new string[6];
            names[0] = "skel/gui/PopupMenu_Button_01/PopupMenu_Button_01_Normal";
            names[1] = "skel/gui/PopupMenu_Button_01/PopupMenu_Button_01_NormToSel";
            names[2] = "skel/gui/PopupMenu_Button_01/PopupMenu_Button_01_Selected";
            names[3] = "skel/gui/PopupMenu_Button_01/PopupMenu_Button_01_SelToNorm";
            names[4] = "skel/gui/PopupMenu_Button_01/PopupMenu_Button_01_Show";
            names[5] = "skel/gui/PopupMenu_Button_01/PopupMenu_Button_01_Hide";
            GameScreenElement buttonBackground = new GameScreenElement(names);
            return buttonBackground;
        }

        public static GameScreenElement CreateLevelButtonBackground()
        {
            // Five clips; index 4 is a Disabled clip, and there is no index 5.
            String[] names = new string[5];
            names[0] = "skel/gui/LevelButton_01/LevelButton_01_Normal";
            names[1] = "skel/gui/LevelButton_01/LevelButton_01_Normal_To_Selected";
            names[2] = "skel/gui/LevelButton_01/LevelButton_01_Selected";
            names[3] = "skel/gui/LevelButton_01/LevelButton_01_Selected_To_Normal";
            names[4] = "skel/gui/LevelButton_01/LevelButton_01_Disabled";
            GameScreenElement buttonBackground = new GameScreenElement(names);
            return buttonBackground;
        }

        public static GameScreenElement CreateSelectionBackground()
        {
            // Four clips only: normal, the two transitions and selected, with no show or hide
            // clip.
            String[] names = new string[4];
            names[0] = "skel/gui/PopupMenu_Selection_01/PopupMenu_Selection_01_Normal";
            names[1] = "skel/gui/PopupMenu_Selection_01/PopupMenu_Selection_01_NormToSel";
            names[2] = "skel/gui/PopupMenu_Selection_01/PopupMenu_Selection_01_Selected";
            names[3] = "skel/gui/PopupMenu_Selection_01/PopupMenu_Selection_01_SelToNorm";
            GameScreenElement buttonBackground = new GameScreenElement(names);
            return buttonBackground;
        }

        public static D2Text CreateProgressText(D2Group parent)
        {
            // Created under parent, using the "ooziMenu" font at size 1 and offset (120, 57).
            D2Text progress = new D2Text(parent);
            progress.SetFont("ooziMenu");
            progress.FontSize = 1;
            progress.Position = new Vector2(120, 57);
            return progress;
        }
    }
}
