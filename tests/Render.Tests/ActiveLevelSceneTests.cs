/*
 * Drives the real scene manager over the game content one frame at a time. StartLevel moves from
 * the splash to the level scene and runs frames until player input comes on. RunUntil then updates
 * and draws at a fixed 1/60 s step until a condition holds or a frame budget runs out. Each test
 * acts through static instances (PlayerController, ResetController, GameSettings, UndoMachine) and
 * reads back scene, level or FMOD audio state. The class is in xUnit's Render collection, so it
 * runs one test at a time with the other classes there and shares their GraphicsFixture.
 */
using System;
using System.Linq;
using FMOD.Studio;
using GalraLin;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Render.Scenes;
using Render.Scenes.LevelSelection;
using Render.Scenes.UIs;
using Render.Settings;
using Render.TextWriter;
using TalteroAudio.FmodEngine;
using World.Elements.Player;
using World.Maps;
using World.Undo;
using Xunit;

namespace Render.Tests
{
    /// <summary>
    /// The scenes' own rules: the level scene's pause menu, reset and skip on level 00 of the game
    /// content, and the options menu.
    /// </summary>
    [Collection("Render")]
    public class ActiveLevelSceneTests
    {
        /// <summary>
        /// The same GameTime is passed on every frame, with 1/60 s elapsed, so a budget of 60 * 10
        /// frames is ten seconds of elapsed time.
        /// </summary>
        private static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.0 / 60));

        private readonly GraphicsFixture _fixture;

        public ActiveLevelSceneTests(GraphicsFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// The shared NewSceneRequestedArgs.Instance is retyped before each SetScene, so it ends up
        /// holding Level; levels and loader should come from the same TestXMLLoader.
        /// </summary>
        internal static SceneManager StartLevel(GraphicsFixture fixture, LevelGroupCollection levels, TestXMLLoader loader)
        {
            var scenes = new SceneManager(new ContentManager(fixture.Game.Services, "Content"), levels, loader);
            NewSceneRequestedArgs.Instance.SceneType = SceneType.Splash;
            scenes.SetScene(NewSceneRequestedArgs.Instance);
            NewSceneRequestedArgs.Instance.SceneType = SceneType.Level;
            scenes.SetScene(NewSceneRequestedArgs.Instance);
            // Input comes on once the intro's actors have dropped in and the transition in ended.
            Assert.True(RunUntil(scenes, () => PlayerController.Instance.IsInputEnabled, 60 * 10));
            return scenes;
        }

        /// <summary>
        /// Each pass updates and draws, then checks the condition, so even a condition that is
        /// already true costs one frame. The result is true on the first frame after which it
        /// holds, and false after maxFrames frames.
        /// </summary>
        internal static bool RunUntil(SceneManager scenes, Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                scenes.Update(Frame);
                scenes.Draw();
                if (condition())
                {
                    return true;
                }
            }
            return false;
        }

        private static Point WarkLocation(ActiveLevelScene scene)
        {
            // This finds the first Veltatia element on the level; First throws if the level has
            // none.
            return scene.LevelPainter.Level.Elements.First(e => e.Category == GameObjectKind.Veltatia).MapLocation;
        }

        [Fact]
        public void ThePauseMenuHoldsPlayAndResetsUntilItCloses()
        {
            var loader = new TestXMLLoader(true);
            using var levels = new LevelGroupCollection(loader);
            using var scenes = StartLevel(_fixture, levels, loader);
            var scene = Assert.IsType<ActiveLevelScene>(scenes.CurrentScene);

            // Running the menu button's Command both pauses the painter and locks undo, and the
            // asserts after CloseMenu check that both are undone.
            scene.ActiveLevelUI.MenuButton.Command();
            Assert.True(scene.LevelPainter.IsPaused);
            Assert.True(UndoMachine.IsUndoCommandLocked);

            // A reset asked for behind the menu is ignored: play stays held, input stays on.
            ResetController.Instance.Reset();
            // False here means input stayed on through all 60 frames; in the reset test, the same
            // kind of wait sees input go off.
            Assert.False(RunUntil(scenes, () => !PlayerController.Instance.IsInputEnabled, 60));

            scene.ActiveLevelUI.CloseMenu();
            Assert.False(scene.LevelPainter.IsPaused);
            Assert.False(UndoMachine.IsUndoCommandLocked);
        }

        [Fact]
        public void AResetPutsWarkBackWhereTheLevelStarts()
        {
            var loader = new TestXMLLoader(true);
            using var levels = new LevelGroupCollection(loader);
            using var scenes = StartLevel(_fixture, levels, loader);
            var scene = Assert.IsType<ActiveLevelScene>(scenes.CurrentScene);
            // The start is read after StartLevel, once input is on and the intro has placed Wark.
            var start = WarkLocation(scene);

            PlayerController.Instance.AddAutoPilotMove(Direction.East);
            // An autopilot step east must move Wark off his start within two seconds.
            Assert.True(RunUntil(scenes, () => WarkLocation(scene) != start, 60 * 2));

            ResetController.Instance.Reset();
            // A reset first turns input off, then back on within five seconds; the same scene
            // object stays current and Wark is back at the start.
            Assert.True(RunUntil(scenes, () => !PlayerController.Instance.IsInputEnabled, 60));
            Assert.True(RunUntil(scenes, () => PlayerController.Instance.IsInputEnabled, 60 * 5));
            Assert.Same(scene, scenes.CurrentScene);
            Assert.Equal(start, WarkLocation(scene));
        }

        /// <summary>
        /// Level 00 plays the tune of its tileset's bank at the music volume, and each step of Wark
        /// starts his step sound at the SFX volume, silent once SFX is muted.
        /// </summary>
        [Fact]
        public void ALevelPlaysItsTuneAndWarksStepsAtTheirVolumes()
        {
            var loader = new TestXMLLoader(true);
            GameSettings.Initialize(false, false, TouchControl.Swipe, loader);
            using var levels = new LevelGroupCollection(loader);
            using var scenes = StartLevel(_fixture, levels, loader);

            // Single() requires exactly one instance of the tune. The music volume is set after
            // the playback state is read but before the volume is, so 0.5 shows the change
            // reaching the tune that is already playing.
            FmodEngine.GetEventDescription("event:/Music/FieldMusic").getInstanceList(out EventInstance[] tunes);
            tunes.Single().getPlaybackState(out PLAYBACK_STATE state);
            GameSettings.Instance.MusicVolumeSettings.Volume = 0.5f;
            tunes.Single().getVolume(out float tuneVolume);
            Assert.Equal(PLAYBACK_STATE.PLAYING, state);
            Assert.Equal(0.5f, tuneVolume);

            EventDescription step = FmodEngine.GetEventDescription("event:/SFX/Step");
            // This lists the volume of each step instance the event holds, so the count grows as
            // steps start.
            float[] StepVolumes()
            {
                step.getInstanceList(out EventInstance[] steps);
                return steps.Select(i => { i.getVolume(out float volume); return volume; }).ToArray();
            }
            // Counting before each move lets Skip(played) treat the instances past that count as
            // the new steps.
            int played = StepVolumes().Length;
            // The SFX volume is set before the move, so the steps that follow must start at 0.25.
            GameSettings.Instance.SFXVolumeSettings.Volume = 0.25f;
            PlayerController.Instance.AddAutoPilotMove(Direction.East);
            Assert.True(RunUntil(scenes, () => StepVolumes().Length > played, 60 * 2));
            Assert.All(StepVolumes().Skip(played), volume => Assert.Equal(0.25f, volume));

            played = StepVolumes().Length;
            // Disabling SFX leaves its volume at 0.25, yet the next steps must start at 0.
            GameSettings.Instance.SFXVolumeSettings.IsEnabled = false;
            PlayerController.Instance.AddAutoPilotMove(Direction.East);
            Assert.True(RunUntil(scenes, () => StepVolumes().Length > played, 60 * 2));
            Assert.All(StepVolumes().Skip(played), volume => Assert.Equal(0, volume));
        }

        [Fact]
        public void ASkippedLevelIsCompletedAndUnlocksTheNext()
        {
            var loader = new TestXMLLoader(true);
            using var levels = new LevelGroupCollection(loader);
            using var scenes = StartLevel(_fixture, levels, loader);
            // The level is taken before Skip, so the asserts check the skipped level whatever
            // CurrentLevel holds afterwards.
            var skipped = levels.CurrentLevel;

            ResetController.Instance.Skip();
            // The skip must reach a scene of type Skip within five seconds.
            Assert.True(RunUntil(scenes, () => scenes.CurrentScene.SceneType == SceneType.Skip, 60 * 5));

            Assert.IsType<LevelSkipScene>(scenes.CurrentScene);
            Assert.Equal(LevelState.Complete, skipped.LevelState);
            // The next selectable level after the skipped one must no longer be locked.
            Assert.NotEqual(LevelState.Locked, levels.GetNextSelectableLevel(skipped).LevelState);
        }

        [Fact]
        public void OptionsSetByPadAreSavedWhenTheMenuCloses()
        {
            var loader = new TestXMLLoader(true);
            GameSettings.Initialize(false, false, TouchControl.Swipe, loader);
            using var levels = new LevelGroupCollection(loader);
            var content = new ContentManager(_fixture.Game.Services, "Content");
            // TextWriterFactory gets the same ContentManager as the SceneManager; the options menu
            // is then built directly, over the main menu scene.
            TextWriterFactory.ContentManager = content;
            using var scenes = new SceneManager(content, levels, loader);
            NewSceneRequestedArgs.Instance.SceneType = SceneType.Splash;
            scenes.SetScene(NewSceneRequestedArgs.Instance);
            NewSceneRequestedArgs.Instance.SceneType = SceneType.MainMenu;
            scenes.SetScene(NewSceneRequestedArgs.Instance);
            GameSettings.Instance.MusicVolumeSettings.Volume = 0.5f;
            using var options = new OptionsMenu();
            int closes = 0;
            options.Closed += (s, e) => closes++;

            // Right on the music row raises the volume a step; a release while focused mutes it.
            var music = options.MusicSliderNavigationNode;
            music.Focus();
            music.Item.Move(Direction.East);
            // The step east takes the volume from 0.5 to 0.6, and the release then turns the
            // setting off.
            music.Item.Release();
            Assert.False(GameSettings.Instance.MusicVolumeSettings.IsEnabled);

            var cancel = options.CancelButtonNavigationNode;
            cancel.Focus();
            cancel.Item.Press();
            cancel.Item.Release();
            // A press and release on the focused Cancel button must raise Closed exactly once.
            Assert.Equal(1, closes);

            // Initialising again from the same loader reads back what closing saved: music still
            // off, and RawVolume at 0.6 (0.5 plus one step) to three decimal places.
            GameSettings.Initialize(false, false, TouchControl.Swipe, loader);
            Assert.False(GameSettings.Instance.MusicVolumeSettings.IsEnabled);
            Assert.Equal(0.6f, GameSettings.Instance.MusicVolumeSettings.RawVolume, 3);
        }
    }
}
