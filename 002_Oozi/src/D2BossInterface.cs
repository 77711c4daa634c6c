/*
 * Builds a boss HUD panel on the shared interface item and adds three right-aligned health icons,
 * each with show, idle and hide animations. reset restarts every icon from its show animation and
 * queues idle to follow it. hideHealth plays the hide animation once for a single icon.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using IndieEngine.Components;
using Oozi.Model;
using IndieEngine;
using IndieEngine.Components.D2;

namespace Oozi
{
    public class D2BossInterface : D2OoziInterfaceItem {
        private D2GameScreenElement[] healths = new D2GameScreenElement[3];
        public D2BossInterface(GameObject owner, string interfacePath)
            : base(owner, interfacePath)
        {
            string[] healthAnimations = new string[]
            {
                    "skel/Gui/Health_01/Health_01_Show",     
                    "skel/Gui/Health_01/Health_01_Idle",     
                    "skel/Gui/Health_01/Health_01_Hide"
            };
            // The loop runs once per animation path, three times, which matches the length of
            // healths.
            for (int i = 0; i < healthAnimations.Length;i++)
            {
                D2GameScreenElement e = new D2GameScreenElement(Root, new GameScreenElement(healthAnimations));
                e.HorizontalAlignment = D2Element.HorizontalAlignmentType.RIGHT;
                // Icons are spaced 33 units apart: i=0 sits at x=-166, i=1 at -133 and i=2 at
                // -100, so index 2 is nearest the right edge.
                e.Position = new Vector2(-100 - (2 - i) * 33, 50);
                healths[i] = e;
            }

            if (TheGame.Get.GameState.IsLetterboxing)
            {
                Root.Position += new Vector2(0, -14);
            }
        }
        public override void Draw(
            Vector2 screenOffset)
        {
            base.Draw(screenOffset);
        }
        public void reset()
        {
            foreach (D2GameScreenElement healthElement in healths)
            {
                // Indices 0, 1 and 2 follow the order of healthAnimations: show, idle, hide.
                healthElement.GameScreenElement.PlayAnimation(0);
                healthElement.GameScreenElement.SetNextAnimation(1);
            }
        }
        /// <summary>
        /// index must be 0 to 2, or the array access throws.
        /// </summary>
        public void hideHealth(int index)
        {
            healths[index].GameScreenElement.PlayAnimationOnce(2);
        }

    }
}
