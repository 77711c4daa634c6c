/*
 * Shows a prompt icon at a world position: it plays show, holds idle while a caller keeps
 * requesting it, then plays hide and disables itself. The artwork set depends on whether a gamepad
 * is in use. markerActive is a one-update request: UpdateElement clears it at the end of each
 * pass, so the caller must set it on every update or the idle prompt starts hiding.
 */
using System;
using Oozi.Model;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using IndieEngine;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using ProjectMercury.Renderers;
using ProjectMercury;
using System.Xml.Serialization;
using System.Xml.Schema;
using IndieEngine.Components.D2;

namespace Oozi
{
	public class LevelLayerActionButtonMarker : LevelLayerAbstractMarker
	{

        private AnimationDefinition animationShow;

        private AnimationDefinition animationHide;

        private AnimationDefinition animationIdle;

        public bool markerActive;

        private bool showEnd;

        private bool idleEnd;

		public LevelLayerActionButtonMarker(Level level) : base(level, "Action Button Marker Layer")
		{
		    
		}

        protected override void LoadContentLayer()
        {
            var path = PlatformModule.IsUsingGamePad ? "skel/Gui/Interface_PunchAttack_01/Interface_PunchAttack_01_" : "skel/Gui/Interface_PunchAttack_02/Interface_PunchAttack_02_";
            animationIdle = d.loadAnimation(path + "Idle");
            animationHide = d.loadAnimation(path + "Hide");
            animationShow = d.loadAnimation(path + "Show");
        }

        /// <summary>
        /// Only a hidden marker restarts. Calls while it is visible, including during hide, are
        /// ignored, so a hide in progress always finishes first.
        /// </summary>
        public void show(Vector3 position)
        {
            if (!Visible)
            {
                Visible = true;
                Enabled = true;

                showEnd = false;
                idleEnd = false;

                animationShow.frameIndex = 0;
                animationIdle.frameIndex = 0;
                animationHide.frameIndex = 0;

                currentAnimation = animationShow;
                SetPosition(position);
                playingTime = 0;
            }
        }

        /// <summary>
        /// Show advances to idle once playingTime passes show's total length. Idle goes to hide on
        /// the first update without a request. Hide ends by making the layer invisible and
        /// disabled.
        /// </summary>
        protected override void UpdateElement(GameTime gameTime)
        {
            base.UpdateElement(gameTime);

            if (!showEnd && currentAnimation.totalAnimationTime < playingTime)
            {
                showEnd = true;
                idleEnd = false;
                currentAnimation = animationIdle;
                playingTime = 0;
            }
            else if (showEnd && !idleEnd && !markerActive)
            {
                idleEnd = true;
                currentAnimation = animationHide;
                playingTime = 0;
            }
            else if (showEnd && idleEnd && currentAnimation.totalAnimationTime < playingTime)
            {
                Visible = false;
                Enabled = false;
                playingTime = 0;
            }

            markerActive = false;
        }

    }
}
