/*
 * Displays a tutorial marker while the player stands in a region. show must be called every update
 * while the player is inside. The first call makes the layer visible, rewinds all three
 * animations, positions the mesh and fires a particle. UpdateElement moves from show to idle when
 * show ends, from idle to hide on the first update with no show call, and disables the layer once
 * hide ends.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Oozi.Model;

namespace Oozi
{
    public class LevelLayerTutorialMarker : LevelLayerAbstractMarker
    {
        private AnimationDefinition animationShow;
        private AnimationDefinition animationHide;
        private AnimationDefinition animationIdle;
        private bool playerInRegion;
        private bool showEnd;
        private bool idleEnd;
        public LevelLayerTutorialMarker(Level level):base(level, "Tutorial Marker Layer")
        {
        }
        protected override void LoadContentLayer()
        {
            string path = "skel/Gui/TutorialTable_Marker_01/TutorialTable_Marker_01_";
            animationIdle = level.loadAnimation(path + "Idle");
            animationHide = level.loadAnimation(path + "Hide");
            animationShow = level.loadAnimation(path + "Show");
        }
		public void show(Vector3 position)
		{
			// Returns before anything else when the player cannot read the tutorial, so the marker
			// never appears in that case.
			if (!level.player.CanReadTutorial())
			{
				return;
			}
			playerInRegion = true;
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
                Vector3 center = SetPosition(position);
                // center*10 matches the 10x scale set in SetPosition, and the particle is lowered
                // a further 20 in Y.
                TheGame.Get.ParticleManager.TriggerParticle("markerShow", position+center*10+new Vector3(0,-20,0));
                playingTime = 0;
            }
            // Outside arcade levels the game help is requested on every call, not only the first.
            if (!level.isArcadeLevel())
            {
                level.showGameHelp(0);
            }
		}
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
            else if (showEnd && !idleEnd && !playerInRegion)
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
            // Cleared each update, so an update with no preceding show call starts the hide
            // animation.
            playerInRegion = false;
        }        
    }
}
