/*
 * Draws a cursor image, cut from the interface texture atlas, at the mouse position, and moves it
 * there again on every update.
 */
#region

using System.Xml.Serialization;
using IndieEngine;
using IndieEngine.Components;
using IndieEngine.Components.D2;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace Oozi
{
    public class Cursor : D2Component
    {
        D2Image cursorImage;

        public Cursor(GameObject gameObject) : base(gameObject, true)
        {
            cursorImage = new D2Image(Root, UIMenu.Get.InterfaceTexture);
            OoziExtenstions.SetTextureCoords(cursorImage, UIMenu.Get.InterfaceTextureInfo, 59);
            cursorImage.Scale = 1f;

            InputModule.Get.MouseControl.ResetOffsets();
            // Resetting the mouse offsets and then running one update with zero elapsed time
            // places the image at the mouse before the first frame is drawn.
            Update(System.TimeSpan.Zero);
            PreUpdate();
        }

        public override void Update(System.TimeSpan timeSpan)
        {
            base.Update(timeSpan);
            cursorImage.Position = InputModule.Get.MouseControl.MousePosition;
            GraphicsModule.Get.RemoveDrawableUI2D(this);
            GraphicsModule.Get.AddDrawableUI2D(this);
        }
    }


}
