/*
 * Shows a time readout built on the "Small_Time" interface item. SetTime clamps negative seconds
 * to zero before formatting them into the text.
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
    public class D2OoziTimer : D2OoziInterfaceItem
    {
        public D2OoziTimer(GameObject owner) :base(owner,"Small_Time")
        {            
        }
        public void SetTime(int seconds)
        {
            text.Text.Clear();
            if(seconds<0)
            {
                seconds = 0;
            }
            CommonTools.AddTimeToString(text.Text, seconds);
            text.ProcessText();

        }
    }
}
