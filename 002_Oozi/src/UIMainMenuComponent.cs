/*
 * Builds the choice menu used as the main menu or the pause menu. Which options appear depends on
 * the level type, demo mode and whether external links are allowed, and each option gets fade-in
 * and fade-out animations. ProcessAction passes a fixed set of action names to the owning object
 * and every other action to the base menu. The selection sound comes from the static LoadContent,
 * so that has to run before any instance is built.
 */
using System;
using System.Linq;
using IndieEngine.Components.D2;
using Oozi;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using IndieEngine;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Oozi.Model;


namespace Oozi
{
    public class UIMainMenuComponent:D2OoziChoiceMenuComponent
    {
        bool wasUnlocked;
        bool isPauseMenu;

        public static Texture2D optionBackground;
        public static SoundEffect selectionEffect;

        public static void LoadContent()
        {
            // Kept in a static field and copied to each new instance's SelectionSound; until this
            // method runs the field is null.
            selectionEffect = TheGame.Get.Content.Load<SoundEffect>("menu/selection");
        }

        public UIMainMenuComponent(IndieEngine.GameObject owner, bool isPauseMenu)
            : base(owner)
        {
            this.isPauseMenu = isPauseMenu;

            this.SelectionSound = selectionEffect;

            // Rows are 43 high, and the options group sits 45 from the top; each option's parent
            // is scaled to 0.85 right after the option is added.
            this.OptionHeight = 43;
            this.optionsGroup.Position = new Vector2(0, 45);

            // The main menu starts with play. The pause menu instead gets restart in challenge or
            // arcade levels and challengeInfo only in challenge levels. The numeric arguments to
            // AddOption are passed on unchanged.
            if (!isPauseMenu)
            {
                AddOption(CreateButtonBackground(), 27, "play", "");
                options.Last().Parent.Scale = 0.85f;
            }
            else
            {
                if (TheGame.Get.level.isChallengeLevel() || TheGame.Get.level.isArcadeLevel())
                {
                    AddOption(CreateButtonBackground(), 46, "restart", "");
                    options.Last().Parent.Scale = 0.85f;
                }
              
                if (TheGame.Get.level.isChallengeLevel())
                {
                    AddOption(CreateButtonBackground(), 73, 2, "challengeInfo", "");
                    options.Last().Parent.Scale = 0.85f;
                }
            }
            

            AddOption(CreateButtonBackground(), 24, "controls", "");
            options.Last().Parent.Scale = 0.85f;
            AddOption(CreateButtonBackground(), 26, "options", "");
            options.Last().Parent.Scale = 0.85f;

            if (TheGame.Get.IsDemo)
            {
                AddOption(CreateButtonBackground(), 22, "buy", "");
                options.Last().Parent.Scale = 0.85f;
            }

            if (!TheGame.Get.NoExternalLinks)
            {
                AddOption(CreateButtonBackground(), 22, "steam", "");
                options.Last().Parent.Scale = 0.85f;

                // When UIMenu.isPL is false, the second child of this option gets
                // InterfaceTexture3 and texture coordinates from entry 61 of its info.
                if (!UIMenu.isPL)
                {
                    (options.Last().Parent.Children[1] as D2Image).Image = UIMenu.Get.InterfaceTexture3;
                    (options.Last().Parent.Children[1] as D2Image).SetTextureCoords(UIMenu.Get.InterfaceTexture3Info, 61);
                }
            }

            AddOption(CreateButtonBackground(), 21, "quit", "");
            options.Last().Parent.Scale = 0.85f;

            // Animation set names follow option order. For example, a main menu in the full
            // version with links allowed has play, controls, options, the link option and quit,
            // which gives showOption0 to showOption4 and matching hideOption names, each targeting
            // the option's second child.
            for (int i = 0; i < options.Count; i++)
            {
                D2Animation anim = D2AnimationFactory.CreateFadeInAnimation();
                anim.Target = options[i].Parent.Children[1];
                AddAnimationToSet(anim, "showOption" + i.ToString());
                anim = D2AnimationFactory.CreateFadeOutAnimation();
                anim.Target = options[i].Parent.Children[1];
                AddAnimationToSet(anim, "hideOption" + i.ToString());
            }

            // Replaces the statically loaded sound with the library's GUI_Button_Selected when
            // audio hardware is present.
            if (!SoundModule.Get.NoAudioHardware)
            {
                SelectionSound = TheGame.Get.SoundLibrary["GUI_Button_Selected"];
            }
        }

        protected override void ProcessAction(string action)
        {
            // The listed names go to Owner; others, such as "controls", "restart" and the link
            // option's action, go to the base menu.
            if (action.Equals("play") 
                || action.Equals("options") 
                || action.Equals("credits") 
                || action.Equals("buy") 
                || action.Equals("tell") 
                || action.Equals("quit") 
                || action.Equals("resume") 
                || action.Equals("back_to_menu") 
                || action.Equals("sysatec")
                || action.Equals("challengeInfo"))
            {
                Owner.ProcessAction(action);
            }
            else
            {
                base.ProcessAction(action);
            }
        }

        public override void PreUpdate()
        {
            base.PreUpdate();

        }

    }
}
