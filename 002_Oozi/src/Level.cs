/*
 * Runs one playable map from loading to completion. Initialize creates the content manager and GUI
 * layers, and LoadContent builds everything else: it loads the map, turns its layers into an
 * ordered list of update and draw layers, wires up regions and checkpoints, builds the level UI
 * and starts a chain of screen callbacks that places the player. Each frame, Update ticks screens
 * and then, unless paused, the layers, clocks, camera, environment particles, timer and
 * per-challenge rules. Draw walks the same layer list and fits machine, player and particle passes
 * in between. The levelFailed and levelSucceeded flags decide which outcome wins, and
 * storeCheckpointState and restoreCheckpointState snapshot stars, enemies, machines and score so a
 * reset returns to the last checkpoint.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Oozi.Model;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using IndieEngine.Components.D2;
using IndieEngine;
using IndieEngine.Components;

namespace Oozi
{
    /// <summary>
    /// One instance drives the current map. Most collaborators reach it through Level.Get, so
    /// fields are public and are mutated from outside as well as from here.
    /// </summary>
    public class Level : Oozi.Model.ILevel, IndieEngine.GraphicsModule.Drawable2D
    {
        /// <summary>
        /// Resolves through TheGame each time, so static helpers and AddonProxy always act on
        /// whatever level TheGame holds at that moment.
        /// </summary>
        public static Level Get {  get { return TheGame.Get.level; } }
        private Cue music;
        /// <summary>
        /// Per-level content manager created in Initialize; LoadContent uses it for the map asset,
        /// while shared assets come from TheGame's managers.
        /// </summary>
        private ContentManager content;
        /// <summary>
        /// Set while the tutorial table or the level-complete screen is waiting to be dismissed,
        /// and cleared when they hide.
        /// </summary>
        public bool waitingForAnyKey = false;
        public TheGame Game;
        public string levelName;
        public Player player;
        /// <summary>
        /// Lets Update register this level with the graphics module exactly once, on the first
        /// frame rather than during loading.
        /// </summary>
        private bool addedToGraphicsModule = false;
        public bool Visible = false;
        public bool Enabled = false;
        public GraphicsDevice GraphicsDevice;
        public SpriteBatch spriteBatch;
        public BasicEffect basicEffect;
        public VertexDeclaration vertexDeclaration;
        public LevelScreenCamera levelScreenCamera;
        public GameScreenCamera gameScreenCamera;
        public LevelLayerBackground backgroundLayer;
        public TileManager tileManager;
        public CollisionManager collisionManager;
        /// <summary>
        /// Order matters: it is both the update order and the draw order. Draw casts every entry to
        /// LevelLayerAbstract, so only such layers may be added.
        /// </summary>
        public List<DrawableGameComponent> layers = new List<DrawableGameComponent>();
        /// <summary>
        /// Updated every frame even while the game is paused, and drawn by DrawInterface when
        /// visible.
        /// </summary>
        public List<DrawableGameComponent> screens = new List<DrawableGameComponent>();
        public SpriteFont defaultFont;      
        /// <summary>
        /// Object definitions keyed by definitionId, filled from the "objects" asset in LoadContent
        /// and read by loadDefinition.
        /// </summary>
        private Dictionary<int, ObjectDefinition> objectsDefinition;
        public Dictionary<string, BackgroundDefinition> backgrounds;
        private Dictionary<string, AnimationDefinition> skeletons = new Dictionary<string, AnimationDefinition>();
        /// <summary>
        /// The checkpoint that respawns and resets return to. It starts as GetInitialCheckpoint and
        /// is moved by checkpoint machines and MoveToNextCheckpoint.
        /// </summary>
        public MachineCheckPoint activedCheckPoint;
        /// <summary>
        /// -1 means no tutorial is available. Update clears it at the start of every frame, so a
        /// region or machine must set it again each frame for the tutorial key to work.
        /// </summary>
        public int tutorialIndex = -1;
        public LevelLayerTutorialMarker tutorialMarker;
        public LevelLayerActionButtonMarker actionButtonMarker;
        public LevelLayerEnemy enemyLayer;
        public LevelLayerMachine machineLayer;
        LevelLayerMachineRegion machineRegionLayer;
        Enemy boss = null; // for boss level only
        /// <summary>
        /// Looked up by id parsed from region scripts in handleRegion, and by findTrigger.
        /// </summary>
        public Dictionary<int, ITrigger> triggers = new Dictionary<int, ITrigger>();
        /// <summary>
        /// Filled through addSwitch; ids must be unique because Dictionary.Add rejects duplicates.
        /// </summary>
        public Dictionary<int, ISwitch> switchers = new Dictionary<int, ISwitch>();
        /// <summary>
        /// Objects that Update ticks with the frame's timeUnit on each unpaused frame, after the
        /// play clocks have advanced.
        /// </summary>
        public List<IUpdate> loop = new List<IUpdate>();
        public int dynamicObjectCount = 0;
        /// <summary>
        /// Checkpoints in registration order; MoveToNextCheckpoint cycles through them by position
        /// in this list.
        /// </summary>
        private List<MachineCheckPoint> checkpontsList = new List<MachineCheckPoint>();
        public LevelScreenPlayerInterface playerInterfaceGuiLayer;
        LevelScreenTutorialTable tutorialTableGuiLayer;
        public LevelScreenLevelComplete levelCompleteScreen;
        LevelScreenLevelStart levelStartGuiLayer;
        LevelScreenRespawn respawnGuiLayer;
        LevelScreenInGameHelp inGameHelpGuiLayer;
        /// <summary>
        /// Recreated in LoadContent with a capacity equal to the star and enemy counts.
        /// </summary>
        private Dictionary<Star, int> starsCollectedAtLastCheckpoint = new Dictionary<Star, int>();
        private Dictionary<Enemy, int> enemiesDeadAtLastCheckpoint = new Dictionary<Enemy, int>();
        /// <summary>
        /// -1 marks a non-challenge level; otherwise it indexes GameState.ChallengeStarsObtained in
        /// ChallengeGoalCompleted.
        /// </summary>
        public int challengeLevel = -1;
        /// <summary>
        /// Score and secret-star counts captured by storeCheckpointState and put back by
        /// restoreCheckpointState.
        /// </summary>
        public int scoreAtLastCheckpoint = 0;
        public int secretStarsAtLastCheckpoint = 0;
        public int secretStarsCollected = 0;
        public LevelLayerStar layerStar;
        /// <summary>
        /// Derived from the background name in LoadContent; any name that matches no world rule
        /// leaves it at 1.
        /// </summary>
        public int WorldNumber { get; private set; } // as in ep01 = 1, ep02 = 2
        /// <summary>
        /// Per-frame counters, zeroed at the start of each unpaused Update and shown in the debug
        /// overlay.
        /// </summary>
        private int updatedAnimationsPerFrame;
        private int loadedAnimationsPerFrame;
        private int loadedDefinitionsPerFrame;
        private int sampledAnimationsPerFrame;
        /// <summary>
        /// Forces the second non-tile layer pass on the very first Update, the same way a respawn
        /// does.
        /// </summary>
        private bool isFirstUpdate = true;
        private int goalsCompleted = 0; // used for challenge levels; counting how many challenges have been completed
        public int starsCollected = 0;
        /// <summary>
        /// Arcade countdown. It is refilled from a checkpoint's extraTime on respawn and when a
        /// checkpoint is reached, and reset to 30 by clearCheckpointState.
        /// </summary>
        private float arcadeTimeLeft = 30f;
        /// <summary>
        /// The three lists share one index per checkpoint entry. LoadContent adds the first entry
        /// with deaths at -1, so the first placement in movePlayerToLastCheckpoint brings it to 0.
        /// </summary>
        public List<int> checkpointDeaths = new List<int>();
        public List<float> checkpointTimes = new List<float>();
        public List<int> checkpointScores = new List<int>();
        private LevelDefinition levelDefinition;
        public bool levelFailed = false;
        public bool levelSucceeded = false;
        /// <summary>
        /// Particle effect names read from environmental.conf, keyed by originalLevelName and by
        /// originalLevelName plus ".BG"; null means no effect.
        /// </summary>
        private string environmentalParticleEffect = null;
        private string environmentalBGParticleEffect = null;
        public OoziParticleManager ParticleManager { get { return TheGame.Get.ParticleManager; } }
        /// <summary>
        /// Index in layers of the OBJ_Neutrals layer, found during Draw; particle pass 2 is drawn
        /// right after that index.
        /// </summary>
        int lastNeutralLayer = 0;
        public D2GameScreenElement interfaceAddon;
        /// <summary>
        /// Offset applied to every water tile layer in ProcessWater. The water surface sits at
        /// waterStart plus its Y, so lowering Y raises the water.
        /// </summary>
        Vector3 waterOffset;
        /// <summary>
        /// Seconds of play, advanced in Update only while the level is running and the player is
        /// alive; challenge rules and the timer compare it with timeLimit.
        /// </summary>
        public float playingTime = 0;
        public GameObject levelUI;
        public D2OoziTimer uiTimer;
        public D2OoziInterfaceItem additionalUI;
        public LevelFailedStateMachine levelFailedMachine;
        /// <summary>
        /// Used for the environmental lookup, boss interface choice and boss search. It must be set
        /// before LoadContent, because a null key makes Dictionary.ContainsKey throw.
        /// </summary>
        public String originalLevelName;
        /// <summary>
        /// Frame step computed in Update; ProcessWater and the clocks use the same value for the
        /// frame.
        /// </summary>
        public float timeUnit;
        /// <summary>
        /// UI drawable registered by BuildUI. Each draw pushes the level's interfaceAddon, which is
        /// only created for world 2, through PreUpdate and PostUpdate and draws it at zero offset,
        /// so the addon renders in the UI pass.
        /// </summary>
        public class AddonProxy : D2Component
        {
            public AddonProxy(GameObject gameObject)
                : base(gameObject, true)
            {
            }
            public override void Draw(Microsoft.Xna.Framework.Vector2 screenOffset)
            {
                base.Draw(screenOffset);
                if (Level.Get.interfaceAddon != null)
                {
                    Level.Get.interfaceAddon.yScale = 1;
                    Level.Get.interfaceAddon.PreUpdate();
                    Level.Get.interfaceAddon.PostUpdate();
                    Level.Get.interfaceAddon.Draw(Microsoft.Xna.Framework.Vector2.Zero);
                }
            }
        }
        /// <summary>
        /// Only stores the game and map name and leaves the level hidden and disabled; Initialize
        /// and then LoadContent must follow, and startLevelShowLevel later enables it.
        /// </summary>
        public Level(TheGame game, String levelName)
        {
            this.Game = game;
            this.levelName = levelName;
            Enabled = false;
            Visible = false;
        }

        /// <summary>
        /// Must run before LoadContent, which loads the map through the content manager made here
        /// and relies on these GUI layers existing.
        /// </summary>
        public void Initialize()
        {
            content = TheGame.Get.CreateContentManager();
            playerInterfaceGuiLayer = new LevelScreenPlayerInterface(this);
            tutorialTableGuiLayer = new LevelScreenTutorialTable(this);
            levelStartGuiLayer = new LevelScreenLevelStart(this);
            respawnGuiLayer = new LevelScreenRespawn(this);
            inGameHelpGuiLayer = new LevelScreenInGameHelp(this);
            DebugComponent.Get.DevelopmentText = "";
            DebugComponent.Get.IsHidden = true;
        }
        
        /// <summary>
        /// Order inside this method is load-bearing: definitions and UI first, then the map, player
        /// and camera, then layers from the map, then region initialization and content, then
        /// machine regions, then checkpoint bookkeeping and the start-screen chain.
        /// </summary>
        public void LoadContent()
        {
            GraphicsDevice = TheGame.Get.GraphicsDevice;
            spriteBatch = new SpriteBatch(TheGame.Get.GraphicsDevice);
            basicEffect = Game.Services.GetService(typeof(BasicEffect)) as BasicEffect;
            gameScreenCamera = Game.Services.GetService(typeof(GameScreenCamera)) as GameScreenCamera;
            vertexDeclaration = Game.Services.GetService(typeof(VertexDeclaration)) as VertexDeclaration;
            // Object definitions and fonts come from the game-wide content manager; tiles come
            // from the world content manager, and the widescreen flag picks between the two
            // background tables.
            objectsDefinition = TheGame.Get.Content.Load<Dictionary<int, ObjectDefinition>>("objects");
            backgrounds = TheGame.Get.Content.Load<Dictionary<string, BackgroundDefinition>>(TheGame.Get.IsWideScreen ? "background" : "background_43");
            defaultFont = TheGame.Get.Content.Load<SpriteFont>("fonts/font");
            tileManager = TheGame.Get.WorldContent.Load<TileManager>("tiles");
            tileManager.init(TheGame.Get.WorldContent, this);
            // Built before the map loads; it only needs levelName, originalLevelName and the
            // game's level index.
            BuildUI();
            levelDefinition = content.Load<LevelDefinition>("maps/" + levelName);
            collisionManager = new CollisionManager(this);
            // The player and camera exist before the layer loop because the player itself is
            // inserted into layers there.
            player = new Player(this);
            levelScreenCamera = new LevelScreenCamera(this);
            foreach (DrawableGameComponent comp in screens)
            {
                comp.Initialize();
            }

            // The background goes in first so it draws first, and Draw triggers particle pass 0
            // right after it.
            backgroundLayer = new LevelLayerBackground(this);
            layers.Add(backgroundLayer);
            // Each map layer goes to the first matching branch, using exact type checks and
            // lower-cased name matches tried in order: player, enemies, points, machines, then any
            // other object layer as neutral. A disabled flag makes a branch fail, so a disabled
            // enemies layer continues down the chain and can become a neutral layer, while a
            // disabled tile layer is dropped.
            foreach (Model.ILayer l in levelDefinition.layers)
            {
                if (l.GetType() == typeof(Model.Layer<Model.Tile>) && !Configuration.LAYER_TILE_DISABLE)
                {
                    layers.Add(new LevelLayerTile(this, (Model.Layer<Model.Tile>)l));
                }
                else if (l.GetType() == typeof(Model.Layer<Model.ModelGameObject>) && l.getName().ToLower().Contains("player"))
                {
                    // The tutorial marker is inserted just before the player, so it updates and
                    // draws immediately before the player.
                    tutorialMarker = new LevelLayerTutorialMarker(this);
                    layers.Add(tutorialMarker);
                    layers.Add(player);
                }
                else if (l.GetType() == typeof(Model.Layer<Model.ModelGameObject>) && l.getName().ToLower().Contains("enemies") && !Configuration.LAYER_ENEMY_DISABLE)
                {
                    enemyLayer = new LevelLayerEnemy(this, (Model.Layer<Model.ModelGameObject>)l);
                    layers.Add(enemyLayer);
                }
                else if (l.GetType() == typeof(Model.Layer<Model.ModelGameObject>) && l.getName().ToLower().Contains("points") && !Configuration.LAYER_POINTS_DISABLE)
                {
                    layerStar = new LevelLayerStar(this, (Model.Layer<Model.ModelGameObject>)l);
                    layers.Add(layerStar);
                }
                else if (l.GetType() == typeof(Model.Layer<Model.ModelGameObject>) && l.getName().ToLower().Contains("machines"))
                {
                    machineLayer = new LevelLayerMachine(this, (Model.Layer<Model.ModelGameObject>)l);
                    layers.Add(machineLayer);
                }
                else if (l.GetType() == typeof(Model.Layer<Model.ModelGameObject>) && !Configuration.LAYER_OTHERS_DISABLE)
                {
                    layers.Add(new LevelLayerNeutral(this, (Model.Layer<Model.ModelGameObject>)l));
                }
            }
            // Appended after every map layer, so it updates and draws after them.
            actionButtonMarker = new LevelLayerActionButtonMarker(this);
            layers.Add(actionButtonMarker);
            
            // For example, a background named WORLD_03_BG02 becomes WORLD_03 and gives 3. World 2
            // needs an exact match, while worlds 3 and 4 only need the name to contain the tag.
            WorldNumber = 1;
            if (getWorldName().Equals("WORLD_02"))
            {
                WorldNumber = 2;
            }
            if (getWorldName().Contains("WORLD_03"))
            {
                WorldNumber = 3;
            }
            if (getWorldName().Contains("WORLD_04"))
            {
                WorldNumber = 4;
            }

            // Each line of the file maps a level name to a particle effect name, parsed by
            // loadParametersFromFile.
            Dictionary<string, string> d = loadParametersFromFile(TheGame.Get.FixPath("Content/environmental.conf"));
            if (d.ContainsKey(originalLevelName))
            {
                environmentalParticleEffect = d[originalLevelName];
            }
            if (d.ContainsKey(originalLevelName + ".BG"))
            {
                environmentalBGParticleEffect = d[originalLevelName + ".BG"];
            }
            // Debug layers are appended last so they draw over everything else.
            if (Configuration.DEVELOPMENT_MODE)
            {
                layers.Add(new DebugLayerCollision(this));
                layers.Add(new DebugLayerGrid(this));
                layers.Add(new DebudLayerStatistics(this));
                layers.Add(new DebugLayerSimpleObject(this));
            }
            
            // Every layer, including the player, is initialized only after the full list is built.
            foreach (DrawableGameComponent comp in layers)
            {
                comp.Initialize();
            }
            // Reads machineLayer, so it must run after the machine layer has been added and
            // initialized.
            activedCheckPoint = GetInitialCheckpoint();
            // Regions go through two complete passes: Initalize on collision then region items,
            // and only then LoadContent on both. This way every region is initialized before any
            // of them loads content.
            foreach (IRegion reg in levelDefinition.collisionLayer.items)
            {                
                if (reg is IInitialize)
                {
                    ((IInitialize)reg).Initalize(this);
                }
            }
            foreach (IRegion reg in levelDefinition.regionLayer.items)
            {
                if (reg is IInitialize)
                {
                    ((IInitialize)reg).Initalize(this);
                }
            }
          
            foreach (IRegion reg in levelDefinition.collisionLayer.items)
            {
                if (reg is ILoadContent)
                {
                    ((ILoadContent)reg).LoadContent(this);
                }
            }
            foreach (IRegion reg in levelDefinition.regionLayer.items)
            {
                if (reg is ILoadContent)
                {
                    ((ILoadContent)reg).LoadContent(this);
                }
            }

            // Spawn regions are collected first so that each one can be given the full set when
            // looking for neighbours.
            List<RegionSpawnObject> l2 = new List<RegionSpawnObject>();
            foreach (IRegion reg in levelDefinition.regionLayer.items)
            {
                if (reg is RegionSpawnObject)
                {
                    l2.Add((RegionSpawnObject) reg);
                }
            }
            foreach (RegionSpawnObject r in l2)
            {
                r.FindNeighbors(l2);
            }
            // The machine regions load after the regions: a ground region adds itself to the
            // collision layer, which the loops above walk.
            machineRegionLayer = new LevelLayerMachineRegion(this, levelDefinition.machineLayer);
            // Initialized here directly, because the layer loop above has already run.
            machineRegionLayer.Initialize();
            layers.Add(machineRegionLayer);

            // A map with no time limit gets 300.
            if (levelDefinition.timeLimit == 0)
            {
                levelDefinition.timeLimit = 300;
            }
            // Scaled to the viewport against a 1280x720 base, so a 1920x1080 viewport gives a
            // scale of 1.5 on both axes; it is also moved down by the letterbox height.
            if (WorldNumber == 2)
            {
                interfaceAddon = new D2GameScreenElement(null, new GameScreenElement("skel/GUI/Xbox_Interface_Addon_Ep02_01/Xbox_Interface_Addon_Ep02_01_Idle"));
                interfaceAddon.Position += new Vector2(0, TheGame.Get.LetterboxingHeight);
                interfaceAddon.ScaleOverride = new Vector2(GraphicsModule.Get.ViewportSize.X / 1280.0f, GraphicsModule.Get.ViewportSize.Y / 720.0f);
            }
            // Dereferences layerStar and enemyLayer, so the map needs points and enemies layers
            // that were not disabled.
            starsCollectedAtLastCheckpoint = new Dictionary<Star, int>(layerStar.stars.Count);
            enemiesDeadAtLastCheckpoint = new Dictionary<Enemy,int>(enemyLayer.enemies.Count);
            // Opens the first checkpoint entry with deaths at -1, zero time and the score carried
            // in from the game.
            checkpointDeaths.Add(-1);
            checkpointTimes.Add(0);
            checkpointScores.Add(TheGame.Get.score);
            startSession();
            // The player starts at the active checkpoint. The camera zoom starts 250 below that
            // checkpoint's zoom (a zoom of 1000 starts at 750) before the respawn camera target is
            // set.
            player.world = activedCheckPoint.spawnPoint;
            player.direction = activedCheckPoint.direction;
            levelScreenCamera.setZoom(activedCheckPoint.cameraZoom - 250);
            levelScreenCamera.setPlayerRespawnCamera(activedCheckPoint.cameraZoom, activedCheckPoint.offsetY);
            // Hands over to the loading screen; the rest of the start sequence runs through
            // callbacks.
            startLevel();
            // Only this level keeps a boss reference. It is used by MoveToNextCheckpoint and by
            // Draw for background drawing.
            if (originalLevelName.Equals("Level_0206"))
            {
                foreach (Enemy e in enemyLayer.enemies)
                {
                    if (e is EnemyBoss02)
                    {
                        boss = e; // assumes there's only 1 boss in this level
                    }
                }
            }
            if (levelName.Equals("Ep04_BONUS_01") || 
                levelName.Equals("Ep04_BONUS_05") ||
                levelName.Equals("Ep01_BONUS_03"))
            {
                // The generator is created and not stored; what it does follows from its own
                // constructor.
                new MachineStarGenerator(new ModelGameObject());
            }
            if (TheGame.Get.ReportingEnabled)
            {
                Reporting.Report("started level " + levelName);
            }
        }

        /// <summary>
        /// Creates the UI root object and registers the addon proxy. The countdown timer exists
        /// only on timed levels, additionalUI gets a star or skull counter for listed levels, and
        /// on boss levels it is then replaced by the boss interface.
        /// </summary>
        private void BuildUI()
        {
            levelUI = new GameObject();
            GraphicsModule.Get.AddDrawableUI2D(new AddonProxy(levelUI));
            levelCompleteScreen = new LevelScreenLevelComplete(levelUI);
            if (isTimedLevel())
            {
                uiTimer = new D2OoziTimer(levelUI);
            }
            if (levelName.Equals("Ch_Level_01"))
            {
                additionalUI = new D2OoziInterfaceItem(levelUI, "Small_Star");
            }
            if (levelName.Equals("Ch_Level_02"))
            {
                additionalUI = new D2OoziInterfaceItem(levelUI, "Small_Star");
            }
            if (levelName.Equals("Ch_Level_04"))
            {
                additionalUI = new D2OoziInterfaceItem(levelUI, "Small_Skull");
            }
            if (levelName.Equals("Ep01_Ch_06"))
            {
                additionalUI = new D2OoziInterfaceItem(levelUI, "Small_Star");
            }
            if (levelName.Equals("Ep01_BONUS_02"))
            {
                additionalUI = new D2OoziInterfaceItem(levelUI, "Small_Star");
            }
            if (levelName.Equals("Ep01_BONUS_03"))
            {
                additionalUI = new D2OoziInterfaceItem(levelUI, "Small_Star");
            }
            if (levelName.Equals("Ch_Level_10"))
            {
                additionalUI = new D2OoziInterfaceItem(levelUI, "Small_Star");
            }
            if (levelName.Equals("Ch_Level_11"))
            {
                additionalUI = new D2OoziInterfaceItem(levelUI, "Small_Skull");
            }
            if (levelName.Equals("Ch_Level_13"))
            {
                additionalUI = new D2OoziInterfaceItem(levelUI, "Small_Star");
            }
            if (levelName.Equals("Ep02_BONUS_01"))
            {
                additionalUI = new D2OoziInterfaceItem(levelUI, "Small_Star");
            }
            if (levelName.Equals("Ep02_BONUS_02"))
            {
                additionalUI = new D2OoziInterfaceItem(levelUI, "Small_Skull");
            }
            if (levelName.Equals("Ep02_BONUS_04"))
            {
                additionalUI = new D2OoziInterfaceItem(levelUI, "Small_Skull");
            }
            if (levelName.Equals("Ep03_Ch_03"))
            {
                additionalUI = new D2OoziInterfaceItem(levelUI, "Small_Star");
            }
            if (levelName.Equals("Ep03_BonusCh_01"))
            {
                additionalUI = new D2OoziInterfaceItem(levelUI, "Small_Star");
            }
            if (levelName.Equals("Ep03_BonusCh_03"))
            {
                additionalUI = new D2OoziInterfaceItem(levelUI, "Small_Skull");
            }
            if (levelName.Equals("Ep04_TrialCh_01"))
            {
                additionalUI = new D2OoziInterfaceItem(levelUI, "Small_Star");
            }
            if (levelName.Equals("Ep04_Ch_01"))
            {
                additionalUI = new D2OoziInterfaceItem(levelUI, "Small_Star");
            }
            if (levelName.Equals("Ep04_BONUS_01"))
            {
                additionalUI = new D2OoziInterfaceItem(levelUI, "Small_Star");
            }
            if (levelName.Equals("Ep04_BONUS_02"))
            {
                additionalUI = new D2OoziInterfaceItem(levelUI, "Small_Star");
            }
            if (levelName.Equals("Ep04_BONUS_05"))
            {
                additionalUI = new D2OoziInterfaceItem(levelUI, "Small_Star");
            }
            // The 45-unit downward shift applies only to the counter icons; the boss interface is
            // assigned afterwards and is not shifted.
            if (additionalUI != null)
            {
                additionalUI.Root.Position += new Vector2(0, 45);
            }
            // Boss interface chosen by originalLevelName, with every boss level other than the
            // first three falling through to Boss_Interface_04.
            if (isBossLevel())
            {
                additionalUI = new D2BossInterface(levelUI,
                    (originalLevelName.Equals("Level_0106")) ? "skel/Gui/Boss_Interface_01/Boss_Interface_01" :
                        (originalLevelName.Equals("Level_0206")) ? "skel/Gui/Boss_Interface_02/Boss_Interface_02" :
                            (originalLevelName.Equals("Level_0306")) ? "skel/Gui/Boss_Interface_03/Boss_Interface_03" :
                                "skel/Gui/Boss_Interface_04/Boss_Interface_04");
            }
            levelFailedMachine = new LevelFailedStateMachine(levelUI);
        }

        public TextureInfo loadTextureInfo(String path)
        {
            return TheGame.Get.WorldContent.Load<TextureInfo>(path);
        }

        /// <summary>
        /// Unlike the other loaders, this one first runs the path through FixPath.
        /// </summary>
        public Texture2D loadTexture(String path)
        {
            path = TheGame.Get.FixPath(path);
            return TheGame.Get.WorldContent.Load<Texture2D>(path);
        }

        public SoundEffect loadSound(String path)
        {
            return TheGame.Get.WorldContent.Load<SoundEffect>(path);
        }
        public AnimationDefinition loadAnimation(String animationPath)
        {
            return AnimationUtil.loadAnimation(TheGame.Get.WorldContent , animationPath);
        }
        /// <summary>
        /// A region that is itself a trigger handles itself first. Each TRIGGER id in its script is
        /// then parsed and dispatched through triggers; the first id with no registered trigger
        /// raises KeyNotFoundException, which is caught and ends processing of any ids after it.
        /// </summary>
        public void handleRegion(IRegion region)
        {
            String[] actions = Utils.findAction(region.script, ScriptCommands.TRIGGER);
            if (region is ITrigger)
            {
                ((ITrigger)region).handleRegionTrigger(region);
            }
            try
            {
                foreach (String triggerIndex in actions)
                {
                    triggers[int.Parse(triggerIndex)].handleRegionTrigger(region);
                }
            }
            catch (KeyNotFoundException)
            {
            }
        }
        /// <summary>
        /// Sets tutorialIndex from the region script even when no marker is given. Only the first
        /// MARKER argument is used, as an index into the map's marker list.
        /// </summary>
        public void showTutorialMarker(IRegion region)
        {
            tutorialIndex = ScriptCommands.findTutorialMessage(region.script);
            String[] actions = Utils.findAction(region.script, ScriptCommands.MARKER);
            if (actions != null)
            {
                tutorialMarker.show(getMarkerPosition(actions[0]));
            }
        }
        /// <summary>
        /// Only applies when the player can read tutorials; otherwise tutorialIndex keeps its
        /// value.
        /// </summary>
        public void showTutorialMarker(int tutorialIndex, Vector3 position)
        {
	        if(player.CanReadTutorial())
	        {
		        this.tutorialIndex = tutorialIndex;
		        tutorialMarker.show(position);
	        }	
        }
        public Vector3 getMarkerPosition(String id)
        {
            return levelDefinition.markers[int.Parse(id)];
        }
        /// <summary>
        /// Only flags the region dead; resetLevelRefresh clears the flag and resets it.
        /// </summary>
        public void removeRegion(IRegion region)
        {
            region.dead = true;
        }
        public void RegisterCheckpoint(MachineCheckPoint checkpoint)
        {
            checkpontsList.Add(checkpoint);
        }
        /// <summary>
        /// Outside boss levels, it advances to the checkpoint after the active one and wraps
        /// around: with 3 checkpoints and the active one at index 2, the index becomes 3, equals
        /// Count, and goes back to 0. An active checkpoint missing from the list gives IndexOf -1
        /// and lands on 0. The player then respawns there. On boss levels it kills boss 02 instead.
        /// </summary>
        public void MoveToNextCheckpoint()
        {
            if (!isBossLevel())
            {
                int currentCheckpointIndex = checkpontsList.IndexOf(activedCheckPoint);
                currentCheckpointIndex++;
                if (currentCheckpointIndex == checkpontsList.Count)
                {
                    currentCheckpointIndex = 0;   
                }
                checkpontsList[currentCheckpointIndex].handleRegionTrigger(player);
                movePlayerToLastCheckpoint(player.initSpawn);
            }
            else
            {
                if (boss != null && boss is EnemyBoss02)
                {
                    ((EnemyBoss02)boss).die();
                }
            }
        }

        /// <summary>
        /// Screens always update, even while paused. Then non-tile layers, clocks, the loop list,
        /// camera, tile layers, environment particles, timer and challenge logic, and screen
        /// distortion follow in that order.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // Cleared every frame so the tutorial prompt is only available while something keeps
            // setting it.
            tutorialIndex = -1;
            // Registration with the graphics module waits for the first Update so the level draws
            // only once it is running.
            if (!addedToGraphicsModule)
            {
                GraphicsModule.Get.AddDrawableGame2D(this);
                addedToGraphicsModule = true;
            }
            
            Profiler.start("Level.Update");
            Profiler.start("Level.Update.UpdateScreens");
            foreach (DrawableGameComponent screen in screens)
            {
                if (screen.Enabled)
                {
                    screen.Update(gameTime);
                }
            }
            Profiler.end("Level.Update.UpdateScreens");

            // While paused only the screens run; layers, clocks and challenge logic freeze.
            if (Game.Paused)
            {
                Profiler.end("Level.Update");
                return;
            }

            updatedAnimationsPerFrame = 0;
            loadedAnimationsPerFrame = 0;
            loadedDefinitionsPerFrame = 0;
            sampledAnimationsPerFrame = 0;
            Profiler.start("Level.Layers.Update");
            // Cleared before the pass so only a respawn signalled during this frame triggers the
            // extra pass below.
            levelScreenCamera.WasRespawnedThisFrame = false;
            UpdateLayers(gameTime, false);
            if (levelScreenCamera.WasRespawnedThisFrame || isFirstUpdate)
            {
                UpdateLayers(gameTime, false); // fix for enemies flying up when respawned
            }
            Profiler.end("Level.Layers.Update");
            Profiler.start("Level.Update.UpdateLoop");
            timeUnit = AnimationUtil.timeUnit(gameTime);
            // Both clocks stop once the level is complete, succeeded or failed, or while the
            // player is dead.
            if (!isLevelComplete() && !levelSucceeded && !levelFailed && !player.dead)
            {
                playingTime += timeUnit;
                arcadeTimeLeft -= timeUnit;
            }
            foreach (IUpdate updatable in loop)
            {
                updatable.Update(gameTime, timeUnit);
            }
            Profiler.end("Level.Update.UpdateLoop");
            Profiler.start("Level.LevelScreenCameraUpdate");
            // The camera moves after the object layers and the loop list, and before tile layers
            // get their own pass for the frame.
            levelScreenCamera.Update(gameTime);
	        Profiler.end("Level.LevelScreenCameraUpdate");
            Profiler.start("Level.Layers.Update2");
            UpdateLayers(gameTime, true);
	        Profiler.end("Level.Layers.Update2");
            
            Profiler.start("Level.TutorialTable");
            // The tutorial table opens only when the player is on the ground, a tutorial was made
            // available this frame, the table is not already showing, and the tutorial action is
            // pressed.
            if (player.isOnGround() && isTutorialTableReady() && !isTutorialTablePresented() && IndieEngine.InputModule.Get.MainController.getBool(TheGame.ActionTutorial))
            {
                showTutorialTable();
            }
            Profiler.end("Level.TutorialTable");

            Profiler.start("Level.Update.Environmental");
            if (environmentalParticleEffect != null)
            {
                // Spawns eight particles per frame, normally at a random X along the top edge of
                // the view. While the player moves sideways, each has about a one-third chance to
                // spawn instead up to 50 units beyond the leading side at a random height: with a
                // view from X 0 to 1920 and an extra of 20, that is 1940 moving right or -20
                // moving left.
                if (environmentalParticleEffect.Equals("environmental02"))
                {
                    for (int i = 0; i < 8; ++i)
                    {
                        Vector3 pos1 = levelScreenCamera.getViewStart();
                        Vector3 pos2 = levelScreenCamera.getViewEnd();
                        Vector3 posL = new Vector3(pos1.X + (pos2.X - pos1.X) * IndieEngine.Extensions.randomFloat(IndieEngine.CommonTools.Random), pos1.Y, 0);
                        if (player.velocity.X != 0 && IndieEngine.Extensions.randomFloat(IndieEngine.CommonTools.Random) < 0.33f)
                        {
                            float randomExtraX = IndieEngine.Extensions.randomFloat(IndieEngine.CommonTools.Random) * 50;
                            posL = new Vector3(pos2.X + randomExtraX, pos1.Y + (pos2.Y - pos1.Y) * IndieEngine.Extensions.randomFloat(IndieEngine.CommonTools.Random), 0);
                            if (player.velocity.X < 0)
                            {
                                posL.X = pos1.X - randomExtraX;
                            }
                        }
                        TheGame.Get.ParticleManager.TriggerParticle(environmentalParticleEffect, posL);
                    }
                }
                else
                {
                    // Other effects spawn ahead of the player by 1.5 times the horizontal
                    // velocity; a velocity of 200 puts them 300 units ahead.
                    Vector3 spawnPos = TheGame.Get.level.player.world + new Vector3(TheGame.Get.level.player.velocity.X, 0, 0) * 1.5f;
                    TheGame.Get.ParticleManager.TriggerParticle(environmentalParticleEffect, spawnPos);
                }
            }
            if (environmentalBGParticleEffect != null)
            {
                Vector3 spawnPos = TheGame.Get.level.player.world + new Vector3(TheGame.Get.level.player.velocity.X, 0, 0) * 1.5f;
                TheGame.Get.ParticleManager.TriggerParticle(environmentalBGParticleEffect, spawnPos);
            }
            Profiler.end("Level.Update.Environmental");

            
            Profiler.start("Level.Update.Logic");
            // Time left is the limit minus play time, or the arcade countdown in arcade mode. A
            // limit of 300 after 120.4 seconds shows 179. Running below zero fails the level
            // except in survival challenges, which decide their outcome in updateChallenge; an
            // arcade failure also sends the next start back to the first checkpoint.
            if (isTimedLevel())
            {
                float timeLeft = levelDefinition.timeLimit - playingTime;
                if (isArcadeLevel())
                {
                    timeLeft = arcadeTimeLeft;
                }
                uiTimer.SetTime((int)timeLeft);
                if (!levelFailed && !levelSucceeded && (timeLeft < 0) && !IsSurvivalChallenge())
                {
                    showLevelFailed();
                    if (isArcadeLevel())
                    {
                        activedCheckPoint = GetInitialCheckpoint();
                    }
                }
            }
            if (isBossLevel() && player.die)
            {
                showLevelFailed();
            }
            // Arcade star icons light up as the score passes each of the map's three requirements.
            if (isArcadeLevel())
            {
                playerInterfaceGuiLayer.setStarVisible(0, player.score >= levelDefinition.requirement1);
                playerInterfaceGuiLayer.setStarVisible(1, player.score >= levelDefinition.requirement2);
                playerInterfaceGuiLayer.setStarVisible(2, player.score >= levelDefinition.requirement3);
            }
            if (isChallengeLevel())
            {
	            updateChallenge();
            }
            Profiler.end("Level.Update.Logic");
            // The distortion phase advances 3 per time unit and wraps at two pi. The strength
            // follows remaining oxygen: 30 gives 0, 15 gives 0.5 and 0 gives 1, after clamping to
            // 0 to 1.
            DistortionComponent.distortionTime += timeUnit * 3.0f;
            if (DistortionComponent.distortionTime > MathHelper.TwoPi)
            {
	            DistortionComponent.distortionTime -= MathHelper.TwoPi;
            }
            DistortionComponent.screenOffset = levelScreenCamera.getCameraPosition().X * 0.013f;
            DistortionComponent.timeFactor = 1.0f - player.oxygenLeft / 30f;
            DistortionComponent.timeFactor = MathHelper.Clamp(DistortionComponent.timeFactor, 0, 1);
            if (DistortionComponent.timeFactor > 0)
            {
	            GraphicsModule.Get.DistortionUsed = true;
            }
            isFirstUpdate = false;
            Profiler.end("Level.Update");
        }

        /// <summary>
        /// With tilesLayer true only tile layers update, with false every other layer does;
        /// disabled layers are skipped. Count is read on each step, so a layer appended during the
        /// pass is also updated in it.
        /// </summary>
        private void UpdateLayers(GameTime gameTime, bool tilesLayer)
        {
            for (int i = 0; i < layers.Count; ++i)
            {
	            DrawableGameComponent layer = layers[i];
	            if (layer.Enabled)
	            {
                    if (tilesLayer)
                    {
                        if (layer is LevelLayerTile)
                        {
                            layer.Update(gameTime);
                        }
                    }
                    else if (!(layer is LevelLayerTile))
                    {
                        layer.Update(gameTime);
                    }

	            }
            }
        }

        /// <summary>
        /// Once either outcome is set this does nothing, so many rules may call it on the same
        /// frame. The first call freezes the player and clears the music set.
        /// </summary>
        private void showLevelFailed()
        {
	        if (!levelFailed && !levelSucceeded)
            {
		        levelFailed = true;
                levelFailedMachine.LevelFailed();
                player.DisableInput = true;
                player.DisableMovement = true;
		        MusicModule.Get.SetCurrentSet("");
	        }
        }

        #region Challenges
        /// <summary>
        /// Runs every frame on challenge levels; each branch matches a level name and compares
        /// counters with a goal. showLevelComplete and showLevelFailed are both guarded by the
        /// outcome flags, so once one outcome lands, later calls are ignored. The survival pattern
        /// waits for timeLimit and then compares stars with max: in Ch_Level_02, 24 of 25 stars at
        /// the limit fails.
        /// </summary>
        private void updateChallenge()
        {
	        if(levelName.Equals("Ch_Level_01"))
	        {
                additionalUI.SetXOutOfY(starsCollected, layerStar.stars.Count);
		        if(starsCollected == layerStar.stars.Count)
		        {
                    showLevelComplete();
		        }
	        }
            if (levelName.Equals("Ch_Level_02"))
	        {
		        int max = 25;
                additionalUI.SetXOutOfY(starsCollected, max);
		        if (playingTime >= levelDefinition.timeLimit)
		        {
                    if (starsCollected >= max)
                    {
                        showLevelComplete();
                    }
			        else
			        {
                        showLevelFailed();
			        }
		        }
	        }
	        if(levelName.Equals("Ch_Level_04"))
	        {
		        int deaded = deadEnemiesCount();
                additionalUI.SetXOutOfY(deaded, enemyLayer.enemies.Count);
		        if(deaded == enemyLayer.enemies.Count)
		        {
                    showLevelComplete();
		        }
	        }
	        // Ends at the time limit; spawn regions are switched off once an outcome exists or
	        // while the player is dead.
	        if(levelName.Equals("Ch_Level_05"))
	        {
		        if(playingTime >= levelDefinition.timeLimit)
		        {
                    showLevelComplete();
		        }
		        foreach (IUpdate updatable in loop)
                {
			        if(updatable is RegionSpawnObject)
			        {
				        ((RegionSpawnObject)updatable).IsDisabled = isCompleted() || player.dead;
			        }
                }
	        }
	        if (levelName.Equals("Ep01_Ch_06"))
	        {
                additionalUI.SetXOutOfY(starsCollected, layerStar.stars.Count);
		        if(starsCollected >= layerStar.stars.Count)
		        {
			        showLevelComplete();
		        }
	        }
	        if(levelName.Equals("Ep01_BONUS_02"))
	        {
                additionalUI.SetXOutOfY(starsCollected, layerStar.stars.Count);
		        if(starsCollected >= layerStar.stars.Count)
		        {
			        showLevelComplete();
		        }
	        }
	        if(levelName.Equals("Ep01_BONUS_03"))
	        {
		        // Once play time passes 0.1, movement held by EnableMovementWhenOnGround is
		        // released. Clearing the flag makes this happen only once.
		        if(playingTime > 0.1f && player.EnableMovementWhenOnGround)
		        {
			        player.EnableMovementWhenOnGround = false;
			        player.DisableMovement = false;
		        }
                int max = 30;
                additionalUI.SetXOutOfY(starsCollected, max);
		        if (playingTime >= levelDefinition.timeLimit)
		        {
			        if(starsCollected >= max)
			        {
				        showLevelComplete();
			        }
			        else
			        {
				        showLevelFailed();
			        }
		        }
	        }
	        // Runs for every challenge level; ProcessWater itself filters by level name.
	        ProcessWater();
	        if(levelName.Equals("Ch_Level_09"))
	        {
                if (deadEnemiesCount() > 0)
		        {
			        showLevelFailed();
		        }
	        }
	        if(levelName.Equals("Ch_Level_10"))
	        {
		        int max = 30;
                additionalUI.SetXOutOfY(starsCollected, max);
		        if (playingTime >= levelDefinition.timeLimit)
		        {
			        if(starsCollected >= max)
			        {
                        showLevelComplete();
			        }
			        else
			        {
                        showLevelFailed();
			        }
		        }
	        }
	        if(levelName.Equals("Ch_Level_11"))
	        {
		        int max = 35;
                int deaded = deadEnemiesCount();
		        additionalUI.SetXOutOfY(deaded, max);
		        if(deaded >= max)
		        {
			        showLevelComplete();
		        }
	        }
	        if(levelName.Equals("Ch_Level_13"))
	        {
                additionalUI.SetXOutOfY(starsCollected, layerStar.stars.Count);
		        if(starsCollected == layerStar.stars.Count)
		        {
                    showLevelComplete();
		        }
	        }
	        if(levelName.Equals("Ch_Level_14") && starsCollected > 0)
	        {
                showLevelFailed();
	        }
	        if(levelName.Equals("Ch_Level_15") && playingTime >= levelDefinition.timeLimit)
	        {
		        showLevelComplete();
	        }
	        if(levelName.Equals("Ep02_BONUS_01"))
	        {
                additionalUI.SetXOutOfY(starsCollected, layerStar.stars.Count);
		        if(starsCollected == layerStar.stars.Count)
		        {
                    showLevelComplete();
		        }
	        }
	        if(levelName.Equals("Ep02_BONUS_02"))
	        {
		        int deaded = deadEnemiesCount();
                additionalUI.SetXOutOfY(deaded, 30);
		        if(AllEnemiesDead())
		        {
                    showLevelComplete();
		        }
	        }
	        if(levelName.Equals("Ep02_BONUS_04"))
	        {
		        int deaded = deadEnemiesCount();
                additionalUI.SetXOutOfY(deaded, 18);
		        if(AllEnemiesDead())
		        {
                    showLevelComplete();
		        }
	        }
	        if(levelName.Equals("Ep03_Ch_03"))
	        {
                additionalUI.SetXOutOfY(starsCollected, layerStar.stars.Count);
		        if(starsCollected == layerStar.stars.Count)
		        {
		            showLevelComplete();
		        }
	        }
	        // While play time is exactly 0 and the level has not failed, machines 0 to 2 are reset
	        // every frame. The cast needs layers[17] to be a LevelLayerNeutral, an index that
	        // counts the entries LoadContent added before the map layers. The player is
	        // electrocuted once their Y exceeds machine 0's Y by more than 130.
	        if(levelName.Equals("Ep03_Ch_04"))
	        {
		        if(playingTime == 0 && levelFailed == false)
		        {
			        machineLayer.map[0].reset();
			        machineLayer.map[1].reset();
			        machineLayer.map[2].reset();
		        }
		        LevelLayerNeutral l = (LevelLayerNeutral)layers[17];
		        l.drawAll = true;
		        l.drawOffset = new Vector3(0, machineLayer.map[0].world.Y - 19600, 0);
		        if(player.world.Y > machineLayer.map[0].world.Y + 130)
		        {
			        player.enterElectricity(null);
		        }
	        }
	        if(levelName.Equals("Ep03_Ch_05"))
	        {
		        // Because && binds tighter than ||, this fails on any jump, and on a bounce or
		        // jump force only while the player is unprotected.
		        if((player.forceBounce > 0 || player.forceJump > 0) && !player.isProtected() || player.isJumping())
		        {
			        showLevelFailed();
		        }
	        }
	        if(levelName.Equals("Ep03_BonusCh_01"))
	        {
		        int max = 30;
                additionalUI.SetXOutOfY(starsCollected, max);
		        if (playingTime >= levelDefinition.timeLimit)
		        {
			        if(starsCollected >= max)
			        {
			            showLevelComplete();
			        }
			        else
			        {
			            showLevelFailed();
			        }
		        }
	        }
	        if (levelName.Equals("Ep03_BonusCh_02") && playingTime >= levelDefinition.timeLimit)
	        {
		        showLevelComplete();
	        }
	        if(levelName.Equals("Ep03_BonusCh_03"))
	        {
		        int deaded = deadEnemiesCount();
                additionalUI.SetXOutOfY(deaded, 45);
		        if(deaded == 45)
		        {
		            showLevelComplete();
		        }
	        }
	        // Doors are made to update even off screen, and any door still closed after more than
	        // 3 time units of animation fails the level.
	        if(levelName.Equals("Ep03_BonusCh_05"))
	        {
		        foreach(Machine m in machineLayer.machines)
		        {
			        if(m is MachineDoor)
			        {
				        MachineDoor d = (MachineDoor)m;
				        d.UpdateAlways = true;
				        if(!d.IsOpen() && d.animationTime > 3)
				        {
					        showLevelFailed();
				        }
			        }
		        }
	        }
	        if(levelName.Equals("Ep04_TrialCh_01"))
	        {
                additionalUI.SetXOutOfY(starsCollected, layerStar.stars.Count);
		        if(starsCollected == layerStar.stars.Count)
		        {
                    showLevelComplete();
		        }
	        }
	        if(levelName.Equals("Ep04_Ch_01"))
	        {
                additionalUI.SetXOutOfY(starsCollected, layerStar.stars.Count);
		        if(starsCollected == layerStar.stars.Count)
		        {
		            showLevelComplete();
		        }
	        }
	        // Completes as soon as any eating machine reports it has been fed.
	        if(levelName.Equals("Ep04_Ch_04"))
	        {
		        foreach(Machine m in machineLayer.machines)
		        {
			        if(m is MachineEat && ((MachineEat)m).IsFed())
			        {
			            showLevelComplete();
			        }
		        }
	        }
	        if(levelName.Equals("Ep04_BONUS_01"))
	        {
		        int max = 30;
                additionalUI.SetXOutOfY(starsCollected, max);
		        if (playingTime >= levelDefinition.timeLimit)
		        {
			        if(starsCollected >= max)
			        {
			            showLevelComplete();
			        }
			        else
			        {
			            showLevelFailed();
			        }
		        }
	        }
	        if(levelName.Equals("Ep04_BONUS_02"))
	        {
		        if(playingTime > 0.1f && player.EnableMovementWhenOnGround)
		        {
			        player.EnableMovementWhenOnGround = false;
			        player.DisableMovement = false;
		        }
		        int max = 30;
                additionalUI.SetXOutOfY(starsCollected, max);
		        if (playingTime >= levelDefinition.timeLimit)
		        {
			        if(starsCollected >= max)
			        {
			            showLevelComplete();
			        }
			        else
			        {
			            showLevelFailed();
			        }
		        }
	        }
	        // The player fails by standing on the ground without a moving platform this frame or
	        // the previous one, and wins by lasting until timeLimit.
	        if(levelName.Equals("Ep04_BONUS_03"))
	        {
		        if(playingTime > 0.1f && player.EnableMovementWhenOnGround)
		        {
			        player.EnableMovementWhenOnGround = false;
			        player.DisableMovement = false;
		        }
		        if(!player.dead && player.isOnGround() && player.prevMovingPlatform == null && player.movingPlatform == null)
		        {
			        showLevelFailed();
		        }
		        if (playingTime >= levelDefinition.timeLimit)
		        {
		            showLevelComplete();
		        }
	        }
	        if(levelName.Equals("Ep04_BONUS_05"))
	        {
                int max = 30;
                additionalUI.SetXOutOfY(starsCollected, max);
		        if (playingTime >= levelDefinition.timeLimit)
		        {
			        if(starsCollected >= max)
			        {
                        showLevelComplete();
			        }
			        else
			        {
                        showLevelFailed();
			        }
		        }
	        }
        }

        /// <summary>
        /// Applies only to five water levels, each with a start height, delay and rise factor.
        /// After the delay the water rises each frame by timeUnit times the configured speed times
        /// the factor. If the player climbs more than shouldBeAt above the surface, the surface
        /// jumps to shouldBeAt below the player, but no higher than the camera's in-game screen
        /// end. With waterStart 29100, offset -100, player Y 28000 and shouldBeAt 850: 28000 is
        /// less than 28150, so the surface moves to 28850 and the offset becomes -250, provided the
        /// screen end is above 28850.
        /// </summary>
        private void ProcessWater()
        {
            if (levelName.Equals("Ch_Level_06") ||
                levelName.Equals("Ch_Level_13") ||
                levelName.Equals("Ep02_BONUS_05") ||
                levelName.Equals("Ep03_TrialCh_01") ||
                levelName.Equals("Ep03_Ch_01"))
            {
                int waterStart = 29100;
                if (levelName.Equals("Ch_Level_13"))
                {
                    waterStart = 9800;
                }
                if (levelName.Equals("Ep02_BONUS_05"))
                {
                    waterStart = 12700;
                }
                if (levelName.Equals("Ep03_TrialCh_01"))
                {
                    waterStart = 11800;
                }
                if (levelName.Equals("Ep03_Ch_01"))
                {
                    waterStart = 16900;
                }
                float waterStartTime = 0;
                if (levelName.Equals("Ep02_BONUS_05") || levelName.Equals("Ep03_TrialCh_01") || levelName.Equals("Ch_Level_06"))
                {
                    waterStartTime = 1.5f;
                }
                if (levelName.Equals("Ep03_Ch_01"))
                {
                    waterStartTime = 4.5f;
                }
                float waterRisingSpeedFactor = 1;
                if (levelName.Equals("Ch_Level_13"))
                {
                    waterRisingSpeedFactor = 0.67f;
                }
                if (levelName.Equals("Ep02_BONUS_05"))
                {
                    waterRisingSpeedFactor = (1.0f / 0.8f);
                }
                if (levelName.Equals("Ep03_TrialCh_01"))
                {
                    waterRisingSpeedFactor = (1.0f / 0.8f);
                }
                if (levelName.Equals("Ep03_Ch_01"))
                {
                    waterRisingSpeedFactor = 1;
                }
                // The water only rises while the level is undecided; once an outcome exists it
                // stays where it is.
                if (playingTime > waterStartTime && !levelFailed && !levelSucceeded)
                {
                    waterOffset.Y += timeUnit * Configuration.CHALLENGE_WATER_RISING_SPEED * -1 * waterRisingSpeedFactor;
                }

                int shouldBeAt = 850;
                if (levelName.Equals("Ep02_BONUS_05"))
                {
                    shouldBeAt = 1000;
                }
                // On non-widescreen displays the water is kept another 100 units farther from the
                // player.
                if (!TheGame.Get.IsWideScreen)
                {
                    shouldBeAt += 100;
                }
                
                if(player.world.Y < (waterStart + waterOffset.Y - shouldBeAt))
                {
                    waterOffset.Y = MathHelper.Min(waterOffset.Y, MathHelper.Max(-(waterStart - player.world.Y) + shouldBeAt, Get.levelScreenCamera._screenEndInGame.Y - waterStart));
                }
                // Any player position past the water surface in Y counts as entering the water,
                // every frame.
                if (player.world.Y > waterStart + waterOffset.Y)
                {
                    player.EnterWater();
                }
                // Every water tile layer gets the same offset, so all water surfaces move
                // together.
                foreach (DrawableGameComponent layer in layers)
                {
                    if (layer is LevelLayerTile)
                    {
                        LevelLayerTile ltile = (LevelLayerTile)layer;
                        if (ltile.IsWaterLayer())
                        {
                            ltile.TilesOffset = waterOffset;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts only eliminated enemies flagged as real enemies; immortal ones are counted if
        /// eliminated.
        /// </summary>
        private int deadEnemiesCount()
        {
	        int count = 0;
	        foreach(Enemy e in enemyLayer.enemies)
	        {
		        if(e.IsEliminated() && e.isReallyEnemy)
		        {
			        count++;
		        }
	        }
	        return count;
        }

        /// <summary>
        /// Ignores immortal and non-real enemies, so a level whose remaining enemies are all
        /// immortal counts as cleared.
        /// </summary>
        private bool AllEnemiesDead()
        {
	        foreach(Enemy e in enemyLayer.enemies)
	        {
		        if(e.IsEliminated() == false && e.isImmortal == false && e.isReallyEnemy == true)
		        {
			        return false;
		        }
	        }
	        return true;
        }
        #endregion

        /// <summary>
        /// The screen offset is ignored; the level draws with its own camera using the game's
        /// current time.
        /// </summary>
        public virtual void Draw(Vector2 screenOffset)
        {
            Draw(TheGame.Get.gameTime);
        }

        /// <summary>
        /// Walks layers in update order. The machine layer's late pass draws before the player and
        /// its latest pass after, while the player's early draw runs before the machine layer.
        /// Particle pass 0 follows the background, pass 2 follows lastNeutralLayer, and pass 1
        /// follows the boss drawn on the arena background. lastNeutralLayer keeps its value between
        /// frames and starts at 0.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            for (int i = 0; i < layers.Count; ++i)
            {
	            LevelLayerAbstract layer = (LevelLayerAbstract)layers[i];
                if (layer is Player)
                {
                    machineLayer.LateDrawLayer();
                }
                if (layer is LevelLayerMachine)
                {
                    player.EarlyDraw();
                }
		        if (layer.Visible)
		        {
			        layer.Draw(gameTime);
		        }
                if (layer is Player)
                {
                    machineLayer.LatestDrawLayer();
                }
                if (layer is LevelLayerNeutral && ((LevelLayerNeutral)layer).name.Equals("OBJ_Neutrals"))
                {
                    lastNeutralLayer = i;
                }
                if (i == lastNeutralLayer)
                {
                    ParticleManager.Draw(2);
                }
                if (layer is LevelLayerBackground)
                {
                    ParticleManager.Draw(0);
                }
                if (layer.name.Equals("OBJ_ArenaBack"))
                {
                    // The boss is normally hidden from its own layer. Here drawing is switched on
                    // for one call so it appears behind the arena while it is on the background.
                    if (boss != null && originalLevelName.Equals("Level_0206"))
                    {
                        EnemyBoss02 b = (EnemyBoss02)boss;
                        if (b.IsOnBackground)
                        {
                            b.DrawEnabled = true;
                            enemyLayer.drawAnimation(b);
                            b.DrawEnabled = false;
                            ParticleManager.Draw(1);
                        }
                    }
                }
            }
            // Pass 6 draws after all layers. On four levels, spike walls are then drawn again on
            // top of everything.
            TheGame.Get.ParticleManager.Draw(6);
            if (levelName.Equals("Ch_Level_12") ||
                levelName.Equals("Ep02_BONUS_03") ||
                levelName.Equals("Ep04_Ch_05") ||
                levelName.Equals("Ep04_BONUS_04"))
            {
                foreach (Machine m in machineLayer.machines)
                {
                    if (m is MachineSpikeWall)
                    {
                        machineLayer.DrawMachine(m);
                    }
                }
            }
        }

        /// <summary>
        /// With DEBUG_SHOW_INFO on, debug text is drawn starting 100 units down. Exceptions while
        /// drawing it are swallowed so End still runs. The frame figure is 1000 divided by elapsed
        /// milliseconds, so 16 ms shows 62.50, and 0 ms divides a float by zero instead of
        /// throwing.
        /// </summary>
        public void DrawInterface()
        {
            int add = 100;
            if (Configuration.DEBUG_SHOW_INFO)
            {
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                try
                {
                    spriteBatch.DrawString(defaultFont, String.Format("frames:{0:f2}s ftime:{1:f4} rftime:{2:f4}", 1000f / TheGame.Get.gameTime.ElapsedGameTime.Milliseconds, TheGame.Get.gameTime.ElapsedGameTime.Milliseconds / 1000f, TheGame.Get.gameTime.ElapsedGameTime.Milliseconds / 1000f), new Vector2(15, (float)add + 15), Color.White);
                    spriteBatch.DrawString(defaultFont, String.Format("gracz:X:{0:f2} Y{1:f2} gracz-srodek:X:{2:f2} Y{3:f2}", player.world.X, player.world.Y, player.world.X + player.collisionBox.center.X, player.world.Y + player.collisionBox.center.Y), new Vector2(15, (float)add + 35), Color.White);
                    spriteBatch.DrawString(defaultFont, String.Format("lewyGornyRog:X:{0:f0} Y{1:f0} prawyDolnyRog:X:{2:f0} Y{3:f0} size({4:f0},{5:f0})", levelScreenCamera.getViewStart().X, levelScreenCamera.getViewStart().Y, levelScreenCamera.getViewEnd().X, levelScreenCamera.getViewEnd().Y, levelScreenCamera.getPlayerView().X, levelScreenCamera.getPlayerView().Y), new Vector2(15, (float)add + 55), Color.White);
                    spriteBatch.DrawString(defaultFont, String.Format("pozycja gracza na ekranie:X:{0:f2} Y{1:f2} AL/AS/AU/DL = {2}/{3}/{4}/{5} ", levelScreenCamera.getPlayerPositionOnScreen().X, levelScreenCamera.getPlayerPositionOnScreen().Y, loadedAnimationsPerFrame, sampledAnimationsPerFrame, updatedAnimationsPerFrame, loadedDefinitionsPerFrame), new Vector2(15, (float)add + 75), Color.White);
                    spriteBatch.DrawString(defaultFont, String.Format("Zdrowie {0}", player.health), new Vector2(15, (float)add + 100), Color.White);
                }
                catch (Exception )
                {
                }
                spriteBatch.End();
            }
            foreach (DrawableGameComponent screen in screens)
            {
                if (screen.Visible)
                {
                    screen.Draw(TheGame.Get.gameTime);
                }
            }
        }

        #region GUI

        /// <summary>
        /// Requires a tutorial index from this frame. It pauses the game and waits for a key until
        /// hideTutorialTable runs.
        /// </summary>
        public void showTutorialTable()
        {
	        if (isTutorialTableReady())
	        {
		        tutorialTableGuiLayer.show(tutorialIndex);
		        Game.pause = true;
		        Game.level.waitingForAnyKey = true;
		        Level.playSound("GUI_Popup_Show");
	        }
        }
        public void hideTutorialTable()
        {
	        if(isTutorialTablePresented())
	        {
		        tutorialTableGuiLayer.hide();
		        Game.level.waitingForAnyKey = false;
	        }
        }
        public bool isTutorialTableReady()
        {
            return tutorialIndex > -1;
        }

        public bool isTutorialTablePresented()
        {
            return tutorialTableGuiLayer.isPresented();
        }
        public void showPlayerInterface()
        {
            playerInterfaceGuiLayer.showPlayerInterface();
        }
        public void hidePlayerInterface()
        {
            playerInterfaceGuiLayer.hidePlayerInterface();
        }
        public void removeHealthUnit()
        {
            playerInterfaceGuiLayer.removeHealthUnit();
        }

        /// <summary>
        /// Skipped for hardcore story play. Otherwise health is raised to at least 20, so 10
        /// becomes 20, and easy story play grants a third heart and sets health to 30.
        /// </summary>
        public void refreshHealthUnit()
        {
            if(!Get.isStoryLevel() || !TheGame.Get.GameState.IsHardcore)
            {
	            playerInterfaceGuiLayer.refreshPlayerHearts();
	            if (player.health < 20)
	            {
		            player.health = 20;
	            }
	            if (TheGame.Get.GameState.IsEasy && Get.isStoryLevel())
	            {
		            playerInterfaceGuiLayer.refreshThirdHeart();
		            player.health = 30;
	            }
            }
        }
        public void showGameHelp(int index)
        {
            inGameHelpGuiLayer.show(index);
        }
        #endregion

        /// <summary>
        /// First step of the start chain: loading finished, then startLevelShowLevel, the fade, the
        /// start screen, the respawn screen and finally startLevelShowPlayer. The game is held
        /// paused until the loading callback runs.
        /// </summary>
        private void startLevel()
        {
            Game.gameScreenLoading.loadingFinished(startLevelShowLevel);
			TheGame.Get.IsPaused = true; // hack
			player.score = 0;
        }
        /// <summary>
        /// Enables and shows the level and lifts the pause set in startLevel before fading in.
        /// </summary>
        private void startLevelShowLevel()
        {
            this.Enabled = true;
            this.Visible = true;
			TheGame.Get.IsPaused = false; // hack
            playSound("LevelStart");
            Game.gameScreenFadeInOut.hide(startLevelShowLevelStartScreen);
        }

        /// <summary>
        /// On boss levels the chain ends here, so the start and respawn screens are skipped and
        /// startLevelShowPlayer is not reached this way.
        /// </summary>
        private void startLevelShowLevelStartScreen()
        {
	        if(!isBossLevel())
	        {
		        levelStartGuiLayer.show(startLevelShowRespawnScreen);
	        }
        }
        private void startLevelShowRespawnScreen()
        {
	        if(!isBossLevel())
	        {
		        respawnGuiLayer.show(startLevelShowPlayer);
	        }
        }
        /// <summary>
        /// Places the player (bringing the first checkpoint's deaths to 0), starts music and takes
        /// the first checkpoint snapshot.
        /// </summary>
        public void startLevelShowPlayer()
        {
	        movePlayerToLastCheckpoint(player.initSpawn);
	        playMusic();
            storeCheckpointState();
        }
        #region Reset

        /// <summary>
        /// Ignored after success. It tears down the running attempt by hiding UI, marking the
        /// player dead, stopping music and zeroing stars, then fades out and continues in
        /// resetLevelRefresh. Challenge levels also restart the clock and score, and Ch_Level_02
        /// marks all its stars dead.
        /// </summary>
        public void resetLevel()
        {
            if (levelSucceeded)
            {
                return;
            }
            UIMenu.Get.CanEnterMenu = false;
	        if(isChallengeLevel())
	        {
		        playingTime = 0;
		        if(levelName.Equals("Ch_Level_02"))
		        {
			        foreach(Star s in layerStar.stars)
			        {
				        s.dead = true;
			        }
		        }
	        }
            if (isTimedLevel())
            {
	            uiTimer.Hide();
            }
            if (isChallengeLevel())
            {
                player.score = 0;
            }
            if (additionalUI != null)
            {
                additionalUI.Hide();
            }
            hidePlayerInterface();
            player.dead = true;
            player.die = false;
            levelFailedMachine.GoToInactive();
            stopMusic();
            starsCollected = 0;
            Game.gameScreenFadeInOut.show(resetLevelRefresh);
        }

        /// <summary>
        /// Any value other than -1 makes this a challenge level.
        /// </summary>
        public bool isChallengeLevel()
        {
            return challengeLevel != -1;
        }

        public bool isArcadeLevel()
        {
	        return TheGame.Get.IsArcade;
        }

        /// <summary>
        /// Story means neither arcade nor challenge.
        /// </summary>
        public bool isStoryLevel()
	    {
		    return !isArcadeLevel() && !isChallengeLevel();
	    }

        /// <summary>
        /// Timed means arcade, or a challenge level not in the exclusion list below; only timed
        /// levels create uiTimer in BuildUI.
        /// </summary>
        private bool isTimedLevel()
        {
            return ((isChallengeLevel() && !(
	        levelName.Equals("Ch_Level_06") || 
	        levelName.Equals("Ch_Level_12") || 
	        levelName.Equals("Ch_Level_13") || 
	        levelName.Equals("Ep02_BONUS_03") || 
	        levelName.Equals("Ep02_BONUS_05") || 
	        levelName.Equals("Ep03_TrialCh_01") || 
	        levelName.Equals("Ep03_Ch_01") || 
	        levelName.Equals("Ep03_Ch_04") || 
	        levelName.Equals("Ep04_Ch_05") || 
	        levelName.Equals("Ep04_BONUS_03") || 
	        levelName.Equals("Ep04_BONUS_04"))) ||
            isArcadeLevel());
        }

	    /// <summary>
	    /// Clears both outcome flags and lowers the water. Two levels start with the water 100
	    /// units further down, giving a surface at waterStart plus 100.
	    /// </summary>
	    private void startSession()
	    {
            waterOffset = Vector3.Zero;
		    levelFailed = false;
		    levelSucceeded = false;
            if (levelName.Equals("Ep02_BONUS_05"))
            {
                waterOffset = new Vector3(0, 100, 0);
            }
            if (levelName.Equals("Ch_Level_13"))
            {
                waterOffset = new Vector3(0, 100, 0);
            }
	    }
	    /// <summary>
	    /// Revives and resets every region, then enemies, machines and stars. Only Ch_Level_05
	    /// resets its spawn regions. The checkpoint snapshot is restored after the star and enemy
	    /// resets, so anything dead at the checkpoint stays dead. The next-action callback runs
	    /// inside movePlayerToLastCheckpoint, so music and the fade start before startSession
	    /// clears the outcome flags.
	    /// </summary>
	    private void resetLevelRefresh()
        {
            foreach (Region r in levelDefinition.regionLayer.items)
            {
                r.dead = false;
                r.reset();
            }
            foreach (IRegion r in levelDefinition.collisionLayer.items)
            {
                if (r is Region)
                {
                    Region r2 = (Region)r;
                    r2.dead = false;
                    r2.reset();
                }
            }
	        enemyLayer.reset();
	        machineLayer.reset();
	        foreach(IUpdate u in loop)
	        {
		        if(u is RegionSpawnObject && isChallengeLevel() && levelName.Equals("Ch_Level_05"))
		        {
			        ((RegionSpawnObject)u).reset();
		        }
            }
            layerStar.reset();
            restoreCheckpointState();
            ParticleManager.Update(6f, false, 2);
            levelScreenCamera.setZoom(activedCheckPoint.cameraZoom - 250);
            movePlayerToLastCheckpoint(resetLevelShowScreen);
		    startSession();
		    DistortionComponent.timeFactor = 0;
		    // Thirty seconds of oxygen matches the divisor in Update, so distortion restarts at
		    // zero strength.
		    player.oxygenLeft = 30f;
        }

        private void resetLevelShowScreen()
        {
            playMusic();
            Game.gameScreenFadeInOut.hide(resetLevelShowRespawnScreen);
        }
        /// <summary>
        /// Boss levels skip the respawn screen; otherwise it ends by calling the player's
        /// initSpawn.
        /// </summary>
        private void resetLevelShowRespawnScreen()
        {
	        if(!isBossLevel())
	        {
		        respawnGuiLayer.show(player.initSpawn);
	        }
        }
        #endregion

        /// <summary>
        /// On timed challenge or arcade levels each respawn restarts the clock and score, and the
        /// arcade countdown takes the active checkpoint's extraTime. The timer and any counter UI
        /// reappear.
        /// </summary>
        public void playerRespawned()
        {
            if (isTimedLevel())
            {
		        if(isChallengeLevel() || isArcadeLevel())
		        {
			        playingTime = 0;
			        player.score = 0; // to reset score to 0 after respawn
			        arcadeTimeLeft = activedCheckPoint.extraTime;
		        }
                uiTimer.Show();
            }
            if (additionalUI != null)
            {
                additionalUI.Show();
            }
        }

        /// <summary>
        /// Challenge and arcade deaths fail the level by setting the flag directly rather than
        /// through showLevelFailed, so the player's input and movement flags stay as they are.
        /// Timed levels also hide their timer and counter.
        /// </summary>
        public void playerDied()
        {
            if (levelSucceeded)
            {
                return;
            }
            if (isChallengeLevel() || isArcadeLevel())
            {
                levelFailed = true;
                levelFailedMachine.LevelFailed();
		        MusicModule.Get.SetCurrentSet("");
            }
            if (isTimedLevel())
            {
                uiTimer.Hide();
                if (additionalUI != null)
                {
                    additionalUI.Hide();
                }
            }
        }

        #region Game Over

        /// <summary>
        /// Once either outcome is set this does nothing. It freezes the player, waits for a key
        /// and, on challenge levels, scores the goals before telling the game the level finished.
        /// </summary>
        public void showLevelComplete()
        {
            if (levelSucceeded || levelFailed)
            {
                return;
            }
            UIMenu.Get.CanEnterMenu = false;
            playSound("Level_Complete");
            MusicModule.Get.SetCurrentSet("");
            levelSucceeded = true;
            levelCompleteScreen.show();
            waitingForAnyKey = true;
            Game.level.player.DisableInput = true;
            Game.level.player.DisableMovement = true;
            if (isChallengeLevel())
            {
                ProcessChallengeStatus();
            }
            TheGame.Get.LevelFinished();
        }

        /// <summary>
        /// Goal 0 is always awarded on completion; goals 1 and 2 depend on each level's conditions.
        /// Most levels use 20 health as the condition for goal 2.
        /// </summary>
        public void ProcessChallengeStatus()
        {
	        levelCompleteScreen.ResetStars();
            goalsCompleted = 0;
            // ChallengeGoalCompleted counts goals rather than recording which ones. Meeting goals
            // 0 and 2 only gives counts 1 and 2, so mask 3 is stored.
            ChallengeGoalCompleted(0);
	        if(levelName.Equals("Ch_Level_01"))
	        {
		        if(deadEnemiesCount() == enemyLayer.enemies.Count)
		        {
                    ChallengeGoalCompleted(1);
		        }
		        if(player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ch_Level_02"))
	        {
		        if(starsCollected >= 30)
		        {
			        ChallengeGoalCompleted(1);
		        }
		        if(player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ch_Level_03"))
	        {
		        if(playingTime <= levelDefinition.timeLimit - 30)
		        {
			        ChallengeGoalCompleted(1);
		        }
		        if(player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ch_Level_04"))
	        {
		        if(player.score >= 6000)
		        {
                    ChallengeGoalCompleted(1);
		        }
                if (player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ch_Level_05"))
	        {
		        if(starsCollected >= 10)
		        {
                    ChallengeGoalCompleted(1);
		        }
                if (player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ch_Level_06"))
	        {
		        if(player.score >= 4000)
		        {
                    ChallengeGoalCompleted(1);
		        }
		        if(player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ch_Level_07"))
	        {
		        if(player.score >= 4000)
		        {
                    ChallengeGoalCompleted(1);
		        }
		        // Goal 2 needs every enemy whose name contains Snail to be eliminated.
		        bool success = true;
		        foreach(Enemy e in enemyLayer.enemies)
		        {
			        if(e.name.Contains("Snail") && e.IsEliminated() == false)
			        {
				        success = false;
			        }
		        }
		        if(success)
		        {
		            ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ep01_Ch_06"))
	        {
		        // Goal 1 needs no stomp-type enemy to have been eliminated.
		        int p = 0;
		        foreach(Enemy e in enemyLayer.enemies)
		        {
			        if(e.IsEliminated())
			        {
				        if(e is EnemyMoveHitStomp || e is EnemyMoveHitBounceStomp)
				        {
					        p++;
				        }
			        }
		        }
		        if(p == 0)
		        {
                    ChallengeGoalCompleted(1);
		        }
                if (player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ep01_BONUS_02"))
            {
		        if(playingTime <= levelDefinition.timeLimit - 30)
		        {
			        ChallengeGoalCompleted(1);
		        }
                if (player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ep01_BONUS_03"))
	        {
		        if(starsCollected >= 35)
		        {
                    ChallengeGoalCompleted(1);
		        }
		        if(player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ep01_BONUS_05"))
	        {
		        if(starsCollected == layerStar.stars.Count)
		        {
                    ChallengeGoalCompleted(1);
		        }
		        if(player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ch_Level_08"))
	        {
		        if(AllEnemiesDead())
		        {
                    ChallengeGoalCompleted(1);
		        }
		        if(player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ch_Level_09"))
	        {
		        if(player.score >= 3500)
		        {
                    ChallengeGoalCompleted(1);
		        }
                if (player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ch_Level_10"))
	        {
                if (starsCollected >= 35)
            {
                    ChallengeGoalCompleted(1);
		        }
                if (player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ch_Level_11"))
	        {
		        if(player.score >= 4000)
		        {
                    ChallengeGoalCompleted(1);
		        }
                if (player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ch_Level_12"))
	        {
		        if(starsCollected == layerStar.stars.Count)
		        {
                    ChallengeGoalCompleted(1);
		        }
                if (player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ch_Level_13"))
	        {
		        if(deadEnemiesCount() == 0)
		        {
                    ChallengeGoalCompleted(1);
		        }
                if (player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ch_Level_14"))
	        {
		        if(player.score >= 1000)
		        {
                    ChallengeGoalCompleted(1);
		        }
		        if(player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ch_Level_15"))
	        {
		        if(starsCollected >= 10)
		        {
                    ChallengeGoalCompleted(1);
		        }
		        if(player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ep02_BONUS_01"))
	        {
		        if(deadEnemiesCount() == 0)
		        {
                    ChallengeGoalCompleted(1);
		        }
                if (player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ep02_BONUS_02"))
	        {
		        if(player.score >= 3500)
		        {
                    ChallengeGoalCompleted(1);
		        }
                if (player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ep02_BONUS_04"))
	        {
		        if(starsCollected == layerStar.stars.Count)
		        {
                    ChallengeGoalCompleted(1);
		        }
		        if(player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ep02_BONUS_05"))
	        {
		        if(player.score >= 2000)
		        {
                    ChallengeGoalCompleted(1);
		        }
		        if(player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ep02_BONUS_03"))
	        {
		        // Takes the kill count of the last spike wall in the machine list; goal 1 needs
		        // every dead enemy to be one of its kills.
		        int count = 0;
		        foreach(Machine m in machineLayer.machines)
		        {
			        if(m is MachineSpikeWall)
			        {
				        count = ((MachineSpikeWall)m).killCount;
			        }
		        }
		        if(deadEnemiesCount() == count)
		        {
                    ChallengeGoalCompleted(1);
		        }
		        if(player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ep03_TrialCh_01"))
	        {
		        if(deadEnemiesCount() == 0)
		        {
                    ChallengeGoalCompleted(1);
		        }
                if (player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ep03_Ch_01"))
	        {
		        if(starsCollected == layerStar.stars.Count)
		        {
                    ChallengeGoalCompleted(1);
		        }
		        if(player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ep03_Ch_02"))
	        {
		        if(deadEnemiesCount() == 0)
		        {
                    ChallengeGoalCompleted(1);
		        }
		        if(player.score >= 1000)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ep03_Ch_03"))
	        {
		        if(deadEnemiesCount() == 0)
		        {
                    ChallengeGoalCompleted(1);
		        }
		        if(player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ep03_Ch_04"))
	        {
		        if(starsCollected == layerStar.stars.Count)
		        {
                    ChallengeGoalCompleted(1);
		        }
		        if(player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ep03_Ch_05"))
	        {
		        if(playingTime <= levelDefinition.timeLimit - 30)
		        {
			        ChallengeGoalCompleted(1);
		        }
                if (player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ep03_BonusCh_01"))
	        {
		        if(starsCollected >= 35)
		        {
                    ChallengeGoalCompleted(1);
		        }
		        if(player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ep03_BonusCh_02"))
	        {
		        if(starsCollected >= 10)
		        {
                    ChallengeGoalCompleted(1);
		        }
                if (player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ep03_BonusCh_03"))
	        {
		        if(starsCollected == 0)
		        {
                    ChallengeGoalCompleted(1);
		        }
                if (player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ep03_BonusCh_04"))
	        {
		        if(starsCollected == layerStar.stars.Count)
		        {
                    ChallengeGoalCompleted(1);
		        }
		        if(player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ep03_BonusCh_05"))
	        {
		        if(starsCollected == layerStar.stars.Count)
		        {
                    ChallengeGoalCompleted(1);
		        }
                if (player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ep04_TrialCh_01"))
	        {
		        if(playingTime <= levelDefinition.timeLimit - 30)
		        {
			        ChallengeGoalCompleted(1);
		        }
		        if(player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ep04_Ch_01"))
	        {
		        if(deadEnemiesCount() == 0)
		        {
                    ChallengeGoalCompleted(1);
		        }
		        if(player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ep04_Ch_02"))
	        {
		        if(deadEnemiesCount() == 0)
		        {
                    ChallengeGoalCompleted(1);
		        }
		        if(starsCollected == layerStar.stars.Count)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ep04_Ch_03"))
	        {
		        if(deadEnemiesCount() == 0)
		        {
                    ChallengeGoalCompleted(1);
		        }
		        // Goal 2 needs every shielded enemy to have lost its shield.
		        bool flag = true;
		        foreach(Enemy e in enemyLayer.enemies)
		        {
			        if(e is EnemyShield && !((EnemyShield)e).IsUnshielded())
			        {
				        flag = false;
			        }
		        }
		        if(flag)
		        {
		            ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ep04_Ch_04"))
	        {
		        if(starsCollected == layerStar.stars.Count)
		        {
                    ChallengeGoalCompleted(1);
		        }
		        if(player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ep04_Ch_05"))
	        {
		        if(starsCollected == layerStar.stars.Count)
		        {
                    ChallengeGoalCompleted(1);
		        }
                if (player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ep04_BONUS_01"))
	        {
		        if(starsCollected >= 35)
		        {
                    ChallengeGoalCompleted(1);
		        }
		        if(player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ep04_BONUS_02"))
	        {
		        if(starsCollected >= 35)
		        {
                    ChallengeGoalCompleted(1);
		        }
		        if(player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ep04_BONUS_03"))
	        {
		        if(player.score >= 1000)
		        {
                    ChallengeGoalCompleted(1);
		        }
                if (player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ep04_BONUS_04"))
	        {
		        if(starsCollected == layerStar.stars.Count)
		        {
                    ChallengeGoalCompleted(1);
		        }
                if (player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
	        if(levelName.Equals("Ep04_BONUS_05"))
	        {
		        if(starsCollected >= 35)
		        {
                    ChallengeGoalCompleted(1);
		        }
		        if(player.health >= 20)
		        {
                    ChallengeGoalCompleted(2);
		        }
	        }
        }

        /// <summary>
        /// Only acts while the complete screen is showing; hiding it hands control to
        /// afterLevelCompleted and keeps the player's input off.
        /// </summary>
        public void hideLevelComplete()
        {
            if (levelCompleteScreen.isPresented())
            {
                levelCompleteScreen.hide(afterLevelCompleted);

                Game.level.player.DisableInput = true;
                Game.level.waitingForAnyKey = false;
            }
        }

        /// <summary>
        /// Challenges return to the challenge menu and arcade returns to arcades. A boss level
        /// leads to the outro, the demo leads to the outro after Level_0201, and everything else
        /// loads the next level, each behind a fade.
        /// </summary>
        public void afterLevelCompleted()
        {
	        if(!isChallengeLevel() )
	        {
		        if(isArcadeLevel())
		        {
			        Game.gameScreenFadeInOut.show(TheGame.Get.ReturnToArcades);
			        return;
		        }
                bool isBossLevel = Get.isBossLevel();
                if (isBossLevel)
                {
                    TheGame.Get.gameScreenFadeInOut.show(UIMenu.Get.ShowOutro);
                    return;
                }

                if (TheGame.Get.IsDemo)
                {
                    if (TheGame.Get.LevelIndex == TheGame.Get.FindLevelIndex("Level_0201"))
                    {
                        TheGame.Get.gameScreenFadeInOut.show(UIMenu.Get.ShowOutro);
                        return;
                    }
                    Game.gameScreenFadeInOut.show(Game.loadNextLevel);
                    return;
                }
                Game.gameScreenFadeInOut.show(Game.loadNextLevel);
	        }
	        else
	        {
		        Game.gameScreenFadeInOut.show(TheGame.Get.ReturnToChallenges);
	        }
        }
        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this is true either when the active checkpoint
        /// is a level-complete one or when the level succeeded.
        /// </summary>
        public bool isLevelComplete()
        {
            return (activedCheckPoint != null && activedCheckPoint.levelComplete || levelSucceeded);
        }
        #endregion
        /// <summary>
        /// Puts the player at the active checkpoint, applies its zoom and activation, updates the
        /// background once with an empty GameTime and adds a death to the current checkpoint entry.
        /// That entry must exist, which LoadContent ensures. The callback runs even when there is
        /// no checkpoint.
        /// </summary>
        private void movePlayerToLastCheckpoint(NextAction action)
        {
            if (activedCheckPoint != null)
            {
                player.world = activedCheckPoint.spawnPoint;
                player.direction = activedCheckPoint.direction;
                activedCheckPoint.Zoom();
                activedCheckPoint.Activate();
                backgroundLayer.Update(new GameTime());
                checkpointDeaths[checkpointDeaths.Count - 1] = checkpointDeaths[checkpointDeaths.Count - 1] + 1;
                
            }
            if (action != null)
            {
                action();
            }
        }

        /// <summary>
        /// Drops the map, drawing objects and layer and trigger lists, and clears the music set.
        /// </summary>
        protected void UnloadContent()
        {
            levelDefinition = null;
            spriteBatch = null;
            basicEffect = null;
            skeletons.Clear();
            layers.Clear();
            triggers.Clear();
            stopMusic();
        }
        public void cleanLevel()
        {
            UnloadContent();
        }

        public LevelDefinition getLevelDefinition()
        {
            return levelDefinition;
        }

        public Vector2[] getLevelSize()
        {
            return levelDefinition.mapArea;
        }

        /// <summary>
        /// Strips the _BG02, _BG03 and _BG04 suffixes so variants of a world's background give the
        /// same world name.
        /// </summary>
        public string getWorldName()
        {
            return levelDefinition.background.Replace("_BG02", "").Replace("_BG03", "").Replace("_BG04", "");
        }

        public void addEnemyToLoop(Enemy enemy)
        {
            enemyLayer.AddEnemy(enemy);
        }

        /// <summary>
        /// Loads lazily: objects that already have a definition are skipped. An unknown id throws
        /// KeyNotFoundException. A definition without a collision box gets a fresh one sized from
        /// the object, defaulting to 100 by 100. The box is created on the shared definition, so
        /// later objects of the same kind take the other branch and use their own collision box
        /// bounds.
        /// </summary>
        public void loadDefinition(ModelGameObject gameObject)
        {
            if (gameObject.definition == null)
            {
                loadedDefinitionsPerFrame++;
                gameObject.definition = objectsDefinition[gameObject.definitionId];
                if (gameObject.definition != null && gameObject.definition.collisionBox == null)
                {
                    gameObject.definition.collisionBox = new CollisionBox();
                    if (gameObject.size == null)
                    {
                        gameObject.size = new Vector3[] { Vector3.Zero, new Vector3(100, 100, 0) };
                    }
                    Utils.changeCollisionBox(gameObject, gameObject.size);
                }
                else
                {
                    Utils.changeCollisionBox(gameObject, new Vector3[] { gameObject.collisionBox.boundingBox.Min, gameObject.collisionBox.boundingBox.Max });
                }
            }
        }

        public ObjectDefinition loadDefinition(int objectId)
        {
            return objectsDefinition[objectId];
        }
        public AnimationDefinition loadAnimation(ModelGameObject gameObject, String state)
        {
            return loadAnimation(gameObject.definition.animationPath + "_" + state);
        }
        /// <summary>
        /// Non-looped animations are clamped to just under their length so the last frame holds: a
        /// 2.0-second animation at time 5 samples 1.999. A looped one wraps instead, so time 5
        /// becomes 1.0. The frame index is that time divided by FRAME_TIME, truncated.
        /// </summary>
        public void loadFrame(AnimationDefinition animation, float gameTime, List<VertexPositionColorTexture> vertices)
        {
            if (!animation.isLooped)
            {
                gameTime = MathHelper.Min(gameTime, animation.totalAnimationTime - 0.001f);
            }
            float time = gameTime % animation.totalAnimationTime;
            int frame = (int)(time / Configuration.FRAME_TIME);
            AnimationUtil.sampleAnimation(animation, frame);
            animation.GetVerticesForFrame(frame, vertices);
        }

        public void updateAnimation(IAnimation model, float gameTime, List<VertexPositionColorTexture> vertices)
        {
            loadFrame(model.animation, gameTime, vertices);
            model.texture = model.animation.texture;
        }
        /// <summary>
        /// Counts updates for the debug overlay before delegating.
        /// </summary>
        private void updateAnimation(AnimationDefinition animation, float gameTime)
        {
            updatedAnimationsPerFrame++;
            AnimationUtil.updateAnimation(animation, gameTime);
        }
        /// <summary>
        /// These lookups throw KeyNotFoundException for an unregistered id.
        /// </summary>
        public ITrigger findTrigger(int id)
        {
            return triggers[id];
        }
        public Vector3 findMarker(int id)
        {
            return levelDefinition.markers[id];
        }
        public ISwitch findSwitch(int id)
        {
            return switchers[id];
        }
        public void addSwitch(ISwitch obj)
        {
            switchers.Add(obj.id, obj);
        }
        public void addCollision(IRegion region)
        {
            collisionManager.addCollision(region);
        }
        public void removeCollision(IRegion region)
        {
            collisionManager.removeCollision(region);
        }
        public void moveCollision(IRegion region)
        {
        }
        public void setCameraZoom(int zoom)
        {
            levelScreenCamera.setZoomRequired(zoom);
        }
        public void setCameraOffsetY(int offset)
        {
            levelScreenCamera.setOffsetY(offset);
        }
        public void makeCameraStopX()
        {
            levelScreenCamera.stopCameraX();
        }

        public IEnemy createEnemy(int objectId, Direction startDirection, Vector3 startPosition)
        {
            return EnemyFactory.createEnemy(objectId, startDirection, startPosition);
        }

        public IEnemy createEnemy(int objectId, Direction startDirection, Vector3 startPosition, Vector3[] collizion)
        {
            return EnemyFactory.createEnemy(objectId, startDirection, startPosition, collizion);
        }

        /// <summary>
        /// The as cast yields null for anything that is not an Enemy. The Contains check keeps an
        /// enemy from being added to the loop twice.
        /// </summary>
        public void addEnemyToEnemyLayer(IEnemy enemy)
        {
            if (!enemyLayer.loop.Contains(enemy as Enemy))
            {
                enemyLayer.loop.Add(enemy as Enemy);
            }
        }
        public void removeEnemyToEnemyLayer(IEnemy enemy)
        {
            enemyLayer.loop.Remove(enemy as Enemy);
        }
        public void addObjectToLoopLayer(IUpdate obj)
        {
            loop.Add(obj);
        }
        public void removeObjectToLoopLayer(IUpdate obj)
        {
            loop.Remove(obj);
        }
        /// <summary>
        /// Silent when sound is disabled or there is no audio hardware; the name must exist in the
        /// sound library, whose indexer is used directly.
        /// </summary>
        public static void playSound(String name)
        {
            if (!Configuration.SoundEnabled)
            {
                return;
            }
            if (SoundModule.Get.NoAudioHardware)
            {
                return;
            }

            SoundModule.Get.playSingleSound(TheGame.Get.SoundLibrary[name], 1.0f);
        }
        /// <summary>
        /// Volume falls off linearly with the source's on-screen distance from the viewport centre,
        /// reaching 0 at 1000 units, and is then squared: 500 units away gives 0.5 squared, which
        /// is 0.25, and 1200 gives 0.
        /// </summary>
        float getVolume(Vector3 source)
        {
            float m = MathHelper.Max(0, 1.0f - (Extensions.toVector2(levelScreenCamera.getPositionOnScreen(source)) - GraphicsModule.Get.ViewportSize / 2).Length() / 1000);
            return (m * m);
        }
        public void playSound(String name, Vector3 source)
        {
            if (!Configuration.SoundEnabled)
            {
                return;
            }
            if (SoundModule.Get.NoAudioHardware)
            {
                return;
            }

            SoundModule.Get.playSingleSound(TheGame.Get.SoundLibrary[name], getVolume(source));
        }

        public static void playContinuousSound(String name)
        {
            if (!Configuration.SoundEnabled)
            {
                return;
            }
            if (SoundModule.Get.NoAudioHardware)
            {
                return;
            }

            SoundModule.Get.playContinuousSound(TheGame.Get.ContinuousSoundLibrary[name], 1.0f);
        }

        /// <summary>
        /// The volume is worked out before the hardware check, but it is only used after it.
        /// </summary>
        public void playContinuousSound(String name, Vector3 source)
        {
            if (!Configuration.SoundEnabled)
            {
                return;
            }
            float volume = getVolume(source);
            if (SoundModule.Get.NoAudioHardware)
            {
                return;
            }
            SoundModule.Get.playContinuousSound(TheGame.Get.ContinuousSoundLibrary[name], volume);
        }

        /// <summary>
        /// Non-boss levels alternate between the a and b sets by level index parity. In the demo,
        /// story levels use world1a only at index 0. Every boss level, in any world, uses the
        /// world2Boss set.
        /// </summary>
        public void playMusic()
        {
	        if(WorldNumber == 1)
	        {
		        if(!isBossLevel())
		        {
			        if(!TheGame.Get.IsDemo || !Get.isStoryLevel())
			        {
				        MusicModule.Get.SetCurrentSet(TheGame.Get.LevelIndex % 2 == 0 ? "world1a" : "world1b");
			        }
			        else
			        {
				        MusicModule.Get.SetCurrentSet(TheGame.Get.LevelIndex == 0 ? "world1a" : "world1b");
			        }
		        }
		        else
		        {
			        MusicModule.Get.SetCurrentSet("world2Boss");
		        }
	        }
	        else if(WorldNumber == 2)
	        {
		        if(!isBossLevel())
		        {
                    MusicModule.Get.SetCurrentSet(TheGame.Get.LevelIndex % 2 == 0 ? "world2a" : "world2b");
		        }
		        else
		        {
			        MusicModule.Get.SetCurrentSet("world2Boss");
		        }
	        }
	        else if(WorldNumber == 3)
	        {
		        if(!isBossLevel())
		        {
                    MusicModule.Get.SetCurrentSet(TheGame.Get.LevelIndex % 2 == 0 ? "world3a" : "world3b");
		        }
		        else
		        {
			        MusicModule.Get.SetCurrentSet("world2Boss");
		        }
	        }
	        else
	        {
		        if(!isBossLevel())
		        {
                    MusicModule.Get.SetCurrentSet(TheGame.Get.LevelIndex % 2 == 0 ? "world4a" : "world4b");
		        }
		        else
		        {
			        MusicModule.Get.SetCurrentSet("world2Boss");
		        }
	        }
	        MusicModule.Get.playRandomFromCurrentSet();
        }
        
        public void stopMusic()
        {
	        MusicModule.Get.SetCurrentSet("");
        }

        public void pauseMusic()
        {
            if (music != null)
            {
                if (music.IsPlaying)
                {
                    music.Pause();
                }
            }
        }

	    /// <summary>
	    /// Centre of the player's collision box in world coordinates.
	    /// </summary>
	    public Vector3 PlayerPosition { get { return player.world + player.collisionBox.center; } }
        
        /// <summary>
        /// Writes play time, score and each checkpoint's respawn count to the debug text; the
        /// counts start from the first checkpoint entry.
        /// </summary>
        public void ShowPlaythroughInfo()
        {
	        string text = "";
	        text += "Playthrough time: " + (int)playingTime + "s\n";
	        text += "Score: " + player.score + "\n";
	        for(int i = 0; i < checkpointDeaths.Count; i++)
	        {
		        text += "Checkpoint " + (i+1) + " respawns: " + checkpointDeaths[i] + "\n";
	        }
	        DebugComponent.Get.DevelopmentText = text;
        }

        #region screen shader functions
        /// <summary>
        /// Applies one hidden state to every GUI layer; the optional timer and counter also get a
        /// PreUpdate.
        /// </summary>
        public void SetInterfaceHidden(bool hidden)
        {
            levelCompleteScreen.IsHidden = hidden;
            levelStartGuiLayer.IsHidden = hidden;
            playerInterfaceGuiLayer.IsHidden = hidden;
            tutorialTableGuiLayer.IsHidden = hidden;
            respawnGuiLayer.IsHidden = hidden;
            inGameHelpGuiLayer.IsHidden = hidden;
            if (uiTimer != null)
            {
                uiTimer.IsHidden = hidden;
                uiTimer.PreUpdate();
            }
            if (additionalUI != null)
            {
                additionalUI.IsHidden = hidden;
                additionalUI.PreUpdate();
            }
        }
        #endregion

        /// <summary>
        /// The definition id is BIG_STAR_BLUE plus an offset: 3 for Ep03_BonusCh_02, 1 for
        /// Ep04_BONUS_05, otherwise a random 0 to 3, because Random.Next never returns a negative.
        /// The star is registered with the star layer and its box map, but it does not count as
        /// spawned until spawnStar runs.
        /// </summary>
        public IUpdate generateStar()
        {
            ModelGameObject myObj = new ModelGameObject();
            myObj.definitionId = (int) Objectz.BIG_STAR_BLUE + (levelName.Equals("Ep03_BonusCh_02") ? 3 : levelName.Equals("Ep04_BONUS_05") ? 1 : CommonTools.Random.Next() % 4); 
            myObj.id = EnemyFactory.index++;
            myObj.type = RegionType.Object;
            myObj.size = new Vector3[] {Vector3.Zero, new Vector3(100, 100, 0)};
            Star s = new Star(myObj);
            s.LoadContent(TheGame.Get.level);
            TheGame.Get.level.layerStar.stars.Add(s);
            TheGame.Get.level.layerStar.boxMap.add(s);
            return s;
        }
        /// <summary>
        /// Does nothing once the player is dead or an outcome exists. Otherwise it revives the star
        /// 200 units along Y from the given position with a Y speed from 200 to 349, and plays the
        /// show particle that matches the star's colour.
        /// </summary>
        public void spawnStar(Vector3 position, IUpdate star_)
        {
            if (!player.dead && !isCompleted())
            {
                Star star = star_ as Star;
                star.dead = false;
                star.world = position + new Vector3(0, 200, 0);
                star.isSpawned = true;
                star.velocity = new Vector2(0, 200 + CommonTools.Random.Next(150));
                string particle = null;
                switch(star.GameObjectDefinitionID)
                {
			        case (int) Objectz.BIG_STAR_BLUE:
                        particle = "BigStar_Show_Blue";
                        break;
                    case (int)Objectz.BIG_STAR_YELLOW:
                        particle = "BigStar_Show_Yellow";
                        break;
                    case (int)Objectz.BIG_STAR_GREEN:
                        particle = "BigStar_Show_Green";
                        break;
                    case (int)Objectz.BIG_STAR_RED:
                        particle = "BigStar_Show_Red";
                        break;
                }
                TheGame.Get.ParticleManager.TriggerParticle(particle, star.world + star.collisionBox.center + new Vector3(0, 90, 0));
            }
        }
        public bool isStarSpawned(IUpdate star_)
        {
            return (star_ as Star).isSpawned;
        }
        /// <summary>
        /// Compares the current level index with the indices of the four boss maps.
        /// </summary>
        public bool isBossLevel()
        {
            return TheGame.Get.LevelIndex == TheGame.Get.FindLevelIndex("Level_0106") ||
                TheGame.Get.LevelIndex == TheGame.Get.FindLevelIndex("Level_0206") ||
                TheGame.Get.LevelIndex == TheGame.Get.FindLevelIndex("Level_0306") ||
                TheGame.Get.LevelIndex == TheGame.Get.FindLevelIndex("Level_0406");
        }

        /// <summary>
        /// Snapshot of what the next reset should keep: dead stars and enemies, each machine's own
        /// state, score and secret stars.
        /// </summary>
        public void storeCheckpointState()
        {
            foreach (Star s in layerStar.stars)
            {
                s.wasDeadAtLastCheckpoint = s.dead;
            }
            foreach (Enemy e in enemyLayer.enemies)
            {
                e.wasDeadAtLastCheckpoint = e.dead;
            }
            foreach (Machine m in machineLayer.machines)
            {
                m.StoreCheckpointState();
            }
            scoreAtLastCheckpoint = player.score;
            secretStarsAtLastCheckpoint = secretStarsCollected;
        }

        /// <summary>
        /// Only marks things dead again and never revives them, so it relies on the star and enemy
        /// resets that run before it in resetLevelRefresh.
        /// </summary>
        public void restoreCheckpointState()
        {
            foreach (Star s in layerStar.stars)
            {
                if (s.wasDeadAtLastCheckpoint)
                {
                    s.dead = true;
                }
            }
            foreach (Enemy e in enemyLayer.enemies)
            {
                if (e.wasDeadAtLastCheckpoint)
                {
                    e.dead = true;
                }
            }
            player.score = scoreAtLastCheckpoint;
            secretStarsCollected = secretStarsAtLastCheckpoint;
        }

        /// <summary>
        /// Forgets the snapshot and returns to the first checkpoint; arcade also restarts its clock
        /// and 30-second countdown.
        /// </summary>
        public void clearCheckpointState()
        {
            foreach (Star s in layerStar.stars)
            {
                s.wasDeadAtLastCheckpoint = false;
            }
            foreach (Enemy e in enemyLayer.enemies)
            {
                e.wasDeadAtLastCheckpoint = false;
            }
            scoreAtLastCheckpoint = 0;
            secretStarsAtLastCheckpoint = 0;
            activedCheckPoint = GetInitialCheckpoint();
            if (isArcadeLevel())
            {
                playingTime = 0;
                arcadeTimeLeft = 30f;
            }
        }

        /// <summary>
        /// Uses the map's start checkpoint id. Any exception, such as a missing id or a machine
        /// that is not a checkpoint, falls back to the first checkpoint in the machine list, and
        /// null results when there is none.
        /// </summary>
        public MachineCheckPoint GetInitialCheckpoint()
        {
            try
            {
                return ((MachineCheckPoint)this.machineLayer.map[this.levelDefinition.playerStartAtCheckPoint]);
            }
            catch (Exception)
            {
                foreach (Machine m in machineLayer.machines)
                {
                    if (m is MachineCheckPoint)
                    {
                        return m as MachineCheckPoint;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Each line loses all spaces and is split on = and ;, so "abc = xyz;" stores key abc with
        /// value xyz. A line without either separator, including a blank one, throws on parts[1],
        /// and a repeated key makes Add throw.
        /// </summary>
        public static Dictionary<string, string> loadParametersFromFile(string path)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            path = TheGame.Get.FixPath(path);
            StreamReader sr = new StreamReader(path);
            while (sr.EndOfStream == false)
            {
                string line = sr.ReadLine();
                line = line.Replace(" ", "");
                String[] parts = line.Split(new char[] { '=', ';' });
                result.Add(parts[0], parts[1]);
            }
            return result;
        }

        /// <summary>
        /// For arcade checkpoints that do not complete the level, leftover time turns into a bonus:
        /// 5 or more gives 3, 4 gives 2, 3 gives 1, and anything less gives 0. The countdown is
        /// replaced rather than extended, so 4.5 seconds left with extraTime 20 gives 22. The
        /// time-add particle is skipped during the first 10 seconds of play.
        /// </summary>
        public void CheckpointReached(MachineCheckPoint checkpoint)
        {
            if (isArcadeLevel() && checkpoint.levelComplete == false)
            {
                float bonus = 0;
                if (arcadeTimeLeft >= 5)
                {
                    bonus = 3;
                }
                else if (arcadeTimeLeft >= 4)
                {
                    bonus = 2;
                }
                else if (arcadeTimeLeft >= 3)
                {
                    bonus = 1;
                }
                arcadeTimeLeft = checkpoint.extraTime + bonus;
                Vector2 pos = uiTimer.text.GetFinalPosition();
                if (playingTime > 10)
                {
                    TheGame.Get.ParticleManager.TriggerParticle("menu_TimeAdd", new Vector2(GraphicsModule.Get.ViewportSize.X + pos.X + (TheGame.Get.UseSafeArea ? 87 : 18), pos.Y + 26));
                }
            }
        }

        /// <summary>
        /// True once either outcome has been reached.
        /// </summary>
        public bool isCompleted()
        {
	        return levelFailed || levelSucceeded;
        }

        /// <summary>
        /// Lights the star for this goal and ORs a mask built from how many goals have been met so
        /// far: 1 gives 1, 2 gives 3, 3 or more gives 7. Because of the OR, a stored record never
        /// loses bits.
        /// </summary>
        private void ChallengeGoalCompleted(int goal)
        {
            levelCompleteScreen.ShowStar(goal);

            goalsCompleted++;
            TheGame.Get.GameState.ChallengeStarsObtained[challengeLevel] |= goalsCompleted == 1 ? 1 : goalsCompleted == 2 ? 3 : 7;
        }

        /// <summary>
        /// The counter is kept on every level, but the secret-star interface only appears on story
        /// levels.
        /// </summary>
        public void SecretStarCollected()
        {
            secretStarsCollected++;
            if (isStoryLevel())
            {
                playerInterfaceGuiLayer.showSecretStarInterface();
            }
        }

        /// <summary>
        /// Stays false until the play clock first advances, and becomes false again whenever a
        /// reset or respawn zeroes playingTime.
        /// </summary>
        public bool HasLevelStarted()
        {
            return playingTime > 0;
        }

        /// <summary>
        /// These levels skip the timer failure in Update; their rules in updateChallenge decide the
        /// outcome at timeLimit.
        /// </summary>
        private bool IsSurvivalChallenge()
        {
            return levelName.Equals("Ch_Level_02") || //Ring A Ding Ding
                   levelName.Equals("Ch_Level_05") || //Toilort
                   levelName.Equals("Ep01_BONUS_03") || //I Swear It Worked Last Time
                   levelName.Equals("Ch_Level_10") || //Sink Or Swim
                   levelName.Equals("Ch_Level_15") || // We Need a Bigger Pie Tin
                   levelName.Equals("Ep03_BonusCh_01") || // Holding Pattern
                   levelName.Equals("Ep03_BonusCh_02") || // So Darn Close
                   levelName.Equals("Ep04_Ch_05") || // Always Mess With Success
                   levelName.Equals("Ep04_BONUS_01") || // Bent Out of Shape
                   levelName.Equals("Ep04_BONUS_02") || // Your Head's Not Broken
                   levelName.Equals("Ep04_BONUS_03") || // Please Mind The Gap
                   levelName.Equals("Ep04_BONUS_04") || // Playing Hard To Get
                   levelName.Equals("Ep04_BONUS_05"); // The Threat Is My Middle Name
        }

        public bool IsOneHeartLevel()
        {
            return levelName.Equals("Ch_Level_07") || // Peace and Quiet
                   levelName.Equals("Ep03_Ch_02") || // Setting Up Shop
                   levelName.Equals("Ep04_Ch_02") || // Master Of The Dance
                   levelName.Equals("Ep04_Ch_03"); // Your Move
        }

        public string FixPath(string path)
        {
            return TheGame.Get.FixPath(path);
        }
    }
}
