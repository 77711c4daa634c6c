/*
 * Nested states of the menu state machine that run the startup splash sequence, a demo-end screen,
 * full-screen movie playback, level-loading hand-offs, a trial-expiry screen and a game-finished
 * screen. Most of the states build their UI in a D2Component once, in the constructor, and keep it
 * disabled. They enable it in OnEnter and disable it in OnLeave. Update polls controller and mouse
 * input and the movie's current animation index, then moves on by calling Shift with the type of
 * the next state. On entry, the splash, demo-end and movie states zero the menu buttons' alpha and
 * hide the game's fade overlay. The splash and movie states load their animations through a
 * private ContentManager and unload it in OnLeave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IndieEngine;
using IndieEngine.Components;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using IndieEngine.Components.D2;
using Microsoft.Xna.Framework;
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;
namespace Oozi
{
    public partial class UIMenu : GameObject
    {
        public partial class MenuStateMachineComponent : StateMachineComponent
        {

            public partial class SplashScreenState : StateMachineComponent.State
            {
                /// <summary>
                /// UI for the splash state: a black full-viewport shade, an image that shows the
                /// branding splash pictures, and two movie slots that OnEnter fills and OnLeave
                /// removes.
                /// </summary>
                private class UISplashScreenComponent : D2Component
                {
                    public D2GameScreenElement PlayingMovie;
                    public D2GameScreenElement PlayingMovie2;
                    public D2Image image;
                    public ContentManager splashContentManager;
                    public UISplashScreenComponent(GameObject owner)
                        : base(owner, true)
                    {

                        // Starts disabled; SplashScreenState.OnEnter enables it.
                        this.Enabled = false;
                        // The shade is added to Root before the image and the movies are added,
                        // and it is sized to the viewport at construction time.
                        D2Image shade = new D2Image(this.Root, RenderTools.WhiteSquareTexture);
                        shade.Color = Color.Black;
                        shade.Size = GraphicsModule.Get.ViewportSize;
                        shade.AlignToCenter();

                        image = new D2Image(this.Root);
                        // Placeholder texture until Update assigns one of the loaded splash
                        // textures.
                        image.Image = RenderTools.WhiteSquareTexture;
                        // Created once, with the component; OnLeave unloads it and sets it to
                        // null, and both movies are loaded through it.
                        splashContentManager = TheGame.Get.CreateContentManager();
                    }
                }


                /// <summary>
                /// Textures loaded from the branding folder in OnEnter, shown in list order by
                /// Update through the currentScreen index, and disposed in OnLeave.
                /// </summary>
                private List<Texture2D> screens = new List<Texture2D>();

                /// <summary>
                /// The UI component is attached to the machine's owner here and stays disabled
                /// until OnEnter.
                /// </summary>
                public SplashScreenState(StateMachineComponent machine)
                    : base(machine)
                {
                    uiComponent = new UISplashScreenComponent(machine.Owner);

                }

                /// <summary>
                /// Builds the movies, hides the cursor and the menu buttons, and loads any branding
                /// splash images. With no images it starts the logo movie at once; otherwise Update
                /// shows the images first and starts the movie after the last one.
                /// </summary>
                public override void OnEnter(StateMachineComponent.State previousState)
                {
                    // Logo movie with a single animation, index 0. It starts hidden and is
                    // revealed either at the end of this method or when the last splash image
                    // finishes.
                    uiComponent.PlayingMovie = new D2GameScreenElement(uiComponent.Root, new GameScreenElement(
                        new string[] { "skel/Worlds/Movies/AGS_SplashScreen_01/AGS_SplashScreen_01_Idle" },
                        uiComponent.splashContentManager));
                    uiComponent.PlayingMovie.AlignToCenter();
                    uiComponent.PlayingMovie.IsHidden = true;
                    // The second movie exists only when external links are allowed. OnLeave checks
                    // the same flag before removing it, and Update only reaches it after
                    // currentMovie has been advanced inside that same flag check.
                    if (!TheGame.Get.NoExternalLinks)
                    {
                        // Random.Next(2) picks one of two variants, with 0 giving the first set.
                        // Each set has animations 0, 1 and 2, whose paths end in Show, Idle and
                        // Hide, and Update plays them in that order.
                        uiComponent.PlayingMovie2 = 
                            new D2GameScreenElement(uiComponent.Root, new GameScreenElement(
                                (IndieEngine.CommonTools.Random.Next(2) == 0 ?
                                new string[] {"skel/Worlds/Movies/Greenlight_Intro_01/Greenlight_Intro_01_Show",
                                "skel/Worlds/Movies/Greenlight_Intro_01/Greenlight_Intro_01_Idle",
                                "skel/Worlds/Movies/Greenlight_Intro_01/Greenlight_Intro_01_Hide"}:
                                new string[] {"skel/Worlds/Movies/Greenlight_Intro_02/Greenlight_Intro_02_Show",
                                "skel/Worlds/Movies/Greenlight_Intro_02/Greenlight_Intro_02_Idle",
                                "skel/Worlds/Movies/Greenlight_Intro_02/Greenlight_Intro_02_Hide"}
                                ),
                            uiComponent.splashContentManager));
                        uiComponent.PlayingMovie2.AlignToCenter();
                        uiComponent.PlayingMovie2.IsHidden = true;
                    }
                    // Enables the splash UI and makes the menu buttons fully transparent while the
                    // splash plays.
                    uiComponent.Enabled = true;
                    ((UIMenu)this.machine.Owner).buttons.AlphaModifier = 0;
                    base.OnEnter(previousState);
                    // The fade overlay is hidden after base.OnEnter has run.
                    TheGame.Get.gameScreenFadeInOut.Visible = false;
                    UIMenu.Get.cursor.IsHidden = true;
                    uiComponent.image.IsHidden = false;
                    // Probes splash1, splash2 and so on. For each number, a .jpg and a .png are
                    // both loaded if present, the jpg first. The loop stops at the first number
                    // with neither file. Example: with splash1.jpg, splash2.png and splash4.jpg,
                    // it loads 1 and 2, finds nothing at 3 and stops, so splash4 is never shown.
                    if (System.IO.Directory.Exists("branding"))
                    {
                        // cargar splash screens
                        int i = 1;
                        bool hayMasPantallas;
                        do
                        {
                            hayMasPantallas = false;
                            // InvariantCulture keeps the number in the file name as plain digits
                            // whatever the system culture is.
                            string fileNameJpg = "branding/splash" + i.ToString(System.Globalization.CultureInfo.InvariantCulture) + ".jpg";
                            string fileNamePng = "branding/splash" + i.ToString(System.Globalization.CultureInfo.InvariantCulture) + ".png";
                            if (System.IO.File.Exists(fileNameJpg))
                            {
                                System.IO.FileStream fstream = System.IO.File.OpenRead(fileNameJpg);

                                // Decodes the file into a texture on the game's graphics device,
                                // and the stream is closed right after.
                                screens.Add(Texture2D.FromStream(TheGame.Get.GraphicsDevice, fstream));
                                fstream.Close();

                                hayMasPantallas = true;
                            }
                            if (System.IO.File.Exists(fileNamePng))
                            {
                                System.IO.FileStream fstream = System.IO.File.OpenRead(fileNamePng);

                                screens.Add(Texture2D.FromStream(TheGame.Get.GraphicsDevice, fstream));
                                fstream.Close();

                                hayMasPantallas = true;
                            }
                            i++;
                        } while (hayMasPantallas);
                    }
                    // Every pixel whose alpha is exactly 0 becomes opaque black, so that fully
                    // transparent areas show as black. Pixels that are only partly transparent
                    // keep their colour.
                    foreach (var item in screens)
                    {
                        // píxeles transparentes a negro
                        Color[] data = new Color[item.Width * item.Height];
                        // GetData and SetData copy the whole texture, so the array must hold Width
                        // * Height entries.
                        item.GetData(data);
                        for (int i = 0; i < data.Length; i++)
                        {
                            if (data[i].A == 0)
                            {
                                data[i] = Color.Black;
                            }
                        }
                        item.SetData(data);
                    }
                    // With no images, the logo movie is started here in the same way Update starts
                    // it after the last image. The scale is the viewport height over 720, so a
                    // 1080-pixel-high viewport gives 1.5.
                    if (screens.Count == 0)
                    {
                        uiComponent.image.IsHidden = true;
                        uiComponent.PlayingMovie.IsHidden = false;
                        uiComponent.PlayingMovie.GameScreenElement.PlayAnimation(0);
                        uiComponent.PlayingMovie.Scale = GraphicsModule.Get.ViewportSize.Y / 720f;
                    }
                }
                /// <summary>
                /// Disables the UI, removes the movies from Root, disposes the splash textures and
                /// unloads the splash content manager.
                /// </summary>
                public override void OnLeave(StateMachineComponent.State nextState)
                {
                    base.OnLeave(nextState);
                    uiComponent.Enabled = false;
                    uiComponent.Root.RemoveChild(uiComponent.PlayingMovie);
                    uiComponent.PlayingMovie = null;

                    if (!TheGame.Get.NoExternalLinks)
                    {
                        uiComponent.Root.RemoveChild(uiComponent.PlayingMovie2);
                        uiComponent.PlayingMovie2 = null;
                    }

                    UIMenu.Get.cursor.IsHidden = false;
                    // Each Dispose is wrapped on its own, so an exception on one texture does not
                    // stop the others from being disposed.
                    foreach (var item in screens)
                    {
                        try
                        {
                            item.Dispose();
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // Releases the movie assets loaded through this manager; the manager is then
                    // set to null.
                    uiComponent.splashContentManager.Unload();
                    uiComponent.splashContentManager = null;
                }

                /// <summary>
                /// Runs in two phases. While currentScreen is below screens.Count it fades the
                /// current splash image in and out. After that it runs the movie sequence, where
                /// currentMovie 0 is the logo and 1 is the second movie.
                /// </summary>
                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);

                    // The skip input is Fire on the main controller or the left mouse button.
                    bool gameControllerPressed = InputModule.Get.MainController.getBool(GameButtons.Fire, true)
                            || InputModule.Get.MouseControl.IsButtonLeft;
                    // screens de splash
                    if (currentScreen >= screens.Count)
                    {
                        // animationTime counts only during the movie phase and is reset to 0 when
                        // the second movie starts.
                        animationTime += timeSpan.TotalSecondsF();
                        // Input is ignored until 2.5 seconds have passed since animationTime was
                        // last reset, so each movie shows for at least that long.
                        if (animationTime < 2.5f)
                        {
                            // como mínimo enseña 2.5 segundos
                            gameControllerPressed = false;
                        }
                        // Second-movie phase: when Show (0) ends, Idle (1) starts; when Hide (2)
                        // ends, the movie is hidden and the state shifts to WaitForMenuReadyState.
                        if (currentMovie == 1)
                        {
                            //estado de movie secundario
                            if (uiComponent.PlayingMovie2.GameScreenElement.PlayedAnimation == 0
                                && uiComponent.PlayingMovie2.GameScreenElement.isEnded())
                            {
                                uiComponent.PlayingMovie2.GameScreenElement.PlayAnimation(1);
                            }
                            if (uiComponent.PlayingMovie2.GameScreenElement.PlayedAnimation == 2
                                && uiComponent.PlayingMovie2.GameScreenElement.isEnded())
                            {
                                uiComponent.PlayingMovie2.IsHidden = true;
                                Shift(typeof(WaitForMenuReadyState));
                            }
                        }
                        // Advances when the logo movie has ended or has run more than 6.5 seconds
                        // while currentMovie is 0, or when the skip input is pressed in either
                        // movie. Example: a logo that never reports isEnded still moves on at 6.5
                        // seconds.
                        if (((uiComponent.PlayingMovie.GameScreenElement.isEnded() ||
                            (animationTime > 6.5f)) && currentMovie == 0)
                            || gameControllerPressed)
                        {
                            // se ha acabado el movie o porque está timeout o porque le ha pasado el user
                            if (!TheGame.Get.NoExternalLinks)
                            {

                                // buscamos en qué estado estamos del movie secundario.
                                // estado 0: entrando al logo. Sale el primer movie.

                                if (currentMovie == 0)
                                {
                                    // When isPL is set, the second movie is skipped and the state
                                    // shifts to GreenlightState instead.
                                    if (isPL)
                                    { // evitar doble greenlight
                                        Shift(typeof(GreenlightState));
                                    }
                                    else
                                    {
                                        // estado 1: pasado cierto tiempo, o por logos más pequeños o por input
                                        uiComponent.PlayingMovie.IsHidden = true;
                                        // Switches from the logo to the second movie. Resetting
                                        // animationTime applies the 2.5-second minimum again.
                                        currentMovie++;
                                        uiComponent.PlayingMovie2.IsHidden = false;
                                        uiComponent.PlayingMovie2.GameScreenElement.PlayAnimation(0);
                                        animationTime = 0;
                                    }
                                }
                                else
                                    // estado 2: sale otro movie secundario. cuando acaba,
                                    // estado 3: sale logo y cuando hay input se pasa de allí
                                    if (uiComponent.PlayingMovie2.GameScreenElement.PlayedAnimation == 1)
                                    {
                                        // Input during Idle starts Hide. Input during Show has no
                                        // effect because PlayedAnimation is not 1. Once Hide ends,
                                        // the check above shifts state.
                                        uiComponent.PlayingMovie2.GameScreenElement.PlayAnimation(2);
                                    }
                            }
                            else
                            {
                                // Without external links there is no second movie, so the end of
                                // the logo, its timeout or the skip input goes straight to
                                // WaitForMenuReadyState.
                                Shift(typeof(WaitForMenuReadyState));
                            }
                        }
                    }
                    else
                    {
                        // Image phase: shows the current splash texture.
                        uiComponent.image.Image = screens[currentScreen];

                        // currentScreenTime drives a 4-second cycle for each image.
                        currentScreenTime += timeSpan.TotalSecondsF();

                        float alpha = 1;

                        // Fades in over the first 0.5 seconds: at t = 0.25, alpha = 0.25 / 0.5 =
                        // 0.5.
                        if (currentScreenTime < 0.5f)
                        {
                            alpha = currentScreenTime / 0.5f;
                        }
                        // Fades out over the last 0.5 seconds: at t = 3.75, alpha = (4 - 3.75) /
                        // 0.5 = 0.5; between 0.5 and 3.5 seconds alpha stays exactly 1.
                        if (currentScreenTime > 3.5f)
                        {
                            alpha = (4 - currentScreenTime) / 0.5f;
                        }

                        // Input skips only while the image is fully visible. It jumps the time to
                        // 3.5, which starts the fade-out, so input during the fade-in is ignored.
                        if (alpha == 1)
                        {
                            if (gameControllerPressed)
                            {
                                currentScreenTime = 3.5f;
                            }
                        }
                        // The clamp catches a frame that overshoots 4 seconds, which would give a
                        // negative alpha.
                        alpha = MathHelper.Clamp(alpha, 0, 1);

                        // Fits the image inside the viewport: 1600x1200 on a 1280x720 viewport
                        // gives min(0.8, 0.6) = 0.6, so it is drawn at 960x720.
                        uiComponent.image.Scale = Math.Min(
                            GraphicsModule.Get.ViewportSize.X / uiComponent.image.Size.X,
                            GraphicsModule.Get.ViewportSize.Y / uiComponent.image.Size.Y);
                        // Maps alpha from 0..1 to a byte from 0 to 255.
                        uiComponent.image.AlphaModifier = (byte)(255 * alpha);
                        uiComponent.image.AlignToCenter();
                        uiComponent.image.IsHidden = false;

                        // After 4 seconds it moves to the next image. Past the last one it hides
                        // the image and starts the logo movie, the same way OnEnter does when
                        // there are no images.
                        if (currentScreenTime >= 4)
                        {
                            currentScreen++;
                            currentScreenTime = 0;
                            if (currentScreen >= screens.Count)
                            {
                                uiComponent.image.IsHidden = true;
                                uiComponent.PlayingMovie.IsHidden = false;
                                uiComponent.PlayingMovie.GameScreenElement.PlayAnimation(0);
                                uiComponent.PlayingMovie.Scale = GraphicsModule.Get.ViewportSize.Y / 720f;
                            }
                        }
                    }
                    // Keeps the image hidden for the whole movie phase.
                    if (currentScreen >= screens.Count)
                    {
                        uiComponent.image.IsHidden = true;
                    }

                }
            }
            /// <summary>
            /// Demo-end screen: a movie plays Show, then Idle, over two invisible click areas. Fire
            /// or a click on the left area opens the purchase page and then exits; Esc or a click
            /// on the right area exits the game.
            /// </summary>
            public class DemoExitState : StateMachineComponent.State
            {

                /// <summary>
                /// Built once, in the state's constructor. Its movie is created here, with no
                /// content manager passed.
                /// </summary>
                private class UIDemoExitComponent : D2Component
                {
                    public D2GameScreenElement PlayingMovie;
                    public D2Image proxyA;
                    public D2Image proxyB;
                    public UIDemoExitComponent(GameObject owner)
                        : base(owner, true)
                    {

                        // Starts disabled; OnEnter enables it.
                        this.Enabled = false;
                        D2Image shade = new D2Image(this.Root, RenderTools.WhiteSquareTexture);
                        shade.Color = Color.Black;
                        shade.Size = GraphicsModule.Get.ViewportSize;
                        shade.AlignToCenter();

                        PlayingMovie = new D2GameScreenElement(this.Root, new GameScreenElement(
                            new String[2]{"skel/Worlds/Movies/DemoEnd_01/DemoEnd_01_Show",
                            "skel/Worlds/Movies/DemoEnd_01/DemoEnd_01_Idle"}
                            ));
                        PlayingMovie.AlignToCenter();
                        // proxyA and proxyB are hidden 200x100 white squares used only as hit
                        // areas through IsInside, placed at x -320 and +320 with y 250.
                        proxyA = new D2Image(Root, RenderTools.WhiteSquareTexture);
                        proxyA.Size = new Vector2(200, 100);
                        proxyA.AlignToCenter();
                        proxyA.Position = new Vector2(-320, 250);
                        proxyA.IsHidden = true;
                        proxyB = new D2Image(Root, RenderTools.WhiteSquareTexture);
                        proxyB.Size = new Vector2(200, 100);
                        proxyB.AlignToCenter();
                        proxyB.Position = new Vector2(320, 250);
                        proxyB.IsHidden = true;
                    }
                }
                private UIDemoExitComponent uiComponent;

                public DemoExitState(StateMachineComponent machine)
                    : base(machine)
                {
                    uiComponent = new UIDemoExitComponent(machine.Owner);

                }

                public override void OnEnter(StateMachineComponent.State previousState)
                {

                    // Enables the screen, makes the menu buttons transparent and hides the fade
                    // overlay.
                    uiComponent.Enabled = true;
                    ((UIMenu)this.machine.Owner).buttons.AlphaModifier = 0;
                    base.OnEnter(previousState);
                    TheGame.Get.gameScreenFadeInOut.Visible = false;
                }
                /// <summary>
                /// Removes the movie created in the constructor and sets the field to null.
                /// </summary>
                public override void OnLeave(StateMachineComponent.State nextState)
                {
                    base.OnLeave(nextState);
                    uiComponent.Enabled = false;
                    uiComponent.Root.RemoveChild(uiComponent.PlayingMovie);
                    uiComponent.PlayingMovie = null;
                }

                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);
                    bool gameControllerPressed = false;

                    // The buy input is Fire, or a new mouse click inside proxyA.
                    gameControllerPressed = InputModule.Get.MainController.getBool(GameButtons.Fire, true);
                    gameControllerPressed |= (uiComponent.proxyA.IsInside(InputModule.Get.MouseControl.MousePosition, 0)
                        && InputModule.Get.MouseControl.IsNewClick());
                    // When Show (0) ends, Idle (1) starts.
                    if (uiComponent.PlayingMovie.GameScreenElement.isEnded() &&
                        uiComponent.PlayingMovie.GameScreenElement.PlayedAnimation == 0)
                    {
                        uiComponent.PlayingMovie.GameScreenElement.PlayAnimation(1);
                    }
                    // click para buy, que lleva a la web
                    if ((uiComponent.PlayingMovie.GameScreenElement.PlayedAnimation == 1
                        && gameControllerPressed)
                        || InputModule.Get.MainController.getBool(GameButtons.EscButton, true)
                        || (uiComponent.proxyB.IsInside(InputModule.Get.MouseControl.MousePosition, 0)
                        && InputModule.Get.MouseControl.IsNewClick()))
                    {
                        // Only the buy input opens the web page. Esc or a click on proxyB exits
                        // without opening it.
                        if (gameControllerPressed)
                        {
                            // Opens the purchase page through the system's default handler for the
                            // address.
                            System.Diagnostics.Process.Start("http://www.publisher.example/index.php/oozi");
                        }
                        // Every branch that gets here ends the game.
                        TheGame.Get.Exit();

                    }
                }
            }
            /// <summary>
            /// Plays one movie asset, optionally with a foreground overlay, then shifts to
            /// nextState when the movie ends or the player skips it. The movie, the target state
            /// and the foreground option are fixed at construction, but the assets are loaded again
            /// on each entry.
            /// </summary>
            public class PlayingMovieState : StateMachineComponent.State
            {
                /// <summary>
                /// Holds only the movie slot; the black shade is added to its Root by the state's
                /// constructor.
                /// </summary>
                private class UIPlayingIntroComponent : D2Component
                {
                    public D2GameScreenElement PlayingMovie;
                    public UIPlayingIntroComponent(GameObject owner)
                        : base(owner, true)
                    {

                        this.Enabled = false;
                    }
                }
                private UIPlayingIntroComponent uiComponent;
                /// <summary>
                /// Type passed to Shift when the movie finishes. It also selects the extra actions
                /// Update runs for particular targets.
                /// </summary>
                private Type nextState;
                private bool useForeground;
                private string movie;
                /// <summary>
                /// Created in OnEnter and unloaded in OnLeave, so the movie's assets live only
                /// while the state is active.
                /// </summary>
                private ContentManager movieContentManager;
                private D2GameScreenElement foreground;

                public PlayingMovieState(StateMachineComponent machine, string movie, Type nextState, bool useForeground)
                    : base(machine)
                {
                    uiComponent = new UIPlayingIntroComponent(machine.Owner);
                    this.nextState = nextState;
                    // The shade is a fixed 1280x720, unlike the viewport-sized shades in the other
                    // states.
                    D2Image shade = new D2Image(uiComponent.Root, RenderTools.WhiteSquareTexture);
                    shade.Color = Color.Black;
                    shade.Size = new Vector2(1280, 720);
                    shade.AlignToCenter();

                    this.useForeground = useForeground;
                    this.movie = movie;

                }

                public override void OnEnter(StateMachineComponent.State previousState)
                {
                    movieContentManager = TheGame.Get.CreateContentManager();
                    uiComponent.PlayingMovie = new D2GameScreenElement(uiComponent.Root, new GameScreenElement(
                        new string[] { movie },
                        movieContentManager));
                    uiComponent.PlayingMovie.AlignToCenter();
                    // Scales by viewport width over 1280, shrunk by 0.9 when a foreground is
                    // shown. Example: a 1920-wide viewport with a foreground gives 0.9 * 1.5 =
                    // 1.35.
                    uiComponent.PlayingMovie.Scale = (useForeground?0.9f:1) * GraphicsModule.Get.ViewportSize.X / 1280f;
                    if (useForeground)
                    {
                        // PlatformModule.IsUsingGamePad chooses between the gamepad and PC
                        // foreground art, and it is loaded through the same per-entry content
                        // manager.
                        foreground = new D2GameScreenElement(uiComponent.Root, new GameScreenElement(
                        new string[] { (PlatformModule.IsUsingGamePad ? "skel/Worlds/Movies/Xbox_MovieForeground_01/Xbox_MovieForeground_01_Idle"
                        : "skel/Worlds/Movies/PC_MovieForeground_01/PC_MovieForeground_01_Idle") },
                        movieContentManager));
                        
                        foreground.AlignToCenter();
                        // The foreground uses the full width ratio, without the 0.9 factor applied
                        // to the movie.
                        foreground.Scale = GraphicsModule.Get.ViewportSize.X / 1280f;
                    }
                    uiComponent.Enabled = true;
                    // Playback starts on entry; Update watches for the animation to end.
                    uiComponent.PlayingMovie.GameScreenElement.PlayAnimation(0);
                    ((UIMenu)this.machine.Owner).buttons.AlphaModifier = 0;
                    base.OnEnter(previousState);
                    TheGame.Get.gameScreenFadeInOut.Visible = false;
                    UIMenu.Get.cursor.IsHidden = true;
                }
                /// <summary>
                /// Removes the movie and the foreground, unloads their assets and shows the cursor
                /// again.
                /// </summary>
                public override void OnLeave(StateMachineComponent.State nextState)
                {
                    base.OnLeave(nextState);
                    uiComponent.Enabled = false;
                    uiComponent.Root.RemoveChild(uiComponent.PlayingMovie);
                    uiComponent.PlayingMovie = null;       
                    uiComponent.Root.RemoveChild(foreground);
                    foreground = null;
                    movieContentManager.Unload();
                    movieContentManager = null;
                    UIMenu.Get.cursor.IsHidden = false;
                }

                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);
                    // Here the mouse counts only as a new click, not a held button.
                    bool gameControllerPressed = InputModule.Get.MainController.getBool(GameButtons.Fire, true)
                        || InputModule.Get.MouseControl.IsNewClick();
                    // OnLeave sets PlayingMovie to null, so this guard skips the checks after the
                    // state has been left.
                    if (uiComponent.PlayingMovie != null)
                    {
                        if (uiComponent.PlayingMovie.GameScreenElement.isEnded()
                            || gameControllerPressed)
                        {
                            // Shift runs first, then target-specific work follows:
                            // GameFinishedScreenState also returns to the main menu, and
                            // LoadFirstLevelState clears the game with loadMap1 as the after-clear
                            // callback and shows the fade overlay.
                            Shift(nextState);
                            if (nextState.Equals(typeof(GameFinishedScreenState)))
                            {
                                TheGame.Get.ReturnToMainMenu();
                            }
                            if (nextState.Equals(typeof(LoadFirstLevelState)))
                            {
                                TheGame.Get.Clear(new IndieGame.AfterClearedDelegate(TheGame.Get.loadMap1));
                                TheGame.Get.gameScreenFadeInOut.Visible = true;
                            }
                            if (gameControllerPressed)
                            {
                                // The button sound plays only when the movie was skipped by input,
                                // not when it ended on its own.
                                Level.playSound("GUI_Button_Pressed");
                            }
                        }
                    }
                }
            }



            /// <summary>
            /// On entry it loads the first map and shows the fade overlay. It has no Update
            /// override.
            /// </summary>
            public class LoadFirstLevelState : StateMachineComponent.State
            {
                public LoadFirstLevelState(StateMachineComponent machine)
                    : base(machine)
                {


                }

                public override void OnEnter(StateMachineComponent.State previousState)
                {
                    base.OnEnter(previousState);
                    TheGame.Get.loadMap1();
                    TheGame.Get.gameScreenFadeInOut.Visible = true;
                }
            }
            /// <summary>
            /// On entry it loads the next level and shows the fade overlay.
            /// </summary>
            public class LoadNextLevelState : StateMachineComponent.State
            {
                public LoadNextLevelState(StateMachineComponent machine)
                    : base(machine)
                {


                }

                public override void OnEnter(StateMachineComponent.State previousState)
                {
                    base.OnEnter(previousState);
                    TheGame.Get.loadNextLevel();
                    TheGame.Get.gameScreenFadeInOut.Visible = true;
                }
            }
            /// <summary>
            /// On entry it hands ReturnToAppropriateMenu to the fade overlay's show method as its
            /// callback.
            /// </summary>
            public class ReturnToMainMenuState : StateMachineComponent.State
            {
                public ReturnToMainMenuState(StateMachineComponent machine)
                    : base(machine)
                {


                }
                public override void OnEnter(StateMachineComponent.State previousState)
                {
                    base.OnEnter(previousState);
                    TheGame.Get.gameScreenFadeInOut.show(TheGame.Get.ReturnToAppropriateMenu);
                }

            }

            /// <summary>
            /// Trial-expiry screen: Show, then Idle. Esc, or the full game being unlocked, during
            /// Idle starts Hide with a particle and a sound. When Hide ends, the state shifts back
            /// to the type of state it came from. The Smart button starts a purchase.
            /// </summary>
            public class TrialExpireScreenState : StateMachineComponent.State
            {
                private class UITrialExpireScreenComponent : D2Component
                {
                    public D2GameScreenElement TrialExpireScreen;
                    public UITrialExpireScreenComponent(GameObject owner)
                        : base(owner, true)
                    {

                        this.Enabled = false;
                        // The paths here use backslashes, unlike the forward slashes used for the
                        // movies above.
                        string[] trial = { "skel\\Gui\\Xbox_Promo_Trial_04\\Xbox_Promo_Trial_04_Show", "skel\\Gui\\Xbox_Promo_Trial_04\\Xbox_Promo_Trial_04_Idle", "skel\\Gui\\Xbox_Promo_Trial_04\\Xbox_Promo_Trial_04_Hide" };
                        TrialExpireScreen = new D2GameScreenElement(this.Root, new GameScreenElement(trial));
                        TrialExpireScreen.AlignToCenter();
                    }
                }
                private UITrialExpireScreenComponent uiComponent;
                /// <summary>
                /// Set in OnEnter; Update shifts back to this state's type once the hide animation
                /// ends.
                /// </summary>
                private StateMachineComponent.State cameFrom;
                public TrialExpireScreenState(StateMachineComponent machine)
                    : base(machine)
                {
                    uiComponent = new UITrialExpireScreenComponent(machine.Owner);

                }

                public override void OnEnter(StateMachineComponent.State previousState)
                {
                    base.OnEnter(previousState);
                    this.cameFrom = previousState;
                    uiComponent.Enabled = true;
                    uiComponent.TrialExpireScreen.GameScreenElement.PlayAnimation(0);
                    // Queues Idle (1) to follow Show (0).
                    uiComponent.TrialExpireScreen.GameScreenElement.SetNextAnimation(1);
                }
                public override void OnLeave(StateMachineComponent.State nextState)
                {
                    base.OnLeave(nextState);
                    uiComponent.Enabled = false;
                    // Leaving into InactiveState also hides the menu background.
                    if (nextState is UIMenu.MenuStateMachineComponent.InactiveState)
                    {
                        UIMenu.Get.Background.IsHidden = true;
                    }

                }

                public override void Update(TimeSpan timeSpan)
                {
                    base.Update(timeSpan);
                    if (InputModule.Get.MainController.getBool(GameButtons.EscButton)
                        || PlatformModule.IsFullGameUnlocked)
                    {
                        // Acts only during Idle, so repeated presses while Hide plays do not
                        // restart it. The particle spawns at the viewport centre plus (333, 240).
                        if (uiComponent.TrialExpireScreen.GameScreenElement.PlayedAnimation == 1)
                        {
                            uiComponent.TrialExpireScreen.GameScreenElement.PlayAnimation(2);
                            TheGame.Get.ParticleManager.TriggerParticle("menu_B",
                                GraphicsModule.Get.ViewportSize * 0.5f + new Vector2(333, 240));
                            Level.playSound("GUI_Button_Pressed");
                        }
                    }
                    if (uiComponent.TrialExpireScreen.GameScreenElement.PlayedAnimation == 2
                        && uiComponent.TrialExpireScreen.GameScreenElement.isEnded())
                    {
                        // Shifts by the type of the previous state, not by its instance.
                        this.Shift(this.cameFrom.GetType());
                    }
                    // Checked every frame, independent of the animation phase.
                    if (InputModule.Get.MainController.getBool(GameButtons.Smart))
                    {
                        PlatformModule.buy(InputModule.Get.MainPlayerIndex);
                    }

                }
            }
            /// <summary>
            /// On entry it hides the fade overlay and returns to the main menu right away. Update
            /// sets the screen's alpha from the time spent in the state; Esc returns to the menu
            /// with a particle and a sound, and the Smart button calls tellAFriend.
            /// </summary>
            public class GameFinishedScreenState : StateMachineComponent.State
            {
                /// <summary>
                /// Holds the game-finished promo animation with Show, Idle and Hide paths.
                /// </summary>
                private class UIGameFinishedScreenComponent : D2Component
                {
                    public D2GameScreenElement GameFinishedScreen;
                    public UIGameFinishedScreenComponent(GameObject owner)
                        : base(owner, true)
                    {

                        this.Enabled = false;
                        string[] gameFinishedScreen = { "skel\\Gui\\Xbox_Promo_NextEpisode_04\\Xbox_Promo_NextEpisode_04_Show", "skel\\Gui\\Xbox_Promo_NextEpisode_04\\Xbox_Promo_NextEpisode_04_Idle", "skel\\Gui\\Xbox_Promo_NextEpisode_04\\Xbox_Promo_NextEpisode_04_Hide" };
                        GameFinishedScreen = new D2GameScreenElement(this.Root, new GameScreenElement(gameFinishedScreen));
                        GameFinishedScreen.AlignToCenter();
                    }
                }
                private UIGameFinishedScreenComponent uiComponent;

                public GameFinishedScreenState(StateMachineComponent machine)
                    : base(machine)
                {
                    uiComponent = new UIGameFinishedScreenComponent(machine.Owner);

                }

                public override void OnEnter(StateMachineComponent.State previousState)
                {
                    base.OnEnter(previousState);
                    TheGame.Get.gameScreenFadeInOut.Visible = false;
                    TheGame.Get.ReturnToMainMenu();

                }
                public override void OnLeave(StateMachineComponent.State nextState)
                {
                    base.OnLeave(nextState);
                    uiComponent.Enabled = false;
                }

                public override void Update(TimeSpan timeSpan)
                {
                    // Alpha rises with TimeInActiveState and is capped at 1: at 0.5, 255 * 0.5 =
                    // 127.5, and the cast truncates it to 127.
                    uiComponent.GameFinishedScreen.AlphaModifier =
                         (byte)(255 * Math.Min(1, this.machine.TimeInActiveState));
                    base.Update(timeSpan);
                    if (InputModule.Get.MainController.getBool(GameButtons.EscButton, true))
                    {
                        TheGame.Get.ReturnToMainMenu();
                        // Same particle offset and sound as the trial-expiry screen's dismissal.
                        TheGame.Get.ParticleManager.TriggerParticle("menu_B",
                            GraphicsModule.Get.ViewportSize * 0.5f + new Vector2(333, 240));
                        Level.playSound("GUI_Button_Pressed");
                    }
                    if (InputModule.Get.MainController.getBool(GameButtons.Smart, true))
                    {
                        PlatformModule.tellAFriend();
                    }
                }
            }
        }
    }
}
