/*
 * Drives the engine, the particle library, input, the window and the content through the shared
 * game fixture, each test running its body inside fixture.Run on the fixture's game. Several tests
 * change static or game-wide settings (sound volume, bloom, vibration, screen size, held keys) and
 * put them back at the end, because every test in the "game" collection shares one game. The menu
 * and particle tests reach private fields and methods by reflection to watch state the public
 * members don't expose.
 */
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using IndieEngine;
using IndieEngine.Components.D2;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Oozi.Model;
using ProjectMercury;
using Xunit;

namespace Oozi.Tests
{
    /// <summary>
    /// The engine, the particle library, the platform stand-ins and the content, through the
    /// game's own use of them.
    /// </summary>
    [Collection("game")]
    public class EngineTests : GameTest
    {
        public EngineTests(GameFixture fixture)
            : base(fixture)
        {
        }

        [Fact]
        public void SavedProgressAndOptionsAreReadBack()
        {
            fixture.Run(() =>
            {
                GameState saved = new GameState { StoryModeLevel = 5, IsEasy = true, IsFullscreen = false };
                saved.StoryModeScores[3] = 1234;
                saved.ChallengesUnlocked[7] = true;
                saved.ArcadeStarsObtained[2] = 5;
                // These static settings go into the save along with the GameState, so they are set
                // before StoreToSaveFile.
                SoundModule.Get.UserSoundVolume = 0.25f;
                Configuration.BloomEnabled = true;
                Controller.VibrationsEnabled = false;
                saved.StoreToSaveFile();
                // Changed after saving, so the assertions below can only pass if LoadSave brings
                // the saved values back rather than finding them still in memory.
                SoundModule.Get.UserSoundVolume = 1f;
                Configuration.BloomEnabled = false;
                Controller.VibrationsEnabled = true;

                GameState loaded = fixture.LoadSave();
                Assert.Equal(5, loaded.StoryModeLevel);
                Assert.Equal(1234, loaded.StoryModeScores[3]);
                Assert.True(loaded.ChallengesUnlocked[7]);
                Assert.Equal(5, loaded.ArcadeStarsObtained[2]);
                Assert.True(loaded.IsEasy);
                Assert.False(loaded.IsFullscreen);
                // ScreenWidth was never set on saved, so the loaded value is expected to match the
                // game's preferred back buffer width.
                Assert.Equal(fixture.Game.graphics.PreferredBackBufferWidth, loaded.ScreenWidth);
                Assert.Equal(0.25f, SoundModule.Get.UserSoundVolume);
                Assert.True(Configuration.BloomEnabled);
                Assert.False(Controller.VibrationsEnabled);

                // A default save and the default statics are restored so later tests in the shared
                // collection start from a clean save.
                new GameState().StoreToSaveFile();
                Configuration.BloomEnabled = false;
                Controller.VibrationsEnabled = true;
            });
        }

        [Fact]
        public void GameActionsAnswerToTheirControlEntries()
        {
            fixture.Run(() =>
            {
                Controller controller = InputModule.Get.MainController;
                // One Update after holding the keys makes them a fresh press: Space is the jump,
                // Right gives a movement of (1, 0) and W gives a MovementY of 1.
                fixture.Hold(Keys.Space, Keys.Right, Keys.W);
                InputModule.Get.Update();
                // The second argument asks for a new press only, which is what distinguishes this
                // call from the one at the next Update.
                Assert.True(controller.getBool(TheGame.ActionJump, true));
                Assert.Equal(1f, controller.getFloat(TheGame.ActionMovementX));
                Assert.Equal(new Vector2(1, 0), controller.getVector2(TheGame.ActionMovement));
                Assert.Equal(1f, controller.getFloat(TheGame.ActionMovementY));

                // Held, the jump is no longer a new press; released, it answers false.
                InputModule.Get.Update();
                Assert.True(controller.getBool(TheGame.ActionJump));
                Assert.False(controller.getBool(TheGame.ActionJump, true));
                fixture.Hold(Keys.E);
                InputModule.Get.Update();
                Assert.False(controller.getBool(TheGame.ActionJump));
                Assert.True(controller.getBool(TheGame.ActionSpecial, true));
                // Releasing every key and updating once leaves the controller empty for the next
                // test.
                fixture.Hold();
                InputModule.Get.Update();
            });
        }

