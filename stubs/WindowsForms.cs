// Stand-in for the parts of System.Windows.Forms that the game calls; Windows Forms
// does not exist for .NET on Linux. A Form here is the game's own MonoGame window: its border
// style sets GameWindow.IsBorderless, MessageBox writes the message to standard error, and
// Application.StartupPath is the folder the game runs from.
using System;
using Microsoft.Xna.Framework;

namespace System.Windows.Forms
{
  public enum FormBorderStyle { None, FixedSingle, Fixed3D, FixedDialog, Sizable, FixedToolWindow, SizableToolWindow }

  public class Control
  {
    protected readonly GameWindow window;

    protected Control(GameWindow window) {
      this.window = window;
    }

    /// <summary>
    /// Finds the running game's window by its handle; null for any other handle.
    /// </summary>
    public static Control FromHandle(IntPtr handle) {
      GameWindow window = IndieEngine.IndieGame.Get == null ? null : IndieEngine.IndieGame.Get.Window;
      return window != null && window.Handle == handle ? new Control(window) : null;
    }

    public Form FindForm() {
      return new Form(window);
    }
  }

  public class Form : Control
  {
    public Form(GameWindow window) : base(window) {
    }

    public FormBorderStyle FormBorderStyle {
      get { return window.IsBorderless ? FormBorderStyle.None : FormBorderStyle.Fixed3D; }
      set { window.IsBorderless = value == FormBorderStyle.None; }
    }
  }

  public static class Application
  {
    public static string StartupPath {
      get { return AppContext.BaseDirectory.TrimEnd('/'); }
    }
  }

  public static class MessageBox
  {
    public static void Show(string text) {
      Console.Error.WriteLine(text);
    }
  }
}
