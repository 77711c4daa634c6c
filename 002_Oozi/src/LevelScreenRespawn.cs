/*
 * Plays a respawn overlay facing left or right, chosen by the active checkpoint's direction, then
 * hides itself and runs a callback once. show picks the animation and makes the screen visible
 * only while playingTime is zero. UpdateElement hides the screen after the animation's total time
 * and clears the callback after calling it.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Oozi.Model;

namespace Oozi
{
    public class LevelScreenRespawn:LevelScreenAbstract
    {
        AnimationDefinition startLevelLeftIdle;
        AnimationDefinition startLevelRightIdle;

        public LevelScreenRespawn(Level level)
            : base(level, "Respawn GuiLayer")
        {

        }

        public void show(NextAction action)
        {
            // With no active checkpoint, control reaches the right-facing animation.
            if (level.activedCheckPoint != null && level.activedCheckPoint.direction == Direction.Left)
            {
                // A playingTime of zero means no playback is in progress, so calling show again
                // does not restart a running animation; the callback below is still replaced.
                if (playingTime == 0)
                {
                    currentAnimation = startLevelLeftIdle;
                    Visible = true;
                    Enabled = true;
                }
            }
            else
            {
                if (playingTime == 0)
                {
                    currentAnimation = startLevelRightIdle;
                    playingTime = 0;
                    Visible = true;
                    Enabled = true;
                }
            }
            nextAction = action;
        }

        protected override void LoadContent()
        {
            string path = "skel\\Gui\\Respawn_Left_01\\";
            startLevelLeftIdle = level.loadAnimation(path + "Respawn_Left_01_Idle");

            path = "skel\\Gui\\Respawn_Right_01\\";
            startLevelRightIdle = level.loadAnimation(path + "Respawn_Right_01_Idle");
            int x;
            int y;
            // The position comes from the left animation's size alone and is used for both
            // directions.
            x = (GraphicsDevice.Viewport.Width - (int)(startLevelLeftIdle.width * 10.0f)) / 2;
            y = (GraphicsDevice.Viewport.Height - (int)(startLevelLeftIdle.height * 10.0f)) / 2;
            this.world = Matrix.CreateScale(10.0f) * Matrix.CreateTranslation(x, y, 0);
            
        }

        protected override void UpdateElement()
        {
            if (playingTime > currentAnimation.totalAnimationTime)
            {
                Visible = false;
                Enabled = false;
                playingTime = 0;
                if (nextAction != null)
                {
                    nextAction();
                    // Clearing it here means the callback runs only once per show.
                    nextAction = null;
                }
            }
        }
    }
}
