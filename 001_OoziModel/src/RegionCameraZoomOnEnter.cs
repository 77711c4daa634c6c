/*
 * Changes the level camera when the player enters. The script may give a zoom and a vertical
 * offset, both read once in LoadContent, which must run before onEnter because it stores the
 * level.
 */
namespace Oozi.Model
{
    public class RegionCameraZoomOnEnter : Region, IOnEnter, ILoadContent, IReset
    {

        /// <summary>
        /// -1 means no zoom; onEnter applies only values above zero, so a script zoom of 0 is
        /// ignored.
        /// </summary>
        private int zoom = -1;
        private int offset = -1;
        /// <summary>
        /// Kept as a separate flag because any offset, even -1 or 0, is valid once the script names
        /// one.
        /// </summary>
        private bool offsetHasValue;
        private ILevel level;

        public void LoadContent(ILevel level)
        {
            this.level = level;
            if (ScriptCommands.containZoom(this.script))
            {
                this.zoom = ScriptCommands.findZoom(this.script);
            }

            if (ScriptCommands.containOffsetY(this.script))
            {
                this.offset = ScriptCommands.findOffsetY(this.script);
                this.offsetHasValue = true;
            }
        }

        public void onEnter(IRegion intruder)
        {
            if (intruder is IPlayer)
            {
                if (this.zoom > 0)
                {
                    this.level.setCameraZoom(this.zoom);
                }
                if (this.offsetHasValue)
                {
                    this.level.setCameraOffsetY(this.offset);
                }
            }
        }

        public void reset()
        {
        }
    }
}
