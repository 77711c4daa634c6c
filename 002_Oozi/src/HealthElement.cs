/*
 * Drives an on-screen health indicator as a small state machine over four animations loaded by the
 * level: show, idle, danger and hide. Each public call switches the animation and restarts
 * playingTime only when the animation actually changes, so repeating a call does not restart it.
 * UpdateElement moves a finished show into idle and fires the callback that was passed to show. It
 * also hides the element once the hide animation has run out.
 */
using IndieEngine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Input;
using Oozi.Model;

namespace Oozi
{
    internal class HealthElement : IGuiElement
    {
        private AnimationDefinition healthDanger;
        private AnimationDefinition healthHide;
        private AnimationDefinition healthIdle;
        private AnimationDefinition healthShow;

        public HealthElement(Level level, Matrix world)
            : base(level)
        {
            this.world = world;
        }

        protected override void LoadContentElement()
        {
            string pathAnimation = "skel\\Gui\\Health_01\\";

            healthDanger = level.loadAnimation(pathAnimation + "Health_01_Danger");
            healthHide = level.loadAnimation(pathAnimation + "Health_01_Hide");
            healthIdle = level.loadAnimation(pathAnimation + "Health_01_Idle");
            healthShow = level.loadAnimation(pathAnimation + "Health_01_Show");
        }

        protected override void UpdateElement(GameTime gameTime)
        {
            // The comparison is strict, so the switch happens on the first update after
            // playingTime passes the clip length. nextAction then runs once, because
            // currentAnimation is no longer healthShow.
            if (currentAnimation == healthShow && playingTime > healthShow.totalAnimationTime)
            {
                playingTime = 0;
                currentAnimation = healthIdle;
                if (nextAction != null)
                {
                    nextAction();
                }
            }

            // Visible is cleared but currentAnimation stays healthHide, so calling hide again does
            // nothing until another state is chosen.
            if (currentAnimation == healthHide && playingTime > healthHide.totalAnimationTime)
            {
                Visible = false;
                playingTime = 0;
            }
        }

        public void idle()
        {
            if (currentAnimation != healthIdle)
            {
                playingTime = 0;
                currentAnimation = healthIdle;
                Visible = true;
            }
        }

        public void show(NextAction action)
        {
            Visible = true;
            // If a show is already in progress, the earlier callback is kept and this action is
            // ignored.
            if (currentAnimation != healthShow)
            {
                currentAnimation = healthShow;
                playingTime = 0;
                Visible = true;
                this.nextAction = action;
            }
        }

        public void hide()
        {
            if (currentAnimation != healthHide)
            {
                playingTime = 0;
                currentAnimation = healthHide;
            }
        }

        public bool isDanger()
        {
            return currentAnimation == healthDanger;
        }

        public void danger()
        {
            if (currentAnimation != healthDanger)
            {
                playingTime = 0;
                currentAnimation = healthDanger;
            }
        }

        /// <summary>
        /// True only after show has completed or idle was called; it is false during danger, show
        /// and hide.
        /// </summary>
        public bool ready()
        {
            return currentAnimation == healthIdle;
        }
    }
}