        [Fact]
        public void TheMainMenuMovesItsSelectionWithTheKeysAndHandsTheChosenActionToItsStateMachine()
        {
            fixture.Run(() =>
            {
                UIMenu old = UIMenu.Get;
                fixture.Game.ReturnToMainMenu();
                // The wait ends only once a new UIMenu instance exists, it is in MainMenuState,
                // every option is shown and the menu accepts control; up to 20 seconds are allowed
                // for the transition.
                fixture.FramesUntil(() => UIMenu.Get != old && UIMenu.Get.StateMachine.CurrentState.GetType().Name == "MainMenuState"
                    && MainMenu().options.TrueForAll(o => !o.Parent.IsHidden) && MainMenu().ControlEnabled, 20);
                D2OoziChoiceMenuComponent menu = MainMenu();
                // The pointer rests in a corner, away from the options it would hover.
                Mouse.SetPosition(0, 0);
                fixture.Frame();

                // Up from no selection wraps to the last option, quit.
                fixture.Tap(Keys.Up);
                Assert.Equal(3, menu.options.FindIndex(o => ((D2GameScreenElement)o).IsSelected));
                fixture.Tap(Keys.Down);
                Assert.Equal(0, menu.options.FindIndex(o => ((D2GameScreenElement)o).IsSelected));
                // From index 0, Up wraps back to quit (3), so Enter opens the quit confirmation.
                fixture.Tap(Keys.Up);
                fixture.Tap(Keys.Enter);
                Assert.Equal("ConfirmQuitState", UIMenu.Get.StateMachine.CurrentState.GetType().Name);

                // The main menu left with OnLeave and takes no keys while the popup is up.
                fixture.Tap(Keys.Down);
                Assert.Equal(3, menu.options.FindIndex(o => ((D2GameScreenElement)o).IsSelected));
                // Thirty frames of 1/30 s give the popup about one second before its keys are
                // pressed.
                for (int i = 0; i < 30; i++)
                {
                    fixture.Frame(1 / 30f);
                }
                // "No" goes back: the main menu enters again with its selection reset.
                fixture.Tap(Keys.Right);
                fixture.Tap(Keys.Enter);
                fixture.FramesUntil(() => UIMenu.Get.StateMachine.CurrentState.GetType().Name == "MainMenuState", 5);
                Assert.Equal(-1, menu.options.FindIndex(o => ((D2GameScreenElement)o).IsSelected));

                // An element stretched in height (yScale) is still drawn at its own place.
                D2GameScreenElement element = new D2GameScreenElement(null, new GameScreenElement("skel/Gui/MainMenu_Xbox_Idle_01/MainMenu_Xbox_Idle_01_Idle"));
                element.Position = new Vector2(100, 200);
                element.yScale = 2;
                // PreUpdate runs before Draw so the element's final position is computed; the
                // assertion checks the world translation equals that position rather than one
                // shifted by yScale.
                element.PreUpdate();
                element.Draw(Vector2.Zero);
                Assert.Equal(new Vector3(element.GetFinalPosition(), 0), element.GameScreenElement.World.Translation);
            });
        }

