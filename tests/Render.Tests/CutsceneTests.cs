/*
 * These tests run the SceneManager one fixed frame at a time and check the order of scene types it
 * shows, from the main menu or a level through to the scene each story sequence ends on. RunUntil
 * calls Update and Draw on every frame and records each change of the current scene's type. It can
 * also hand every frame's scene to a watcher. The scene requests go through the shared
 * NewSceneRequestedArgs.Instance, and the player's moves and key presses go through other
 * singletons, so state set in one step carries into the steps after it.
 */
using System;
using System.Collections.Generic;
using FenraTro;
using GalraLin;
using Layout;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Render.Scenes;
using Render.Scenes.Cutscenes;
using Render.Scenes.LevelSelection;
using Render.Scenes.VictoryScenes;
using Render.TextWriter;
using World.Elements.Player;
using Xunit;

namespace Render.Tests
{
    /// <summary>
    /// The cutscenes play on game time, as the scene manager runs them.
    /// </summary>
    [Collection("Render")]
    public class CutsceneTests
    {
        /// <summary>
        /// The total time is zero and each frame's elapsed time is 1/60 s, so a frame budget of 60
        /// * n gives n seconds of game time.
        /// </summary>
        private static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.0 / 60));

        /// <summary>
        /// Its Game.Services feed every ContentManager these tests create.
        /// </summary>
        private readonly GraphicsFixture _fixture;

        public CutsceneTests(GraphicsFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Runs frames until a scene of the type shows; returns the scene types shown on the way.
        /// </summary>
        private static List<Type> RunUntil<T>(SceneManager scenes, int maxFrames, Action<Scene> watch = null)
        {
            // The list begins with the scene shown before any update, so the first expected type
            // is the one the test started on.
            var shown = new List<Type> { scenes.CurrentScene.GetType() };
            // The loop ends when a scene of type T is current or after maxFrames. On a timeout T
            // is missing from the list, so the caller's sequence assertion fails instead of the
            // test hanging.
            for (int i = 0; i < maxFrames && !(scenes.CurrentScene is T); i++)
            {
                scenes.Update(Frame);
                scenes.Draw();
                // Only a change of type is recorded, so a scene that lasts many frames appears
                // once. The same type shown again after another scene would be listed again.
                if (shown[shown.Count - 1] != scenes.CurrentScene.GetType())
                {
                    shown.Add(scenes.CurrentScene.GetType());
                }
                // The watcher sees the scene after that frame's Update and Draw, including the
                // final T scene.
                watch?.Invoke(scenes.CurrentScene);
            }
            return shown;
        }

        [Fact]
        public void ResumingFromAFreshSavePlaysTheIntroThenTheFirstLevel()
        {
            // Files is left without Levels.ini, so the collection starts as a fresh save, with
            // levels read from the game content.
            var loader = new TestXMLLoader(true);
            var levels = new LevelGroupCollection(loader);
            var content = new ContentManager(_fixture.Game.Services, "Content");
            // The static factory gets its content manager before any scene that writes text is
            // built.
            TextWriterFactory.ContentManager = content;
            using var scenes = new SceneManager(content, levels, loader);
            NewSceneRequestedArgs.Instance.SceneType = SceneType.Splash;
            // NewSceneRequestedArgs.Instance is one shared object: its SceneType is set and then
            // it is passed to SetScene.
            scenes.SetScene(NewSceneRequestedArgs.Instance);
            // The key that left the title screen leaves the keyboard navigating.
            ButtonNavigationState.EnableButtonNavigation(ButtonNavigationKind.Keyboard);
            NewSceneRequestedArgs.Instance.SceneType = SceneType.MainMenu;
            scenes.SetScene(NewSceneRequestedArgs.Instance);
            try
            {
                // Enter on the main menu's focused resume button.
                ActorTests.SetKeys(Keys.Enter);
                // Enter is held for one navigator update and released for the next, so the
                // navigator sees one whole press before the scenes run.
                ButtonNavigator.Instance.Update(Frame);
                ActorTests.SetKeys();
                ButtonNavigator.Instance.Update(Frame);

                // 60 * 120 = 7200 frames, two minutes of game time for the intro to play out.
                var shown = RunUntil<ActiveLevelScene>(scenes, 60 * 120);

                Assert.Equal(new[] { typeof(MainMenuScene), typeof(IntroScene), typeof(ActiveLevelScene) }, shown);
                Assert.Equal("00", levels.CurrentLevel.GetLevelName());
                // After the intro has played, the collection no longer asks for it.
                Assert.False(levels.ForceShowIntro);
            }
            finally
            {
                // The navigation kind is shared, so it is set back to None even on failure, or
                // later tests would start with keyboard navigation.
                ButtonNavigationState.EnableButtonNavigation(ButtonNavigationKind.None);
            }
        }

        /// <summary>
        /// Level 11 of the game content is the last Singularity level there: two moves east reach
        /// the singularity.
        /// </summary>
        [Fact]
        public void FinishingTheLastLevelPlaysTheMontageAndTheEnding()
        {
            var loader = new TestXMLLoader(true);
            // The save makes group 1, level 1 both the last unlocked and the current level, and
            // marks it as not a bonus level.
            loader.Files["Levels.ini"] = "<LevelGroupCollection LastUnlockedGroupIndex='1' LastUnlockedLevelIndex='1' " +
                "CurrentGroupIndex='1' CurrentLevelIndex='1' IsBonusLevel='false'/>";
            var levels = new LevelGroupCollection(loader);
            using var scenes = new SceneManager(new ContentManager(_fixture.Game.Services, "Content"), levels, loader);
            NewSceneRequestedArgs.Instance.SceneType = SceneType.Splash;
            scenes.SetScene(NewSceneRequestedArgs.Instance);
            NewSceneRequestedArgs.Instance.SceneType = SceneType.Level;
            scenes.SetScene(NewSceneRequestedArgs.Instance);
            // This checks the test's premise before any moves are queued.
            Assert.Equal(LevelGoal.Singularity, levels.CurrentLevel.LevelGoal);

            PlayerController.Instance.AddAutoPilotMove(Direction.East);
            // Both moves are queued on the autopilot before any frame runs, and the player takes
            // them one after the other.
            PlayerController.Instance.AddAutoPilotMove(Direction.East);
            // Each montage part is a map of its own, drawn by a painter of its own.
            var montageParts = new HashSet<object>();
            // The budget is 60 * 600 = 36000 frames, ten minutes of game time, because the montage
            // and ending play out in full.
            var shown = RunUntil<EndingVictoryScene>(scenes, 60 * 600, scene =>
            {
                if (scene is EndingMontageScene montage)
                {
                    // The painters go into a HashSet, so a part shown over many frames is counted
                    // once.
                    montageParts.Add(montage.LevelPainter);
                }
            });

            Assert.Equal(new[] { typeof(ActiveLevelScene), typeof(LastLevelFinishScene), typeof(EndingMontageScene),
                typeof(EndingScene), typeof(EndingVictoryScene) }, shown);
            Assert.Equal(7, montageParts.Count);
        }
    }
}
