/*
 * Runs the game: the constructor reads configuration and the save file and picks a screen mode,
 * LoadContent registers sounds, songs and input bindings, and Update and Draw drive the current
 * level plus the fade and loading screens. Every level is addressed by its position in one ordered
 * list of names: story levels first, six per world, then challenge levels, eleven per world. World
 * numbers, challenge slots, arcade slots and unlock indices are all computed from that position.
 * loadLevel only raises a request flag; Update services it through doLoadLevel, which fades to
 * black, shows a loading screen and then builds the level on a worker thread while IsLoading keeps
 * Update and Draw away from it. Results of a finished level go into GameState and are written to
 * the save file when a menu is rebuilt.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using IndieEngine;
using Oozi;
using System.Diagnostics;
using ProcessManager;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Oozi
{
  /// <summary>
  /// Other classes reach the running instance through the static Get property, which casts the base
  /// class's instance, and many methods here also go through Get rather than this.
  /// </summary>
  public class TheGame : IndieGame
  {
    public const int ChallengeOffset = 0;
    /// <summary>
    /// Game action identifiers: LoadContent declares each one with Controller and then binds input
    /// codes to it.
    /// </summary>
    public const int ActionMovement = 1;
    public const int ActionJump = 2;
    public const int ActionTutorial = 3;
    public const int ActionMovementX = 4;
    public const int ActionMovementY = 5;
    public const int ActionSpecial = 6;
    public const int ActionLook = 7;
    public const int ActionPickUp = 8;
    /// <summary>
    /// Content manager that initializeNewLevel empties whenever the next level belongs to a
    /// different world than LoadedWorldNumber; fonts, sounds and songs are loaded through Content
    /// instead, so those unloads do not touch them.
    /// </summary>
    public ContentManager WorldContent;
    public GraphicsDeviceManager graphics;
    public Level level;
    public GameKeyboard keyboard;
    /// <summary>
    /// Set only by togglePause. pauseByWindow is set while the window is inactive, and Paused
    /// reports true when either flag is set.
    /// </summary>
    public bool pause;
    private bool pauseByWindow;
    /// <summary>
    /// Raised by loadLevel and consumed at the start of the next Update. This keeps a load from
    /// starting in the middle of a frame and lets the fade and loading screens re-request it
    /// through their callbacks.
    /// </summary>
    private bool loadingRequested;
    private bool trialExpireScreenShown;
    /// <summary>
    /// World whose content WorldContent was last kept for. It starts at 0, which getWorldNumber
    /// never returns (it gives 1 to 4), so the first load always unloads and records a world.
    /// </summary>
    public int LoadedWorldNumber;
    public List<DisplayMode> displayModes;
    private GameScreenCamera gameScreenCamera;
    public bool IsDemo;
    public bool ReportingEnabled;
    public bool UseSafeArea;
    public GameScreenFadeInOut gameScreenFadeInOut;
    public GameScreenLoading gameScreenLoading;
    private SpriteBatch spriteBatch;
    private SpriteFont defaultFont;
    private Vector2 center;
    /// <summary>
    /// Position in levels of the current or requested level: 0 to 23 are story levels and 24 to 67
    /// are challenge levels.
    /// </summary>
    private int levelIndex;
    /// <summary>
    /// Checked on every Update. The constructor clears it unless the expected first argument was
    /// passed.
    /// </summary>
    private Process parentProcess;
    /// <summary>
    /// Running story score carried between levels. doLoadLevel copies the player's score here
    /// before cleaning the map, initializeNewLevel hands it to a new story level, and LevelFinished
    /// subtracts it to get what was earned in that level alone.
    /// </summary>
    public int score;
    private float loadingTime;
    public GameTime gameTime;
    private int numChallengeLevels;
    private static int fixcounter;
    public GameConfiguration configuration;
    /// <summary>
    /// Paired by index with replacements, thirteen entries each. FixDirectiories and FixPath
    /// replace the lowercased pattern i with replacement i, so both arrays must keep the same
    /// length and order.
    /// </summary>
    public static string[] replacedPatterns = new string[] {
      "Content", "skel", "Worlds", "Characters", "Enemies", "Machines", "World_0", "Neutrals", "Xbox_Loading", "LevelComplete", "Blockades", "Monitor", "Biohazard"
    };
    public static string[] replacements = new string[] {
      "c", "s", "w", "c", "e", "m", "w", "n", "X_L", "LC", "Bl", "Mn", "Bz"
    };
    private OoziParticleManager particleManager;
    /// <summary>
    /// Reset when a level finishes loading. Update advances it only while no level is loaded and
    /// none is loading.
    /// </summary>
    private float playTime;

    /// <summary>
    /// Win32 call that ToggleBorderless uses to put the window at the screen origin with the saved
    /// screen size.
    /// </summary>
    [DllImport("user32.dll")]  
    private static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);
    
    /// <summary>
    /// Started and then stopped and reset within each Update, so it never holds more than one
    /// frame's time.
    /// </summary>
    Stopwatch timer = new Stopwatch();
    public bool NoExternalLinks = true;
    /// <summary>
    /// Filled in the constructor. The order of entries is what every index calculation in this
    /// class depends on.
    /// </summary>
    List<string> levels = new List<string>();
    public bool Paused {
      get {
        return pause || pauseByWindow;
      }
    }

    public bool ThreadingEnabled {
      get;
      private set;
    }

    public bool UsingShortDirectoryNames {
      get;
      private set;
    }

    public bool IsArcade {
      get;
      set;
    }

    /// <summary>
    /// Created in the constructor before the save file is read. It holds the screen settings and
    /// the progress arrays that LevelFinished updates.
    /// </summary>
    public GameState GameState {
      get;
      private set;
    }

    public int LevelIndex {
      get {
        return levelIndex;
      }
    }

    public Dictionary<string, SoundEffect> SoundLibrary {
      get;
      private set;
    }

    public Dictionary<string, SoundEffectInstance> ContinuousSoundLibrary {
      get;
      private set;
    }

    /// <summary>
    /// Written by ReturnToChallenges and ReturnToArcades just before the matching menu is rebuilt.
    /// </summary>
    public int PreselectedLevel {
      get;
      set;
    }

    public static new TheGame Get {
      get {
        return (TheGame) IndieGame.Get;
      }
    }

    public OoziParticleManager ParticleManager {
      get {
        return particleManager;
      }
    }

    /// <summary>
    /// Compares the viewport's width-to-height ratio with 1.5555556 and is never true while
    /// letterboxing. For example, 1280x720 gives 1.78, which counts as wide, while 1024x768 gives
    /// 1.33, which does not.
    /// </summary>
    public bool IsWideScreen {
      get {
        return !GameState.IsLetterboxing && GraphicsModule.Get.ViewportSize.X / GraphicsModule.Get.ViewportSize.Y > 1.5555556f;
      }
    }

    public float LetterboxingHeight {
      get {
        if (!GameState.IsLetterboxing) {
          return 0f;
        }
        int viewportHeight = (int)GraphicsModule.Get.ViewportSize.Y;
        // Each bar is half the difference between the viewport height and the height a viewport of
        // that width has at ratio 1.7777778. Example: 1280x1024 gives 1280 / 1.7777778 = 720, so
        // each bar is (1024 - 720) / 2 = 152. The integer division drops an odd pixel.
        return (viewportHeight - (int)(GraphicsModule.Get.ViewportSize.X / 1.7777778f)) / 2;
      }
    }

    /// <summary>
    /// Runs before the graphics device exists, so it only sets GraphicsDeviceManager preferences.
    /// The blocking save-file read makes the stored screen size available before those preferences
    /// are set.
    /// </summary>
    public TheGame(string[] arguments)
      : base(arguments) {
      Program.xnaFound = true;

      // A folder named c in the working directory switches the content root to it, and asset paths
      // then go through FixPath. This has to happen before Content.RootDirectory is set below.
      if (Directory.Exists("c"))
      {
        Configuration.RESOURCES = "c";
        UsingShortDirectoryNames = true;
      }

      // GameState is still null here, so ToggleBorderless only removes the border and skips
      // MoveWindow. CheckBorderless later chooses the final style.
      ToggleBorderless(true);

      // localDev.conf is read after default.conf.
      new Configuration().loadFromFile("default.conf");
      new Configuration().loadFromFile("localDev.conf");


      Configuration.logMessage(this, "Game Constructor Start");

      graphics = GraphicsModule.Get.Graphics;
      parentProcess = ProcessManager.ParentProcessUtilities.GetParentProcess();
      // Both timing settings come from the configuration just loaded, so the configuration files
      // have to be read first.
      IsFixedTimeStep = Configuration.FIXED_TIME_STEP;
      graphics.SynchronizeWithVerticalRetrace = Configuration.SYNCHRONIZE_WITH_VERTICAL_RETRACE;
      Content.RootDirectory = Configuration.RESOURCES;
      ThreadingEnabled = true;
      WorldContent = Get.CreateContentManager();
      // This later assignment is the one in effect, whatever the configured value set above.
      graphics.SynchronizeWithVerticalRetrace = true;
      SoundLibrary = new Dictionary<string, SoundEffect>();
      ContinuousSoundLibrary = new Dictionary<string, SoundEffectInstance>();
      // The first 24 entries are story levels, six per world. Their positions are also story
      // slots, and after subtracting one per earlier world they are arcade slots. Entries from
      // Ch_Level_01 on are challenge slots 0 to 43, eleven per world, numbered by position in this
      // list and not by the numbers in their names.
      levels.Add("Level_0101");
      levels.Add("Level_0102");
      levels.Add("Level_0103");
      levels.Add("Level_0104");
      levels.Add("Level_0105");
      levels.Add("Level_0106");
      levels.Add("Level_0201");
      levels.Add("Level_0202");
      levels.Add("Level_0203");
      levels.Add("Level_0204");
      levels.Add("Level_0205");
      levels.Add("Level_0206");
      levels.Add("Level_0301");
      levels.Add("Level_0302");
      levels.Add("Level_0303");
      levels.Add("Level_0304");
      levels.Add("Level_0305");
      levels.Add("Level_0306");
      levels.Add("Level_0401");
      levels.Add("Level_0402");
      levels.Add("Level_0403");
      levels.Add("Level_0404");
      levels.Add("Level_0405");
      levels.Add("Level_0406");
      levels.Add("Ch_Level_01");
      levels.Add("Ch_Level_03");
      levels.Add("Ch_Level_04");
      levels.Add("Ch_Level_06");
      levels.Add("Ch_Level_07");
      levels.Add("Ep01_Ch_06");
      levels.Add("Ch_Level_02");
      levels.Add("Ep01_BONUS_02");
      levels.Add("Ep01_BONUS_03");
      levels.Add("Ch_Level_05");
      levels.Add("Ep01_BONUS_05");
      levels.Add("Ch_Level_08");
      levels.Add("Ch_Level_09");
      levels.Add("Ch_Level_14");
      levels.Add("Ch_Level_11");
      levels.Add("Ep02_BONUS_04");
      levels.Add("Ep02_BONUS_05");
      levels.Add("Ep02_BONUS_01");
      levels.Add("Ep02_BONUS_03");
      levels.Add("Ep02_BONUS_02");
      levels.Add("Ch_Level_12");
      levels.Add("Ch_Level_13");
      levels.Add("Ep03_Ch_01");
      levels.Add("Ep03_Ch_02");
      levels.Add("Ep03_Ch_03");
      levels.Add("Ep03_Ch_04");
      levels.Add("Ep03_Ch_05");
      levels.Add("Ep03_TrialCh_01");
      levels.Add("Ep03_BonusCh_01");
      levels.Add("Ep03_BonusCh_02");
      levels.Add("Ep03_BonusCh_03");
      levels.Add("Ep03_BonusCh_04");
      levels.Add("Ep03_BonusCh_05");
      levels.Add("Ep04_Ch_01");
      levels.Add("Ep04_Ch_02");
      levels.Add("Ep04_Ch_03");
      levels.Add("Ep04_Ch_04");
      levels.Add("Ep04_Ch_05");
      levels.Add("Ep04_TrialCh_01");
      levels.Add("Ep04_BONUS_01");
      levels.Add("Ep04_BONUS_02");
      levels.Add("Ep04_BONUS_03");
      levels.Add("Ep04_BONUS_04");
      levels.Add("Ep04_BONUS_05");
      // Equals the count of entries from Ch_Level_01 to the end of the list.
      numChallengeLevels = 44;
      GraphicsModule.Get.DistortionEnabled = true;
      Profiler.TimeProfilingEnabled = false;
      Profiler.MemoryProfilingEnabled = false;
      PlatformModule.IsFinal = true;
      gameTime = new GameTime();
      InputModule.Get.DebugKeysEnabled = Configuration.DEVELOPMENT_MODE;
      // Setting the volume is where a missing audio device shows up; the flag set in the catch
      // lets the rest of startup continue without sound.
      try
      {
        SoundModule.Get.UserSoundVolume = 0.5f;
      }
      catch (NoAudioHardwareException) {
        SoundModule.Get.NoAudioHardware = true;
      }
      MusicModule.Get.UserMusicVolume = 0.5f;
      frameStopwatch.Start();
      Configuration.logMessage(this, "Game Constructor End");
      GameState = new GameState();

      InputModule.Get.MouseControl.deadZoneRange = Configuration.DeadZoneRange;

      if (IsDemo) {
        StorageModule.Get.applicationName = "OoziEarthAdventureDemo";
      }

      // The storage module reads the save file asynchronously. The constructor spins with 1 ms
      // sleeps until the module is idle, because LoadFromStorageData and the screen settings below
      // need the loaded data.
      Get.GameState.StartLoadingSaveFile();

      while (StorageModule.Get.IsWorking)
      {
        System.Threading.Thread.Sleep(1);
      }

      Get.GameState.LoadFromStorageData();

      // Only modes of the first adapter with the Color surface format are kept. FindDisplayMode
      // searches this list.
      displayModes = GraphicsAdapter.Adapters[0].SupportedDisplayModes[SurfaceFormat.Color].ToList();
      // A stored width or height of zero means no screen size was saved yet, so the desktop's
      // current mode is chosen and fullscreen is preferred.
      if (GameState.ScreenWidth == 0 || GameState.ScreenHeight == 0)
      {
        DisplayMode bestMode = displayModes[FindDisplayMode(GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width, GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height)];

        GameState.ScreenWidth = bestMode.Width;
        GameState.ScreenHeight = bestMode.Height;
        GameState.IsFullscreen = true;

        // With more than one adapter the first run starts windowed instead.
        if (GraphicsAdapter.Adapters.Count > 1) {
          GameState.IsFullscreen = false;
        }
      }
      // Large sizes switch to windowed mode at width 1920 with the stored aspect kept. Example:
      // 2560x1440 becomes 1920 x (1920 * 1440 / 2560) = 1920x1080.
      if (GameState.ScreenWidth >= 2048 || GameState.ScreenHeight >= 2048)
      {
        int width = GameState.ScreenWidth;
        int height = GameState.ScreenHeight;
        GameState.IsFullscreen = false;
        GameState.ScreenWidth = 1920;
        GameState.ScreenHeight = (int)(1920 * (((float)height) / width));
      }
      // Unless the first argument is exactly -72837, the parent process is dropped. Update exits
      // whenever parentProcess is null, so without that argument the game quits on its first
      // update.
      if (arguments.Length == 0 || (!arguments[0].Equals("-72837")))
      {
        parentProcess = null;
      }
      CheckBorderless();
      // These back-buffer preferences take effect when the base class creates the graphics device,
      // so no ApplyChanges call is needed at this point.
      graphics.PreferredBackBufferWidth = GameState.ScreenWidth;
      graphics.PreferredBackBufferHeight = GameState.ScreenHeight;
      graphics.IsFullScreen = GameState.IsFullscreen;
      IsMouseVisible = false;
    }

    /// <summary>
    /// Sets the index and raises the request without the IsLoading check that loadMap applies.
    /// </summary>
    public void LoadLevel(int levelIndex) {
      this.levelIndex = levelIndex;
      loadLevel();
    }

    /// <summary>
    /// Only raises the flag; doLoadLevel does the work on the next Update. It is also handed as the
    /// NextAction callback to the fade and loading screens.
    /// </summary>
    protected void loadLevel() {
      loadingRequested = true;
    }

    /// <summary>
    /// Entered up to three times per load. The first pass starts a fade to black. The second pass,
    /// with the screen black, keeps the score, cleans the map and shows the loading screen. The
    /// third pass, with the loading screen running, starts the worker thread. IsLoading is raised
    /// on every pass.
    /// </summary>
    protected void doLoadLevel() {
      loadingRequested = false;
      IsLoading = true;
      if (!gameScreenFadeInOut.isScreenIsBlack()) {
        // loadLevel is the fade's NextAction; when it is invoked it raises loadingRequested again,
        // and the next Update comes back here with a black screen.
        gameScreenFadeInOut.show(new NextAction(loadLevel));
      } else   {
        if (level != null) {
          // The score has to be read before cleanMap sets level to null.
          score = level.player.score;
          cleanMap();
        }
        if (!gameScreenLoading.isLoading()) {
          // The Trial value is replaced at once, so any index matched by none of the checks below
          // shows the Challenge01 animation.
          GameScreenLoading.AnimationType animationType = GameScreenLoading.AnimationType.Trial;

          animationType = GameScreenLoading.AnimationType.Challenge01;

          // Arcade numbering skips the sixth level of each world (Level_0106, 0206, 0306, 0406),
          // so those keep the default. For example, Level_0201 at index 6 gets Arcade06.
          if (IsArcade)
          {
            if (LevelIndex == levels.IndexOf("Level_0101"))
            {
              animationType = GameScreenLoading.AnimationType.Arcade01;
            }
            if (LevelIndex == levels.IndexOf("Level_0102"))
            {
              animationType = GameScreenLoading.AnimationType.Arcade02;
            }
            if (LevelIndex == levels.IndexOf("Level_0103"))
            {
              animationType = GameScreenLoading.AnimationType.Arcade03;
            }
            if (LevelIndex == levels.IndexOf("Level_0104"))
            {
              animationType = GameScreenLoading.AnimationType.Arcade04;
            }
            if (LevelIndex == levels.IndexOf("Level_0105"))
            {
              animationType = GameScreenLoading.AnimationType.Arcade05;
            }
            if (LevelIndex == levels.IndexOf("Level_0201"))
            {
              animationType = GameScreenLoading.AnimationType.Arcade06;
            }
            if (LevelIndex == levels.IndexOf("Level_0202"))
            {
              animationType = GameScreenLoading.AnimationType.Arcade07;
            }
            if (LevelIndex == levels.IndexOf("Level_0203"))
            {
              animationType = GameScreenLoading.AnimationType.Arcade08;
            }
            if (LevelIndex == levels.IndexOf("Level_0204"))
            {
              animationType = GameScreenLoading.AnimationType.Arcade09;
            }
            if (LevelIndex == levels.IndexOf("Level_0205"))
            {
              animationType = GameScreenLoading.AnimationType.Arcade10;
            }
            if (LevelIndex == levels.IndexOf("Level_0301"))
            {
              animationType = GameScreenLoading.AnimationType.Arcade11;
            }
            if (LevelIndex == levels.IndexOf("Level_0302"))
            {
              animationType = GameScreenLoading.AnimationType.Arcade12;
            }
            if (LevelIndex == levels.IndexOf("Level_0303"))
            {
              animationType = GameScreenLoading.AnimationType.Arcade13;
            }
            if (LevelIndex == levels.IndexOf("Level_0304"))
            {
              animationType = GameScreenLoading.AnimationType.Arcade14;
            }
            if (LevelIndex == levels.IndexOf("Level_0305"))
            {
              animationType = GameScreenLoading.AnimationType.Arcade15;
            }
            if (LevelIndex == levels.IndexOf("Level_0401"))
            {
              animationType = GameScreenLoading.AnimationType.Arcade16;
            }
            if (LevelIndex == levels.IndexOf("Level_0402"))
            {
              animationType = GameScreenLoading.AnimationType.Arcade17;
            }
            if (LevelIndex == levels.IndexOf("Level_0403"))
            {
              animationType = GameScreenLoading.AnimationType.Arcade18;
            }
            if (LevelIndex == levels.IndexOf("Level_0404"))
            {
              animationType = GameScreenLoading.AnimationType.Arcade19;
            }
            if (LevelIndex == levels.IndexOf("Level_0405"))
            {
              animationType = GameScreenLoading.AnimationType.Arcade20;
            }
          }
          else
          {
            // Story animations follow list order, so index n gets Story number n + 1; for example,
            // Level_0203 at index 8 gets Story09.
            if (LevelIndex == levels.IndexOf("Level_0101") || LevelIndex == levels.IndexOf("Steam_Demo_01"))
            {
              animationType = GameScreenLoading.AnimationType.Story01;
            }
            if (LevelIndex == levels.IndexOf("Level_0102"))
            {
              animationType = GameScreenLoading.AnimationType.Story02;
            }
            if (LevelIndex == levels.IndexOf("Level_0103"))
            {
              animationType = GameScreenLoading.AnimationType.Story03;
            }
            if (LevelIndex == levels.IndexOf("Level_0104"))
            {
              animationType = GameScreenLoading.AnimationType.Story04;
            }
            if (LevelIndex == levels.IndexOf("Level_0105"))
            {
              animationType = GameScreenLoading.AnimationType.Story05;
            }
            if (LevelIndex == levels.IndexOf("Level_0106"))
            {
              animationType = GameScreenLoading.AnimationType.Story06;
            }
            if (LevelIndex == levels.IndexOf("Level_0201"))
            {
              animationType = GameScreenLoading.AnimationType.Story07;
            }
            if (LevelIndex == levels.IndexOf("Level_0202"))
            {
              animationType = GameScreenLoading.AnimationType.Story08;
            }
            if (LevelIndex == levels.IndexOf("Level_0203"))
            {
              animationType = GameScreenLoading.AnimationType.Story09;
            }
            if (LevelIndex == levels.IndexOf("Level_0204"))
            {
              animationType = GameScreenLoading.AnimationType.Story10;
            }
            if (LevelIndex == levels.IndexOf("Level_0205"))
            {
              animationType = GameScreenLoading.AnimationType.Story11;
            }
            if (LevelIndex == levels.IndexOf("Level_0206"))
            {
              animationType = GameScreenLoading.AnimationType.Story12;
            }
            if (LevelIndex == levels.IndexOf("Level_0301"))
            {
              animationType = GameScreenLoading.AnimationType.Story13;
            }
            if (LevelIndex == levels.IndexOf("Level_0302"))
            {
              animationType = GameScreenLoading.AnimationType.Story14;
            }
            if (LevelIndex == levels.IndexOf("Level_0303"))
            {
              animationType = GameScreenLoading.AnimationType.Story15;
            }
            if (LevelIndex == levels.IndexOf("Level_0304"))
            {
              animationType = GameScreenLoading.AnimationType.Story16;
            }
            if (LevelIndex == levels.IndexOf("Level_0305"))
            {
              animationType = GameScreenLoading.AnimationType.Story17;
            }
            if (LevelIndex == levels.IndexOf("Level_0306"))
            {
              animationType = GameScreenLoading.AnimationType.Story18;
            }
            if (LevelIndex == levels.IndexOf("Level_0401"))
            {
              animationType = GameScreenLoading.AnimationType.Story19;
            }
            if (LevelIndex == levels.IndexOf("Level_0402"))
            {
              animationType = GameScreenLoading.AnimationType.Story20;
            }
            if (LevelIndex == levels.IndexOf("Level_0403"))
            {
              animationType = GameScreenLoading.AnimationType.Story21;
            }
            if (LevelIndex == levels.IndexOf("Level_0404"))
            {
              animationType = GameScreenLoading.AnimationType.Story22;
            }
            if (LevelIndex == levels.IndexOf("Level_0405"))
            {
              animationType = GameScreenLoading.AnimationType.Story23;
            }
            if (LevelIndex == levels.IndexOf("Level_0406"))
            {
              animationType = GameScreenLoading.AnimationType.Story24;
            }
          }

          // These checks run in both modes and override the choice above. ChallengeNN follows list
          // position (index 23 + NN) and not the level's name, so Ch_Level_03 at index 25 gets
          // Challenge02.
          if (LevelIndex == levels.IndexOf("Ch_Level_01"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge01;
          }
          if (LevelIndex == levels.IndexOf("Ch_Level_03"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge02;
          }
          if (LevelIndex == levels.IndexOf("Ch_Level_04"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge03;
          }
          if (LevelIndex == levels.IndexOf("Ch_Level_06"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge04;
          }
          if (LevelIndex == levels.IndexOf("Ch_Level_07"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge05;
          }
          if (LevelIndex == levels.IndexOf("Ep01_Ch_06"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge06;
          }
          if (LevelIndex == levels.IndexOf("Ch_Level_02"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge07;
          }
          if (LevelIndex == levels.IndexOf("Ep01_BONUS_02"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge08;
          }
          if (LevelIndex == levels.IndexOf("Ep01_BONUS_03"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge09;
          }
          if (LevelIndex == levels.IndexOf("Ch_Level_05"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge10;
          }
          if (LevelIndex == levels.IndexOf("Ep01_BONUS_05"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge11;
          }
          if (LevelIndex == levels.IndexOf("Ch_Level_08"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge12;
          }
          if (LevelIndex == levels.IndexOf("Ch_Level_09"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge13;
          }
          if (LevelIndex == levels.IndexOf("Ch_Level_14"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge14;
          }
          if (LevelIndex == levels.IndexOf("Ch_Level_11"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge15;
          }
          if (LevelIndex == levels.IndexOf("Ep02_BONUS_04"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge16;
          }
          if (LevelIndex == levels.IndexOf("Ep02_BONUS_05"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge17;
          }
          if (LevelIndex == levels.IndexOf("Ep02_BONUS_01"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge18;
          }
          if (LevelIndex == levels.IndexOf("Ep02_BONUS_02"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge19;
          }
          if (LevelIndex == levels.IndexOf("Ep02_BONUS_03"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge20;
          }
          if (LevelIndex == levels.IndexOf("Ch_Level_12"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge21;
          }
          if (LevelIndex == levels.IndexOf("Ch_Level_13"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge22;
          }
          if (LevelIndex == levels.IndexOf("Ep03_Ch_01"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge23;
          }
          if (LevelIndex == levels.IndexOf("Ep03_Ch_02"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge24;
          }
          if (LevelIndex == levels.IndexOf("Ep03_Ch_03"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge25;
          }
          if (LevelIndex == levels.IndexOf("Ep03_Ch_04"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge26;
          }
          if (LevelIndex == levels.IndexOf("Ep03_Ch_05"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge27;
          }
          if (LevelIndex == levels.IndexOf("Ep03_TrialCh_01"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge28;
          }
          if (LevelIndex == levels.IndexOf("Ep03_BonusCh_01"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge29;
          }
          if (LevelIndex == levels.IndexOf("Ep03_BonusCh_02"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge30;
          }
          if (LevelIndex == levels.IndexOf("Ep03_BonusCh_03"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge31;
          }
          if (LevelIndex == levels.IndexOf("Ep03_BonusCh_04"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge32;
          }
          if (LevelIndex == levels.IndexOf("Ep03_BonusCh_05"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge33;
          }
          if (LevelIndex == levels.IndexOf("Ep04_Ch_01"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge34;
          }
          if (LevelIndex == levels.IndexOf("Ep04_Ch_02"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge35;
          }
          if (LevelIndex == levels.IndexOf("Ep04_Ch_03"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge36;
          }
          if (LevelIndex == levels.IndexOf("Ep04_Ch_04"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge37;
          }
          if (LevelIndex == levels.IndexOf("Ep04_Ch_05"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge38;
          }
          if (LevelIndex == levels.IndexOf("Ep04_TrialCh_01"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge39;
          }
          if (LevelIndex == levels.IndexOf("Ep04_BONUS_01"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge40;
          }
          if (LevelIndex == levels.IndexOf("Ep04_BONUS_02"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge41;
          }
          if (LevelIndex == levels.IndexOf("Ep04_BONUS_03"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge42;
          }
          if (LevelIndex == levels.IndexOf("Ep04_BONUS_04"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge43;
          }
          if (LevelIndex == levels.IndexOf("Ep04_BONUS_05"))
          {
            animationType = GameScreenLoading.AnimationType.Challenge44;
          }
          // The loading screen also gets loadLevel as its NextAction; the pass it triggers finds
          // isLoading true and takes the branch below.
          gameScreenLoading.show(new NextAction(loadLevel), animationType);
        } else {
          // The current music set is cleared and the level is built on a new thread. IsLoading
          // stays true until initializeNewLevel finishes or its failure is caught.
          MusicModule.Get.SetCurrentSet("");
          new Thread(new ThreadStart(initializeNewLevelMBox)).Start();
        }
      }
    }

    /// <summary>
    /// Challenge slots start at Ch_Level_01, index 24, so challengeIndex 0 to 43 maps to index 24
    /// to 67. For example, 11 gives index 35, Ch_Level_08, the first world-2 challenge.
    /// </summary>
    public void loadChallenge(int challengeIndex) {
      string challengeLevelName = "";
      challengeLevelName = "Ch_Level_01";
      levelIndex = levels.IndexOf(challengeLevelName) + challengeIndex;
      loadLevel();
    }

    /// <summary>
    /// With a debugger attached, exceptions from loading propagate so they can be seen; otherwise
    /// they are logged, the partly loaded level is dropped and IsLoading is cleared.
    /// </summary>
    protected void initializeNewLevelMBox() {
      if (System.Diagnostics.Debugger.IsAttached) {
        initializeNewLevel();
      } else {
        try {
          initializeNewLevel();
        } catch (Exception e) {
          Configuration.logMessage(this, "Level loading failed: " + e);
          level = null;
          IsLoading = false;
        }
      }
    }

    /// <summary>
    /// A story range of six and a challenge range of eleven map to each world: indexes 0 to 5 and
    /// 24 to 34 give 1, 6 to 11 and 35 to 45 give 2, 12 to 17 and 46 to 56 give 3, and 18 to 23 and
    /// 57 to 67 give 4. Any other index falls through to 1.
    /// </summary>
    private int getWorldNumber(int levelIndex) {
      if (((levelIndex >= levels.IndexOf("Level_0101")) && (levelIndex <= levels.IndexOf("Level_0106"))) ||
        ((levelIndex >= levels.IndexOf("Ch_Level_01")) && (levelIndex <= levels.IndexOf("Ep01_BONUS_05")))) {
        return 1;
      } else if (((levelIndex >= levels.IndexOf("Level_0201")) && (levelIndex <= levels.IndexOf("Level_0206"))) ||
      ((levelIndex >= levels.IndexOf("Ch_Level_08")) && (levelIndex <= levels.IndexOf("Ch_Level_13")))) {
        return 2;
      } else if (((levelIndex >= levels.IndexOf("Level_0301")) && (levelIndex <= levels.IndexOf("Level_0306"))) ||
      ((levelIndex >= levels.IndexOf("Ep03_Ch_01")) && (levelIndex <= levels.IndexOf("Ep03_BonusCh_05")))) {
        return 3;
      } else if (((levelIndex >= levels.IndexOf("Level_0401")) && (levelIndex <= levels.IndexOf("Level_0406"))) ||
      ((levelIndex >= levels.IndexOf("Ep04_Ch_01")) && (levelIndex <= levels.IndexOf("Ep04_BONUS_05")))) {
        return 4;
      }
      return 1;
    }

    /// <summary>
    /// Runs on the worker thread started by doLoadLevel. Update and Draw touch level only when
    /// IsLoading is false, and this method clears IsLoading only after the level is built.
    /// </summary>
    protected void initializeNewLevel() {
      int worldNumber = getWorldNumber(levelIndex);
      // World content is kept while consecutive levels share a world and is unloaded when the
      // world changes.
      if (LoadedWorldNumber != worldNumber) {
        WorldContent.Unload();
        LoadedWorldNumber = worldNumber;
      }

      int challengeLevel = -1;
      // Story levels come before Ch_Level_01, so they give negative values (index 8 gives -16);
      // challenge levels give 0 to 43.
      challengeLevel = levelIndex - levels.IndexOf("Ch_Level_01");

      Configuration.logTime("loadMap-global");
      string levelName = levels[levelIndex];
      // Easy mode loads a casual variant of story levels only. For example, Level_0203 becomes
      // Casual/Level_0203_Cas.
      if (!IsArcade && challengeLevel < 0 && GameState.IsEasy){
        levelName = "Casual/" + levelName + "_Cas";
      }
      level = new Level(this, levelName);
      // Keeps the list name even when the casual file was loaded.
      level.originalLevelName = levels[levelIndex];
      if (challengeLevel >= 0) {
        level.challengeLevel = challengeLevel;
      }
      // Initialize runs before LoadContent, and both run before the player's score is set below.
      level.Initialize();
      level.LoadContent();

      // Story levels continue the carried score; arcade and challenge levels start from zero.
      if (!level.isArcadeLevel() && !level.isChallengeLevel())
      {
        level.player.score = score;
        level.scoreAtLastCheckpoint = score;
      }
      else
      {
        level.player.score = 0;
      }
      Configuration.logTimeMessage("loadMap-global", "Koniec init map");
      playTime = 0;
      // The menu from the previous state is removed and a new in-level UIMenu(true) replaces it.
      RemoveGameObject(UIMenu.Get);
      
      new UIMenu(true);
      // IsLoading is cleared last, so Update and Draw only see the level once it is fully built.
      IsLoading = false;

      // Forces a collection once the previous level and any unloaded world content have been
      // released.
      GC.Collect();
    }

    /// <summary>
    /// The demo steps through a fixed route: index 0 goes to 2, 2 goes to 6, and any other index
    /// stays where it is. The full game moves to the next index. In both cases, running past the
    /// last entry wraps to 0.
    /// </summary>
    public void loadNextLevel() {
      if(IsDemo)
      {
        if (levelIndex == 0) {
          levelIndex = 2;
        } else if (levelIndex == 2) {
          levelIndex = 6;
        }
      }
      else
      {
        levelIndex++;
      }
      if (levelIndex >= levels.Count) {
        levelIndex = 0;
      }
      loadLevel();
      // The save happens right after the request is raised and before the next level loads, so it
      // stores progress that LevelFinished has already recorded.
      Get.GameState.StoreToSaveFile();
    }

    public int FindLevelIndex(String levelName) {
      return (levels.IndexOf(levelName));
    }

    /// <summary>
    /// Outside arcade mode the starting score is the sum of the saved scores of every earlier story
    /// level. For example, storyModeLevel 3 adds entries 0, 1 and 2 and loads index 3, Level_0104.
    /// </summary>
    public void loadStoryModeLevel(int storyModeLevel) {
      score = 0;
      if (!Get.IsArcade) {
        for (int i = 0; i < storyModeLevel; i++) {
          score += GameState.StoryModeScores[i];
        }
      }
      string firstLevelName = "Level_0101";
      loadMap(levels.IndexOf(firstLevelName) + storyModeLevel);
    }

    public void LoadLevel(String mapName) {
      // A name missing from the list makes IndexOf return -1, and that -1 is passed on as the
      // index.
      loadMap(levels.IndexOf(mapName));
    }

    /// <summary>
    /// Requests made while a load is running are ignored.
    /// </summary>
    public void loadMap(int mapIndex) {
      if (!IsLoading) {
        levelIndex = mapIndex;
        loadLevel();
      }
    }

    /// <summary>
    /// loadMap1 to loadMap8 request fixed indexes 0 to 7, which are Level_0101 through Level_0202.
    /// </summary>
    public void loadMap1() {
      if (!IsLoading) {
        levelIndex = 0;
        loadLevel();
      }
    }

    public void loadMap2() {
      if (!IsLoading) {
        levelIndex = 1;
        loadLevel();
      }
    }

    public void loadMap3() {
      if (!IsLoading) {
        levelIndex = 2;
        loadLevel();
      }
    }

    public void loadMap4() {
      if (!IsLoading) {
        levelIndex = 3;
        loadLevel();
      }
    }

    public void loadMap5() {
      if (!IsLoading) {
        levelIndex = 4;
        loadLevel();
      }
    }

    public void loadMap6() {
      if (!IsLoading) {
        levelIndex = 5;
        loadLevel();
      }
    }

    public void loadMap7() {
      if (!IsLoading) {
        levelIndex = 6;
        loadLevel();
      }
    }

    public void loadMap8() {
      if (!IsLoading) {
        levelIndex = 7;
        loadLevel();
      }
    }

    /// <summary>
    /// Does nothing when no level is loaded. Otherwise the level is hidden and disabled before
    /// cleanLevel, and then the configuration timers and the graphics module's state are cleared.
    /// </summary>
    public void cleanMap() {
      if (level != null) {
        level.Visible = false;
        level.Enabled = false;

        level.cleanLevel();
        Configuration.timers.Clear();
        GraphicsModule.Get.Clear();
        level = null;
      }
    }

    /// <summary>
    /// Services are registered before base.Initialize so that components initialised there can look
    /// them up.
    /// </summary>
    protected override void Initialize() {     
      Configuration.logTime("Initialize Game");
      Services.AddService(typeof(GameService), new GameService(this));
      gameScreenCamera = new GameScreenCamera(this, true);
      Services.AddService(typeof(GameScreenCamera), gameScreenCamera);
      Services.AddService(typeof(BasicEffect), new BasicEffect(GraphicsDevice));            
      GameState.IsLetterboxing = Configuration.Letterboxing;
      keyboard = new GameKeyboard(this);
      gameScreenFadeInOut = new GameScreenFadeInOut(this);
      gameScreenFadeInOut.Visible = false;
      gameScreenLoading = new GameScreenLoading(this);
      gameScreenLoading.Initialize();
      gameScreenFadeInOut.Initialize();
      // Screen centre shifted 20 pixels left, taken from the viewport size at startup.
      center = new Vector2(GraphicsDevice.Viewport.Width / 2 - 20, GraphicsDevice.Viewport.Height / 2);
      configuration = new GameConfiguration();
      base.Initialize();
      Configuration.logTimeMessage("Initialize Game", "Initialize Game End");      
    }

    /// <summary>
    /// A second call finds the font already loaded. Instead of reloading, it sets
    /// Program.retryLaunch and exits.
    /// </summary>
    protected override void LoadContent() {
      if (defaultFont != null)
      {
        Program.retryLaunch = true;
        Exit();
        return;
      }

      Configuration.logMessage(this, "LoadContent Game Start");
      spriteBatch = new SpriteBatch(GraphicsDevice);      
      defaultFont = Content.Load<SpriteFont>("fonts/font");
      base.LoadContent();
      particleManager = new OoziParticleManager();
      particleManager.Initialise();
      particleManager.LoadContent();
      // Without audio hardware, sound loading stops at the first failure and the flag is set. The
      // songs below are still added.
      try
      {
        LoadSounds();
      }
      catch (NoAudioHardwareException) {
        SoundModule.Get.NoAudioHardware = true;
      }
      // The world 1 and world 2 songs and the menu song are always added; the later songs are
      // skipped in the demo.
      MusicModule.Get.AddSong(Content.Load<Song>("World_1"), "world1a");
      MusicModule.Get.AddSong(Content.Load<Song>("World_1b"), "world1b");
      MusicModule.Get.AddSong(Content.Load<Song>("World_2"), "world2a");
      MusicModule.Get.AddSong(Content.Load<Song>("World_2b"), "world2b");
      if (!IsDemo) {
        MusicModule.Get.AddSong(Content.Load<Song>("World_2_Boss"), "world2Boss");
        MusicModule.Get.AddSong(Content.Load<Song>("World_3"), "world3a");
        MusicModule.Get.AddSong(Content.Load<Song>("World_3b"), "world3b");
        MusicModule.Get.AddSong(Content.Load<Song>("World_4"), "world4a");
        MusicModule.Get.AddSong(Content.Load<Song>("World_4b"), "world4b");
      }
      MusicModule.Get.AddSong(Content.Load<Song>("Menu"), "Menu");
      // Each action is declared before its codes are added. Codes are shared between actions:
      // ActionTutorial, ActionSpecial and ActionPickUp get the same four entries, and
      // ActionMovement and ActionLook share 40, 41, 4 and 12, so one input is bound to several
      // actions.
      Controller.DeclareGameAction(ActionJump);
      Controller.AddControlEntry(ActionJump, 80);
      Controller.AddControlEntry(ActionJump, 46);
      Controller.AddControlEntry(ActionJump, 0);
      Controller.DeclareGameAction(ActionTutorial);
      Controller.AddControlEntry(ActionTutorial, 210);
      Controller.AddControlEntry(ActionTutorial, 211);
      Controller.AddControlEntry(ActionTutorial, 47);
      Controller.AddControlEntry(ActionTutorial, 1);
      Controller.DeclareGameAction(ActionSpecial);
      Controller.AddControlEntry(ActionSpecial, 210);
      Controller.AddControlEntry(ActionSpecial, 211);
      Controller.AddControlEntry(ActionSpecial, 47);
      Controller.AddControlEntry(ActionSpecial, 1);
      Controller.DeclareGameAction(ActionPickUp);
      Controller.AddControlEntry(ActionPickUp, 210);
      Controller.AddControlEntry(ActionPickUp, 211);
      Controller.AddControlEntry(ActionPickUp, 47);
      Controller.AddControlEntry(ActionPickUp, 1);
      Controller.DeclareGameAction(ActionMovement);
      Controller.AddControlEntry(ActionMovement, 40);
      Controller.AddControlEntry(ActionMovement, 41);
      Controller.AddControlEntry(ActionMovement, 45);
      Controller.AddControlEntry(ActionMovement, 4);
      Controller.AddControlEntry(ActionMovement, 12);
      Controller.DeclareGameAction(ActionMovementX);
      Controller.AddControlEntry(ActionMovementX, 36);
      Controller.AddControlEntry(ActionMovementX, 38);
      Controller.AddControlEntry(ActionMovementX, 43);
      Controller.AddControlEntry(ActionMovementX, 27);
      Controller.AddControlEntry(ActionMovementX, 31);
      Controller.DeclareGameAction(ActionMovementY);
      Controller.AddControlEntry(ActionMovementY, 37);
      Controller.AddControlEntry(ActionMovementY, 39);
      Controller.AddControlEntry(ActionMovementY, 44);
      Controller.AddControlEntry(ActionMovementY, 28);
      Controller.AddControlEntry(ActionMovementY, 32);
      Controller.DeclareGameAction(ActionLook);
      Controller.AddControlEntry(ActionLook, 40);
      Controller.AddControlEntry(ActionLook, 41);
      Controller.AddControlEntry(ActionLook, 4);
      Controller.AddControlEntry(ActionLook, 12);
      Controller.AddControlEntry(ActionLook, 5);
      // The first menu is built only after sounds, songs and bindings are registered.
      CreateMenu();
      Configuration.logMessage(this, "LoadContent Game End");
    }

    /// <summary>
    /// One-shot effects go into SoundLibrary and looping ones into ContinuousSoundLibrary. Both are
    /// keyed by the bare name, while the second argument is the folder under sound/.
    /// </summary>
    private void LoadSounds() {
      LoadSound("1a", "hero/");
      LoadSound("1b", "hero/");
      LoadSound("1c", "hero/");
      LoadSound("1d", "hero/");
      LoadSound("1e", "hero/");
      LoadSound("1f", "hero/");
      LoadSound("1g", "hero/");
      LoadSound("1h", "hero/");
      LoadSound("Player_Dead1", "hero/");
      LoadSound("Player_Dead2", "hero/");
      LoadSound("Player_Land1", "hero/");
      LoadSound("Player_Land2", "hero/");
      LoadSound("Player_Land3", "hero/");
      LoadSound("Player_Respawn", "hero/");
      LoadSound("Player_Stomp_Land", "hero/");
      LoadSound("Player_Stomp_Start1", "hero/");
      LoadSound("Player_Stomp_Start2", "hero/");
      LoadSound("Player_DoubleJump1", "hero/");
      LoadSound("Player_DoubleJump2", "hero/");
      LoadSound("Player_DoubleJump3", "hero/");
      LoadSound("Player_Liana_Grab", "hero/");
      LoadSound("Player_Hit", "hero/");
      LoadSound("Player_HitUp", "hero/");
      LoadContinuousSound("Liana_Up", "hero/");
      LoadContinuousSound("Liana_Down", "hero/");                  
      LoadSound("LevelStart", "level/");
      LoadSound("Checkpoint_Start2", "level/");
      LoadSound("InGameHelp_Hide", "level/");
      LoadSound("InGameHelp_Show", "level/");
      LoadSound("Level_Complete", "level/");
      LoadSound("Level_Failed", "level/");
      LoadSound("Level_Go", "level/");
      LoadSound("Bubble_Jump", "Machines/World_01/");
      LoadSound("Ground_Break", "Machines/World_01/");
      LoadSound("Enemy_Hit", "Enemies/World_01/");
      LoadSound("Enemy_Remove", "Enemies/World_01/");
      LoadSound("Enemy_StompDead", "Enemies/World_01/");
      LoadSound("EnemyMetal_Hit", "Enemies/World_01/");
      LoadSound("Enemy_Stun", "Enemies/World_02/");
      LoadSound("W1_Boss_AmmoRemove", "Enemies/World_01/");
      LoadSound("W1_Boss_Attack_02", "Enemies/World_01/");
      LoadSound("W1_Boss_Hit", "Enemies/World_01/");
      LoadSound("W1_Boss_Land", "Enemies/World_01/");
      LoadSound("W1_Boss_Shoot", "Enemies/World_01/");
      LoadSound("W1_Boss_SlideDown", "Enemies/World_01/");
      LoadSound("W1_Boss_SlideDownShort", "Enemies/World_01/");
      // An empty folder argument gives a path directly under sound/, such as
      // sound/Star_Collect_01.
      LoadSound("Star_Collect_01","");
      LoadSound("Star_Collect_02","");
      LoadSound("Star_Collect_03","");
      LoadSound("GUI_Button_Pressed", "gui/");
      LoadSound("GUI_Button_Selected", "gui/");
      LoadSound("GUI_Popup_Show", "gui/");
      LoadSound("Player_PunchAttack", "hero/");
      LoadSound("SecretStar_Collect", "starCollect/");

      LoadSound("IceAmmo_Remove", "Machines/World_02/");
      LoadSound("IceAmmo_Start", "Machines/World_02/");
      LoadContinuousSound("RockMonster_Run", "Enemies/World_02/");
      LoadContinuousSound("Wasp_Fly", "Enemies/World_01/");
      LoadSound("Acorn_Land","Enemies/World_01/");
      LoadSound("Hedgehog_Remove","Enemies/World_01/");
      LoadSound("Hedgehog_Spawn","Enemies/World_01/");
      LoadSound("Snail_Attack","Enemies/World_01/");
      LoadSound("Water_Out", "machines/World_01/");
      LoadSound("Box_Water","machines/World_01/");
      LoadContinuousSound("W1_PlatformMove_Idle", "Machines/World_01/");
      LoadSound("Bomb_Remove", "Machines/World_02/");
      LoadSound("RockMonster_noHit", "Enemies/World_02/");
      LoadSound("MovingGround_Impact", "Machines/World_02/");
      LoadSound("MovingGround_Impact2", "Machines/World_02/");
      LoadContinuousSound("MovingGround_Move", "Machines/World_02/");
      LoadSound("W2_Boss_Attack_02", "Enemies/World_02/");
      LoadSound("Lawa_In", "Enemies/World_02/");
      LoadSound("Lawa_In2", "Enemies/World_02/");
      LoadSound("RockAmmo_Remove", "Enemies/World_02/");
      LoadSound("RollingStone_Remove", "Enemies/World_02/");
      LoadSound("RollingStone_Remove2", "Enemies/World_02/");
      LoadContinuousSound("RollingStone_Move2", "Enemies/World_02/");
      LoadContinuousSound("SpikeBall_Move", "Enemies/World_02/");
      LoadSound("W2_Boss_Attack_01", "Enemies/World_02/");
      LoadSound("W2_Boss_Hit", "Enemies/World_02/");
      LoadSound("W2_Boss_ImpactLand", "Enemies/World_02/");
      LoadSound("W2_Boss_Land", "Enemies/World_02/");
      LoadSound("W2_Boss_MagicAttack", "Enemies/World_02/");
      LoadSound("W2_Boss_NoHit", "Enemies/World_02/");
      LoadSound("W2_Boss_PunchGround", "Enemies/World_02/");
      LoadContinuousSound("Bat_Fly", "Enemies/World_02/");
      LoadContinuousSound("BossArena_GrounMove", "Machines/World_02/");

      LoadSound("W3_BiohazardMonster_05_Land", "Enemies/World_03/");
      LoadSound("W3_BiohazrdMonster_Explode", "Enemies/World_03/");
      LoadSound("W3_Boss_Land", "Enemies/World_03/");
      LoadSound("W3_Boss_Hit", "Enemies/World_03/");
      LoadSound("W3_RadioactiveBall_Land", "Enemies/World_03/");
      LoadSound("W3_RadioactiveBubble_Remove", "Enemies/World_03/");
      LoadSound("W3_RadioactiveBubble_Show", "Enemies/World_03/");
      LoadSound("W3_Robot_noHit", "Enemies/World_03/");
      LoadSound("W3_Robot_Shoot", "Enemies/World_03/");
      LoadSound("Boss_Talk_01", "Enemies/World_03/");
      LoadSound("Boss_Talk_02", "Enemies/World_03/");
      LoadSound("Boss_Talk_03", "Enemies/World_03/");
      LoadContinuousSound("Boss_Rolling", "Enemies/World_03/");
      LoadContinuousSound("Geyser_Active", "Enemies/World_02/");
      LoadContinuousSound("Player_SlideLow", "hero/");
      LoadContinuousSound("Alarm_Idle", "Machines/World_03/");
      LoadSound("Camera_On", "Machines/World_03/");
      LoadSound("Cannon_Shoot", "Machines/World_03/");
      LoadSound("CannonAmmo_Remove", "Machines/World_03/");
      LoadSound("Crosshair_Hide", "Machines/World_03/");
      LoadSound("Crosshair_Show", "Machines/World_03/");
      LoadContinuousSound("PlatformMove_Idle", "Machines/World_03/");
      LoadSound("RotatePlatform_Rotate", "Machines/World_03/");
      LoadSound("Teleport_In", "Machines/World_03/");
      LoadSound("Teleport_Out", "Machines/World_03/");
      LoadContinuousSound("Voltage_Idle", "Machines/World_03/");
      LoadSound("W3_Acid_In", "Machines/World_03/");
      LoadSound("W3_Button", "Machines/World_03/");
      LoadSound("W3_Compartment_In", "Machines/World_03/");
      LoadSound("W3_Compartment_Out", "Machines/World_03/");
      LoadSound("W3_Door", "Machines/World_03/");
      LoadSound("W3_Spike_In", "Machines/World_03/");
      LoadSound("W3_Spike_Out", "Machines/World_03/");
      LoadSound("W3_WallPlatform_In", "Machines/World_03/");
      LoadSound("W3_WallPlatform_Out", "Machines/World_03/");

      LoadSound("W4_AlienSnail_Shield", "Machines/World_04/");
      LoadContinuousSound("W4_Boss_Beam", "Machines/World_04/");
      LoadSound("W4_Boss_Hit", "Machines/World_04/");
      LoadSound("W4_Boss_Shoot", "Machines/World_04/");
      LoadSound("W4_Bubble_Remove", "Machines/World_04/");
      LoadSound("W4_BubblePlant_Active", "Machines/World_04/");
      LoadSound("W4_BubblePlatform_Hide", "Machines/World_04/");
      LoadSound("W4_BubblePlatform_Show", "Machines/World_04/");
      LoadSound("W4_EnemyPlatformJump", "Machines/World_04/");
      LoadSound("W4_Fruit_Eaten", "Machines/World_04/");
      LoadSound("W4_FruitMonster_See", "Machines/World_04/");
      LoadSound("W4_JumpEnemy_Jump", "Machines/World_04/");
      LoadSound("W4_JumpEnemy_Land", "Machines/World_04/");
      LoadSound("W4_KamikazeEnemy_Show", "Machines/World_04/");
      LoadSound("W4_MonsterBig_See", "Machines/World_04/");
      LoadSound("W4_TongueTrap_Hide","Machines/World_04/");
      LoadSound("W4_TongueTrap_Show","Machines/World_04/");
      LoadSound("W4_TopTrap_Remove", "Machines/World_04/");
      LoadSound("W4_TopTrap_Start", "Machines/World_04/");
      LoadSound("W4_Fruit_Remove","Machines/World_04/");
      LoadContinuousSound("W4_Platform_Move","Machines/World_04/");
    }

    /// <summary>
    /// Builds sound/ + dir + name and shortens it with FixPath when short folders are in use. For
    /// example, Enemy_Hit in Enemies/World_01/ becomes sound/e/w1/Enemy_Hit. Dictionary.Add throws
    /// if the same name is loaded twice.
    /// </summary>
    private void LoadSound(String name, String dir) {
      String path = "sound/" + dir + name;
      if(Get.UsingShortDirectoryNames){
        path = Get.FixPath(path);
      }
      SoundLibrary.Add(name, Content.Load<SoundEffect>(path));
    }

    /// <summary>
    /// A single SoundEffectInstance is created per name at load time, and every later use of that
    /// name goes through this one stored instance.
    /// </summary>
    private void LoadContinuousSound(String name, String dir) {
      String path = "sound/" + dir + name;
      if(Get.UsingShortDirectoryNames){
        path = Get.FixPath(path);
      }
      ContinuousSoundLibrary.Add(name, Content.Load<SoundEffect>(path).CreateInstance()); 
    }

    /// <summary>
    /// Drops any loaded level and builds the top-level menu, UIMenu(false), with the fade overlay
    /// hidden.
    /// </summary>
    public void CreateMenu() {
      Get.cleanMap();
      new UIMenu(false);
      gameScreenFadeInOut.Visible = false;
    }

    /// <summary>
    /// Same steps as CreateMenu, then sets GoToChallengeSelection on UIMenu.Get.
    /// </summary>
    public void CreateMenuGoToChallenges() {
      Get.cleanMap();
      new UIMenu(false);
      UIMenu.Get.GoToChallengeSelection = true;
      gameScreenFadeInOut.Visible = false;
    }

    /// <summary>
    /// Same steps as CreateMenu, then sets GoToArcadeSelection on UIMenu.Get.
    /// </summary>
    public void CreateMenuGoToArcades() {
      Get.cleanMap();
      new UIMenu(false);
      UIMenu.Get.GoToArcadeSelection = true;
      gameScreenFadeInOut.Visible = false;
    }

    /// <summary>
    /// Same steps as CreateMenu, then sets GoToChooseMode on UIMenu.Get.
    /// </summary>
    public void CreateMenuGoToChooseMode() {
      Get.cleanMap();
      new UIMenu(false);
      UIMenu.Get.GoToChooseMode = true;
      gameScreenFadeInOut.Visible = false;
    }

    /// <summary>
    /// particleManager is only created in LoadContent, so it is checked for null before its
    /// syncEvent is set.
    /// </summary>
    protected override void UnloadContent() {
      base.UnloadContent();
      if (particleManager != null) {
        particleManager.syncEvent.Set();
      }
    }

    /// <summary>
    /// Music is turned off here when the configuration disables it. The window title is chosen from
    /// the menu's language flags, falling through to the default text.
    /// </summary>
    protected override void StartGame() {
      base.StartGame();
      if(!Configuration.MusicEnabled){
        MusicModule.Get.MusicEnabled = false;
      }
      Window.Title = UIMenu.isCZ ? "Oozi: Dobrodružství na Zemi" : UIMenu.isRU ? "Oozi: Земное Приключение" : UIMenu.isTR ? "Oozi: Dünya Macerası" : "Oozi: Earth Adventure";
      Distorter distorter = GraphicsModule.Get.distortionComponent.Distorter = new OoziParticleManager.ParticleDistorter();
      distorter.Technique = DistortionComponent.DistortionTechnique.twirl;
      distorter.DistortionScale = 0.3f;
      distorter.DistortionBlur = false;
    }

    /// <summary>
    /// Initialised with the field, so it already exists when the constructor starts it.
    /// </summary>
    private Stopwatch frameStopwatch = new Stopwatch();
    private Vector2 poz = new Vector2(10, 10);
    private Vector2 space = new Vector2(0, 25);
    /// <summary>
    /// Each frame: service a pending load request, advance the time values, update the level, then
    /// the base components and the fade and loading screens, and finally exit if the parent process
    /// is gone.
    /// </summary>
    protected override void Update(GameTime gameTime) {
      GraphicsModule.Get.DistortionUsed = false;
      ParticleManager.PrepareParticlesForDrawing();
      // Handled before the level update, so a request raised in the previous frame is acted on
      // first.
      if (loadingRequested) {
        doLoadLevel();
      }
      if (!IsLoading && level == null) {
        playTime += AnimationUtil.timeUnit(gameTime);
      }
      // Debug switches that replace the frame time. SlowDown gives 1 ms per frame; SpeedUp gives
      // 1000 / 50 * 16 = 320 ms, which the level update below caps at 50 ms.
      if (Configuration.SlowDown) {
        gameTime = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(1));
      }
      if (Configuration.SpeedUp) {
        gameTime = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(1000d / 50d * 16));
      }
      this.gameTime = gameTime;
      timer.Start();
      if (!IsLoading && level != null && level.Enabled) {
        Profiler.start("Level.Update()");
        // A long frame is capped at 50 ms and marked as running slowly, so a stall does not turn
        // into one huge step for the level. Only the level gets the capped time; the components
        // below use the uncapped value.
        if (gameTime.ElapsedGameTime > TimeSpan.FromSeconds(0.05)) {
          gameTime = new GameTime(gameTime.TotalGameTime, TimeSpan.FromSeconds(0.05), true);
        }
        level.Update(gameTime);
        Profiler.end("Level.Update()");
      }

      base.Update(gameTime);
      updatePresence();
      CheckSignOut();
      if (gameScreenLoading.Enabled) {
        gameScreenLoading.Update(gameTime);
      }
      if (gameScreenFadeInOut.Enabled) {
        gameScreenFadeInOut.Update(gameTime);
      }
      timer.Stop();
      timer.Reset();
      // Exits when the parent process was dropped in the constructor or has ended.
      if (parentProcess == null || parentProcess.HasExited) {
        Exit();
      }
    }

    protected override void Draw(GameTime gameTime) {
      // Bloom settings are copied from Configuration every frame, so changes there show up on the
      // next draw.
      BloomComponent.BloomSettings settings = GraphicsModule.Get.GetBloomSettings();
      GraphicsModule.Get.BloomEnabled = Configuration.BloomEnabled;
      settings.BloomThreshold = Configuration.BloomThreshold;
      settings.BlurAmount = Configuration.BlurAmount;
      settings.BloomIntensity = Configuration.BloomIntensity;
      settings.BaseIntensity = Configuration.BaseIntensity;
      settings.BloomSaturation = Configuration.BloomSaturation;
      settings.BaseSaturation = Configuration.BaseSaturation;
      GraphicsModule.Get.IsLetterboxing = GameState.IsLetterboxing;
      try
      {
        // Draw order puts the level interface over the scene, then the fade and loading screens,
        // then particles, with the letterbox bars drawn last so they stay on top.
        base.Draw(gameTime);
        if (!IsLoading && level != null) {
          level.DrawInterface();
        }
        if (gameScreenFadeInOut.Visible) {
          gameScreenFadeInOut.Draw(gameTime);
        }
        if (gameScreenLoading.Visible) {
          gameScreenLoading.Draw(gameTime);
        }

        Get.particleManager.Draw(ParticleManager.PlayerStateAfterHead);
        GameScreenLoading.DrawLetterbox();
      }
      catch (InvalidOperationException)
      {
        // bloom randomly causes STUPID crashes - this is because of changing display mode
      }
    }

    protected string getWindowsTitle() {
      // The argument order differs from the placeholder order. {2} is the level name in brackets,
      // {1} is [PAUSE] when paused, and both volume slots are fixed at 1.0.
      return string.Format(" Oozi: Earth Adventure v{0} {2} {1} Fx vol[{3:f1}] Music vol[{4:f1}]",
        Configuration.VERSION,
        this.Paused ? "[PAUSE]" : "",
        level != null ? "[" + level.levelName + "]" : "",
        1f,
        1f);
    }

    /// <summary>
    /// Returning focus clears the window pause and restores full sound and music volume.
    /// </summary>
    protected override void OnActivated(Object sender, EventArgs args) {
      base.OnActivated(sender, args);
      this.pauseByWindow = false;
      SoundModule.Get.GameVolume = 1.0f;
      MusicModule.Get.GameMusicVolume = 1.0f;
    }

    /// <summary>
    /// Losing focus pauses through pauseByWindow and mutes sound and music; the user's own pause
    /// flag is left alone.
    /// </summary>
    protected override void OnDeactivated(Object sender, EventArgs args) {
      base.OnDeactivated(sender, args);
      this.pauseByWindow = true;
      SoundModule.Get.GameVolume = 0.0f;
      MusicModule.Get.GameMusicVolume = 0.0f;
    }

    public void togglePause() {
      pause = !pause;
    }

    /// <summary>
    /// Records a finished level in GameState. Story levels update the furthest level, best score
    /// and stars and unlock challenges and arcade slots. Challenge levels record completion and
    /// best score. Arcade levels record completion, best score and star bits. It only changes state
    /// and the level-complete screen; saving happens when a menu is rebuilt.
    /// </summary>
    public void LevelFinished() {
      const int numberOfLevelsPerWorld = 6;
      int challengeOffset = 0;
      if (level.isStoryLevel() && !IsArcade) {
        // With an offset of 0 the story slot equals the list index.
        int storyModeLevel = LevelIndex - challengeOffset;

        // Unlocks the next story level but never lowers the furthest one reached.
        Get.GameState.StoryModeLevel = Math.Max(Get.GameState.StoryModeLevel, storyModeLevel + 1);
        // Brings the furthest level in line with the demo route in loadNextLevel, 0 to 2 to 6:
        // reaching 1 becomes 2, and reaching 3 becomes 6.
        if (Get.IsDemo)
        {
          if (Get.GameState.StoryModeLevel == 1) {
            Get.GameState.StoryModeLevel = 2;
          }
          if (Get.GameState.StoryModeLevel == 3)
          {
            Get.GameState.StoryModeLevel = 6;
          }
        }
        // score still holds the total carried into this level, so the difference is this level's
        // own score, and it is kept only if it beats the stored best.
        Get.GameState.StoryModeScores[storyModeLevel] = Math.Max(level.player.score - score, Get.GameState.StoryModeScores[storyModeLevel]);

        Get.GameState.StoryStarsObtained[storyModeLevel] = Math.Max(level.secretStarsCollected, Get.GameState.StoryStarsObtained[storyModeLevel]);
        if (level.isStoryLevel()) {
          // Finishing a story level unlocks the challenge slot at its position in the world plus
          // 11 per world, and collecting all five stars unlocks the slot 6 further on. For
          // example, Level_0203 at index 8 (world index 1) unlocks 2 + 11 = 13, and with five
          // stars also 19.
          int worldIndex = levelIndex / numberOfLevelsPerWorld;
          bool newStoryUnlock = UnlockChallenge((LevelIndex - challengeOffset) % numberOfLevelsPerWorld + 11 * worldIndex);
          bool storyUnlock1 = false;
          if (level.secretStarsCollected == 5) {
            storyUnlock1 = UnlockChallenge((LevelIndex - challengeOffset) % numberOfLevelsPerWorld + numberOfLevelsPerWorld + 11 * worldIndex);
          }
          bool arcadeUnlocked = false;
          // The arcade count is the story position plus one, minus one per earlier world, and boss
          // levels never raise it. For example, finishing index 8 sets it to at least 8 + 1 - 1 =
          // 8.
          if (storyModeLevel + 1 - worldIndex > Get.GameState.ArcadeLevelsUnlocked && !level.isBossLevel()) {
            Get.GameState.ArcadeLevelsUnlocked = storyModeLevel + 1 - worldIndex;
            arcadeUnlocked = true;
          }
          level.levelCompleteScreen.showStoryUnlocks(newStoryUnlock, storyUnlock1, arcadeUnlocked);
          for (int i = 0; i < Level.Get.secretStarsCollected; i++) {
            level.levelCompleteScreen.ShowStar(i);
          }
        }
      }

      // The challenge slot was set in initializeNewLevel from the list position.
      if (level.isChallengeLevel()) {
        Get.GameState.ChallengesCompleted[level.challengeLevel] = true;
        if (level.player.score > Get.GameState.ChallengesScores[level.challengeLevel]) {
          Get.GameState.ChallengesScores[level.challengeLevel] = level.player.score;
        }
      }

      if (level.isArcadeLevel()) {
        // One slot is subtracted per earlier world, so the arcade slots skip each world's sixth
        // level. For example, index 8 gives 8 - 1 = 7, the slot of Arcade08, and index 12 gives
        // 10.
        int arcadeIndex = LevelIndex - challengeOffset;
        arcadeIndex -= arcadeIndex / numberOfLevelsPerWorld;
        Get.GameState.ArcadesCompleted[arcadeIndex] = true;
        if (level.player.score > Get.GameState.ArcadesScores[arcadeIndex])
        {
          Get.GameState.ArcadesScores[arcadeIndex] = level.player.score;
        }
        level.levelCompleteScreen.ResetStars();

        // The three score thresholds set bits 1, 2 and 4. OR-ing them in keeps stars earned in
        // earlier runs.
        if (level.player.score >= level.getLevelDefinition().requirement1)
        {
          Get.GameState.ArcadeStarsObtained[arcadeIndex] |= 1;
          level.levelCompleteScreen.ShowStar(0);
        }

        if (level.player.score >= level.getLevelDefinition().requirement2)
        {
          Get.GameState.ArcadeStarsObtained[arcadeIndex] |= 2;
          level.levelCompleteScreen.ShowStar(1);
        }

        if (level.player.score >= level.getLevelDefinition().requirement3)
        {
          Get.GameState.ArcadeStarsObtained[arcadeIndex] |= 4;
          level.levelCompleteScreen.ShowStar(2);
        }

        level.levelCompleteScreen.SetScore(level.player.score);
      }
    }


    /// <summary>
    /// Returns true only when this call newly unlocks the slot, which LevelFinished uses to show
    /// the unlock.
    /// </summary>
    public bool UnlockChallenge(int challengeIndex) {
      if (!Get.GameState.ChallengesUnlocked[challengeIndex]) {
        Get.GameState.ChallengesUnlocked[challengeIndex] = true;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Arcade and challenge levels return to their selection screens. Any other level goes to the
    /// mode choice in the demo and to the main menu otherwise.
    /// </summary>
    public void ReturnToAppropriateMenu() {
      ParticleManager.TerminateAll();
      if (level.isArcadeLevel()) {
        ReturnToArcades();
      } else if (level.isChallengeLevel()) {
        ReturnToChallenges();
      } else if (Get.IsDemo) {
        ReturnToChooseModeMenu();
      } else {
        ReturnToMainMenu();
      }
    }
    /// <summary>
    /// The save is skipped while the menu is in its quit-confirmation state.
    /// </summary>
    public void ReturnToMainMenu() {
      Get.Clear(new AfterClearedDelegate(Get.CreateMenu));
      if (!(UIMenu.Get.StateMachine.CurrentState is UIMenu.MenuStateMachineComponent.ConfirmQuitState)) {
        Get.GameState.StoreToSaveFile();
      }
    }
    public void ReturnToChallenges() {
      // Preselects the challenge slot just played in the rebuilt challenge menu.
      PreselectedLevel = level.challengeLevel;
      Get.Clear(new AfterClearedDelegate(Get.CreateMenuGoToChallenges));
      Get.GameState.StoreToSaveFile();
    }

    public void ReturnToChooseModeMenu() {
      Get.Clear(new AfterClearedDelegate(Get.CreateMenuGoToChooseMode));
      Get.GameState.StoreToSaveFile();
    }
    public void ReturnToArcades() {
      string firstLevelName = "Level_0101";
      // With Level_0101 at index 0 this is the story-list index of the level just played; for
      // example, Level_0201 gives 6.
      PreselectedLevel = LevelIndex - FindLevelIndex(firstLevelName);
      Get.Clear(new AfterClearedDelegate(Get.CreateMenuGoToArcades));
      Get.GameState.StoreToSaveFile();
    }

    public void updatePresence() {
    }

    private void CheckSignOut() {
    }

    public void RestartLevel() {
      if (!IsLoading) {
        level.resetLevel();
      }
    }

    /// <summary>
    /// Shares the game's services and the current resource root, which is the short folder c when
    /// that is in use.
    /// </summary>
    public ContentManager CreateContentManager() {
      return new ContentManager(Services, Configuration.RESOURCES);
    }

    /// <summary>
    /// Returns the position in displayModes of the first Color mode matching the size, or -1 when
    /// none matches.
    /// </summary>
    public int FindDisplayMode(int width, int height)
    {
      for (int i = 0; i < displayModes.Count; i++)
      {
        DisplayMode mode = displayModes[i];
        if (mode.Format == SurfaceFormat.Color && mode.Width == width && mode.Height == height)
        {
          return i;
        }
      }
      return -1;
    }

    /// <summary>
    /// Applies the stored screen size and fullscreen flag. The border is removed before
    /// ApplyChanges, and CheckBorderless sets the final style afterwards.
    /// </summary>
    public void ApplyDisplayMode()
    {
      graphics.PreferredBackBufferWidth = GameState.ScreenWidth;
      graphics.PreferredBackBufferHeight = GameState.ScreenHeight;
      Control control = Control.FromHandle(Window.Handle);
      Form form = control.FindForm();
      form.FormBorderStyle = FormBorderStyle.None;
      graphics.IsFullScreen = GameState.IsFullscreen;
      graphics.ApplyChanges();
      // The bloom and distortion render targets are rebuilt after the back buffer changes, then
      // the viewport size and both cameras are refreshed.
      GraphicsModule.Get.bloom.Dispose();
      GraphicsModule.Get.bloom.CreateRenderTargets();
      GraphicsModule.Get.distortionComponent.Dispose();
      GraphicsModule.Get.distortionComponent.CreateRenderTargets();
      GraphicsModule.Get.UpdateViewportSize();
      gameScreenCamera.Refresh();
      gameScreenLoading.camera.Refresh();
      CheckBorderless();
      IsMouseVisible = false;
      // Rebuilds the top-level menu, which also drops any loaded level.
      Get.CreateMenu();
    }

    /// <summary>
    /// The window is borderless only when windowed at exactly the desktop's current resolution; any
    /// other combination gets a Fixed3D border.
    /// </summary>
    public void CheckBorderless()
    {
      var resolutionIsGood = false;
      if (!graphics.IsFullScreen && GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width == GameState.ScreenWidth && GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height == GameState.ScreenHeight)
      {
        resolutionIsGood = true;
      }
      ToggleBorderless(resolutionIsGood);
    }

    public void ToggleBorderless(bool enabled)
    {
      var control = Control.FromHandle(Window.Handle);
      var form = control.FindForm();
      if (enabled)
      {
        form.FormBorderStyle = FormBorderStyle.None;
        // This check lets the constructor call this before GameState exists; in that case only the
        // border changes.
        if (GameState != null)
          MoveWindow(Window.Handle, 0, 0, GameState.ScreenWidth, GameState.ScreenHeight, true);
      }
      else
      {
        form.FormBorderStyle = FormBorderStyle.Fixed3D;
      }
    }

    /// <summary>
    /// Renames folders below path to their short forms, working bottom-up.
    /// </summary>
    private void FixDirectiories(string path)
    {
      IEnumerable<string> directories = Directory.EnumerateDirectories(path);
      foreach (string directory in directories)
      {
        string withoutPath = directory.Substring(directory.LastIndexOf("\\") + 1);
        string changed = withoutPath;
        // Children are renamed before their parent, because the paths enumerated for them are only
        // valid while the parent still has its old name.
        FixDirectiories(directory);
        for (int i = 0; i < replacedPatterns.Length; i++)
        {
          // The name is lowercased before every replacement, so only a replacement made by the
          // last pattern keeps its capitals. For example, World_01 becomes world_01 and then w1,
          // and LevelComplete ends as lc.
          changed = changed.ToLowerInvariant().Replace(replacedPatterns[i].ToLowerInvariant(), replacements[i]);
        }
        // The names are compared ignoring case, so a folder is moved only when a pattern actually
        // shortened its name, not when only its case differs.
        if (!withoutPath.EqualsNoCase(changed))
        {
          Directory.Move(directory, path + "\\" + changed);
          continue;
        }
      }
    }

    /// <summary>
    /// Rewrites only the part before the last separator; the file name is kept. For example,
    /// sound/Enemies/World_01/Enemy_Hit gives sound/e/w1/Enemy_Hit. The lowercasing matches
    /// FixDirectiories, so both produce the same folder names.
    /// </summary>
    public string FixPath(string path)
    {
      if (!UsingShortDirectoryNames)
      {
        return path;
      }
      for (int i = 0; i < replacedPatterns.Length; i++)
      {
        // Recomputed on each pass because earlier replacements shorten the path.
        var lastIndex = Math.Max(path.LastIndexOf('\\'), path.LastIndexOf('/'));
        // This is also true when the pattern is absent (IndexOf gives -1), which only lowercases
        // the folder part. A pattern whose first match lies in the file name is skipped, and a
        // path without a separator is returned unchanged.
        if (path.IndexOf(replacedPatterns[i], StringComparison.InvariantCultureIgnoreCase) < lastIndex)
        {
          path = path.Substring(0, lastIndex).ToLowerInvariant().Replace(replacedPatterns[i].ToLowerInvariant(), replacements[i]) + path.Substring(lastIndex);
        }
      }
      return path;
    }
  }
}