        /// <summary>
        /// Reads the private mainMenu field of the current state; if that state declares no such
        /// instance field, GetField returns null and the call throws.
        /// </summary>
        D2OoziChoiceMenuComponent MainMenu()
        {
            object state = UIMenu.Get.StateMachine.CurrentState;
            return (D2OoziChoiceMenuComponent)state.GetType().GetField("mainMenu", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(state);
        }

        [Fact]
        public void ATriggeredEffectHasLiveParticlesUntilTheirLifetimeEnds()
        {
            fixture.Run(() =>
            {
                OoziParticleManager particles = fixture.Game.ParticleManager;
                // A level's last frame leaves its triggers (its environmental effects) queued.
                particles.PrepareParticlesForDrawing();
                particles.TerminateAll();
                particles.TriggerParticle("menu_A", new Vector2(100, 100));
                particles.PrepareParticlesForDrawing();
                // After 0.1 s the effect has live particles; after a further 2 s all of them have
                // passed their lifetime and the count is zero.
                particles.Update(0.1f, false, (int)OoziParticleManager.DrawLayer.AfterMenu);
                Assert.True(particles.Sum(effect => effect.ActiveParticlesCount) > 0);
                particles.Update(2f, false, (int)OoziParticleManager.DrawLayer.AfterMenu);
                Assert.Equal(0, particles.Sum(effect => effect.ActiveParticlesCount));
                particles.UpdateParticles();

                // The worker thread (which a started game runs; this one has finished) prepares
                // every frame that is signalled, each as soon as the one before is drawn.
                FieldInfo preparing = typeof(OoziParticleManager).GetField("preparingParticlesForDrawing", BindingFlags.Instance | BindingFlags.NonPublic);
                MethodInfo work = typeof(OoziParticleManager).GetMethod("PrepareParticlesForDrawingThreaded", BindingFlags.Instance | BindingFlags.NonPublic);
                // The worker loop keeps running only while finished is false, so it is cleared
                // before the thread starts.
                fixture.Game.finished = false;
                Thread worker = new Thread(() => work.Invoke(particles, null));
                worker.Start();
                try
                {
                    // Each of 2000 frames signals the worker and then spins until the private
                    // preparing flag clears, failing if any frame takes 2 s or more.
                    for (int frame = 0; frame < 2000; frame++)
                    {
                        particles.PrepareParticlesForDrawing();
                        Stopwatch wait = Stopwatch.StartNew();
                        while ((bool)preparing.GetValue(particles))
                        {
                            Assert.True(wait.ElapsedMilliseconds < 2000, "frame " + frame + " was never prepared");
                        }
                    }
                }
                finally
                {
                    // Setting finished and then signalling syncEvent wakes a worker that is
                    // waiting, so it can see the flag and return before Join.
                    fixture.Game.finished = true;
                    particles.syncEvent.Set();
                    worker.Join();
                }
            });
        }

        [Fact]
        public void TheBorderlessToggleFollowsTheDesktopSize()
        {
            fixture.Run(() =>
            {
                TheGame game = fixture.Game;
                DisplayMode desktop = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;
                int width = game.GameState.ScreenWidth, height = game.GameState.ScreenHeight;
                bool fullScreen = game.graphics.IsFullScreen;
                // Windowed mode with the screen size equal to the desktop is expected to make the
                // window borderless; halving the width must turn it back to a bordered window.
                game.graphics.IsFullScreen = false;
                game.GameState.ScreenWidth = desktop.Width;
                game.GameState.ScreenHeight = desktop.Height;
                game.CheckBorderless();
                Assert.True(game.Window.IsBorderless);

                game.GameState.ScreenWidth = desktop.Width / 2;
                game.CheckBorderless();
                Assert.False(game.Window.IsBorderless);

                // The screen size and full-screen setting are put back for the other tests.
                game.GameState.ScreenWidth = width;
                game.GameState.ScreenHeight = height;
                game.graphics.IsFullScreen = fullScreen;
            });
        }

        [Fact]
        public void TheBuiltContentLoadsAsTheGameLoadsIt()
        {
            fixture.Run(() =>
            {
                TheGame game = fixture.Game;
                // Each asset is loaded through the same content manager the game uses for it:
                // sounds and particles from Content, animations from WorldContent.
                Assert.NotNull(game.Content.Load<SoundEffect>("sound/hero/Player_Hit"));
                AnimationDefinition idle = AnimationUtil.loadAnimation(game.WorldContent, "skel/Characters/Player_01/Player_01_Idle");
                Assert.NotNull(idle.texture);
                Assert.NotNull(idle.vertexs);
                ParticleEffect effect = game.Content.Load<ParticleEffect>("Particles/EffectLibrary/_Player_Land");
                // The loaded particle effect must contain at least one emitter.
                Assert.NotEmpty(effect);
            });
        }
    }
}
