/*
 * Tutorial trigger that reads a message index and an optional marker from its script at load, then
 * asks the level to show that tutorial marker when a player enters.
 */
using System;

namespace Oozi.Model
{
    /// <summary>
    /// Regions: "TutorialTable"
    /// Scripting: "tutorialMessage:X;
    /// </summary>
    [Serializable]
    public class RegionTutorialTableOnEnter : Region, IOnEnter, ILoadContent, IReset
    {
        private ILevel level;

        private int tutorialIndex;
        private Microsoft.Xna.Framework.Vector3 position;
        public RegionTutorialTableOnEnter()
        {
        }

        public void LoadContent(ILevel level)
        {
            this.level = level;
            this.tutorialIndex = ScriptCommands.findTutorialMessage(script);
            String[] markers = Utils.findAction(script, ScriptCommands.MARKER);
            if (markers != null)
            {
                // Only the first marker value is used, parsed as an int. With no marker, position
                // keeps its default of zero.
                this.position = level.findMarker(int.Parse(markers[0]));
            }
        }


        public void onEnter(IRegion intruder)
        {
            // LoadContent must run first, because level is set only there and is dereferenced
            // here.
            if (intruder is IPlayer)
            {
                level.showTutorialMarker(tutorialIndex, position);
            }

        }

        public void reset()
        {
        }
    }
}
