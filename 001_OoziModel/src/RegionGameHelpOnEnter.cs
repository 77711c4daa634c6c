/*
 * Shows a game help message when the player enters. The message index is read from the script in
 * LoadContent, which must run first because it also stores the level.
 */
namespace Oozi.Model
{
    public class RegionGameHelpOnEnter : Region, IOnEnter, ILoadContent, IReset
    {
        private ILevel level;
        private int helpIndex;

        public void LoadContent(ILevel level)
        {
            this.level = level;
            this.helpIndex = ScriptCommands.findGameHelpMessage(this.script);
        }

        public void onEnter(IRegion intruder)
        {
            if (intruder is IPlayer)
            {
                this.level.showGameHelp(this.helpIndex);
            }
        }

        public void reset()
        {
        }
    }
}
