/*
 * Provides a HUD item made of a background animation and right-aligned text in one group, drawn
 * only while isShown is true. Show starts animation 0 (show), and Update switches it to 1 (idle)
 * once show ends. Hide starts 2 (hide), and Update clears isShown when that finishes, after which
 * Draw skips the whole item. Subclasses write into text and must call ProcessText after editing
 * it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using IndieEngine.Components;
using Oozi.Model;
using IndieEngine;
using IndieEngine.Components.D2;

namespace Oozi {
	public class D2OoziInterfaceItem : D2Component {
		protected D2GameScreenElement background;
		protected bool isShown;
		public D2Text text;
		public D2OoziInterfaceItem (GameObject owner, string name)
			: base(owner, true
			)
		{
			D2Group group = new D2Group(Root
			);
			string[] animation;
			// A short name is expanded, so "Small_Time" becomes
			// "skel/Gui/Interface_Small_Time_01/Interface_Small_Time_01_Show". A name that already
			// holds the gui path only gets the suffixes.
			if (!name.Contains("skel/Gui/")) {
				animation = new string[] {
					"skel/Gui/Interface_" + name + "_01/Interface_" + name + "_01_Show",
					"skel/Gui/Interface_" + name + "_01/Interface_" + name + "_01_Idle",
					"skel/Gui/Interface_" + name + "_01/Interface_" + name + "_01_Hide"
				}
				;
			}
			else {
				animation = new string[] {
					name + "_Show",     
					name + "_Idle",     
					name + "_Hide" }
				;
			}
			Root.Position += new Vector2(-20, 16);
			background = new D2GameScreenElement(group, new GameScreenElement(animation)
				);
			background.HorizontalAlignment = D2Element.HorizontalAlignmentType.RIGHT;
			background.VerticalAlignment = D2Element.VerticalAlignmentType.TOP;
			text = new D2Text(group
			);
			text.HorizontalAlignment = D2Element.HorizontalAlignmentType.RIGHT;
			text.VerticalAlignment = D2Element.VerticalAlignmentType.TOP;
			text.TextHorizontalAlignment = D2Element.HorizontalAlignmentType.RIGHT;
			text.TextVerticalAlignment = D2Element.VerticalAlignmentType.TOP;
			text.SetFont("small");
			text.FontSize = 1.1f;
			text.Position = new Vector2(-46, 1.5f);
			// Without a safe area the root moves a further (-20, 24 + LetterboxingHeight), so with
			// a letterbox height of 0 the total offset is (-40, 40).
			if (!TheGame.Get.UseSafeArea) {
				Root.Position += new Vector2(-20, -48f + TheGame.Get.LetterboxingHeight + 72
					);
			}
		}

		public void Show ()
		{
			isShown = true;
			background.GameScreenElement.PlayAnimation(0);
		}
		public override void Update (TimeSpan timeSpan)
		{
			base.Update(timeSpan);
			// Idle starts only after the show animation has fully ended.
			if(isShown&&background.GameScreenElement.PlayedAnimation==0)
			{
					if (background.GameScreenElement.isEnded())
					{
						background.GameScreenElement.PlayAnimation(1);
					}
			}
            // isShown is cleared only once the hide animation ends, so the item stays visible
            // while it plays.
            if (background.GameScreenElement.PlayedAnimation == 2)
			{
				if(background.GameScreenElement.isEnded())
				{
					isShown = false;
				}
			}
		}
        /// <summary>
        /// Formats the text as "X/Y", so 3 and 10 give "3/10".
        /// </summary>
        public void SetXOutOfY(int X,int Y)
        {
            text.Text.Clear();
            text.Text.Concat(X);
            text.Text.Append("/");
            text.Text.Concat(Y);
            text.ProcessText();
        }
		public void Hide ()
		{
			// Calling Hide on an item that is not shown does nothing.
			if (isShown) {
				background.GameScreenElement.PlayAnimation(2);
			}
		}
        
		public override void Draw (
			Vector2 screenOffset)
		{
			if (isShown) {
				base.Draw(screenOffset);
			}
		}
	}
}
