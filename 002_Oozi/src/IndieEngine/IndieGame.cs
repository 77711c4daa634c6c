using System;
using System.Collections.Generic;
using System.Threading;
using IndieEngine.Components;
using Microsoft.Xna.Framework;

namespace IndieEngine
{
    /// <summary>
    /// The game host: creates the modules, keeps the GameObjects and drives them each frame (input
    /// poll, object update, deferred Clear, sound) and draws the game then the UI drawables.
    /// GameObjects and UI drawables made on another thread (the level loader) join the frame at the
    /// first Update that finds IsLoading false, so they are never updated or drawn half-built.
    /// </summary>
    public class IndieGame : Game
    {
        public delegate void AfterClearedDelegate();

        public static IndieGame Get { get; private set; }

        public GraphicsDeviceManager graphicsDeviceManager;
        public volatile bool finished;

        public bool IsPaused { get; set; }
        public bool IsLoading { get { return loading; } set { loading = value; } }
        public int UpdateCounter { get; private set; }

        volatile bool loading;
        bool started;
        readonly Thread mainThread;
        readonly object sync = new object();
        readonly List<GameObject> gameObjects = new List<GameObject>();
        readonly List<GameObject> workerObjects = new List<GameObject>();
        readonly List<AfterClearedDelegate> clearRequests = new List<AfterClearedDelegate>();
        int fpsFrames;
        double fpsTime;

        public IndieGame(string[] arguments)
        {
            Get = this;
            mainThread = Thread.CurrentThread;
            graphicsDeviceManager = new GraphicsDeviceManager(this);
            new GraphicsModule(graphicsDeviceManager);
            new InputModule();
            new SoundModule();
            new MusicModule();
            new StorageModule();
        }

        internal bool IsMainThread
        {
            get { return Thread.CurrentThread == mainThread; }
        }

        internal void AddGameObject(GameObject gameObject)
        {
            lock (sync)
            {
                (IsMainThread ? gameObjects : workerObjects).Add(gameObject);
            }
        }

        public void RemoveGameObject(GameObject gameObject)
        {
            if (gameObject == null)
            {
                return;
            }
            lock (sync)
            {
                gameObjects.Remove(gameObject);
                workerObjects.Remove(gameObject);
            }
            gameObject.OnRemoved();
        }

        /// <summary>
        /// Removes every GameObject and UI drawable at the end of this frame's object update, then
        /// calls after (it may create new GameObjects).
        /// </summary>
        public void Clear(AfterClearedDelegate after)
        {
            lock (sync)
            {
                clearRequests.Add(after);
            }
        }

        protected virtual void StartGame()
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            if (!started)
            {
                started = true;
                StartGame();
            }
        }

        protected override void Update(GameTime gameTime)
        {
            UpdateCounter++;
            InputModule.Get.Update();
            GameObject[] objects;
            lock (sync)
            {
                if (!IsLoading)
                {
                    gameObjects.AddRange(workerObjects);
                    workerObjects.Clear();
                    GraphicsModule.Get.AddWorkerDrawables();
                }
                objects = gameObjects.ToArray();
            }
            foreach (GameObject gameObject in objects)
            {
                if (!gameObject.IsRemoved && (!IsPaused || gameObject.UpdateThoughPaused))
                {
                    gameObject.Update(gameTime.ElapsedGameTime);
                }
            }
            ProcessClearRequests();
            SoundModule.Get.Update();
            MusicModule.Get.Update();
            base.Update(gameTime);
        }

        /// <summary>
        /// Each request clears everything made before it, so two requests in one frame leave only
        /// what the second one's callback makes.
        /// </summary>
        void ProcessClearRequests()
        {
            while (true)
            {
                AfterClearedDelegate after;
                List<GameObject> removed = new List<GameObject>();
                lock (sync)
                {
                    if (clearRequests.Count == 0)
                    {
                        return;
                    }
                    after = clearRequests[0];
                    clearRequests.RemoveAt(0);
                    removed.AddRange(gameObjects);
                    removed.AddRange(workerObjects);
                    gameObjects.Clear();
                    workerObjects.Clear();
                }
                foreach (GameObject gameObject in removed)
                {
                    gameObject.OnRemoved();
                }
                GraphicsModule.Get.ClearUI();
                if (after != null)
                {
                    after();
                }
            }
        }

        protected override void Draw(GameTime gameTime)
        {
            fpsFrames++;
            fpsTime += gameTime.ElapsedGameTime.TotalSeconds;
            if (fpsTime >= 1)
            {
                DebugComponent.fps = (float)(fpsFrames / fpsTime);
                fpsFrames = 0;
                fpsTime = 0;
            }
            GraphicsModule.Get.Draw();
            base.Draw(gameTime);
        }

        protected override void UnloadContent()
        {
            finished = true;
            base.UnloadContent();
        }

        protected override void Dispose(bool disposing)
        {
            finished = true;
            base.Dispose(disposing);
        }
    }
}
