/*
 * These tests drive a SceneManager from the splash scene with ActiveLevelSceneTests.RunUntil,
 * which updates the scenes until a condition holds or a frame budget runs out and reports whether
 * the condition was met. The first test waits for the title scene. The second queues autopilot
 * moves on level 00 and follows the level through its victory scene to the saved progress.
 */
using System;
using GalraLin;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Render.Scenes;
using Render.Scenes.LevelSelection;
using World.Elements.Player;
using Xunit;

namespace Render.Tests
{
    [Collection("Render")]
    public class SceneTests
    {
        private readonly GraphicsFixture _fixture;

        public SceneTests(GraphicsFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void TheSplashSceneRequestsTheTitleScene()
        {
            var loader = new TestXMLLoader(true);
            // The loader reads the game content and has no Levels.ini, so the collection starts
            // from level 00.
            using var scenes = new SceneManager(new ContentManager(_fixture.Game.Services, "Content"), new LevelGroupCollection(loader), loader);
            NewSceneRequestedArgs.Instance.SceneType = SceneType.Splash;
            scenes.SetScene(NewSceneRequestedArgs.Instance);
            Assert.IsType<SplashScene>(scenes.CurrentScene);

            // Ten seconds of frames: 60 * 10 = 600.
            Assert.True(ActiveLevelSceneTests.RunUntil(scenes, () => scenes.CurrentScene.SceneType == SceneType.Title, 60 * 10));
            Assert.IsType<TitleScene>(scenes.CurrentScene);
        }

        /// <summary>
        /// Level 00 of the game content: two moves east roll the egg into the nest, where it
        /// hatches, and the level scene asks for the victory scene. That scene ends on the level
        /// selection, which solves the level, moves on to the next and saves.
        /// </summary>
        [Fact]
        public void ALevelSceneWonByMovesGoesThroughItsVictoryToTheNextLevel()
        {
            var loader = new TestXMLLoader(true);
            var levels = new LevelGroupCollection(loader);
            using var scenes = new SceneManager(new ContentManager(_fixture.Game.Services, "Content"), levels, loader);
            NewSceneRequestedArgs.Instance.SceneType = SceneType.Splash;
            scenes.SetScene(NewSceneRequestedArgs.Instance);
            NewSceneRequestedArgs.Instance.SceneType = SceneType.Level;
            scenes.SetScene(NewSceneRequestedArgs.Instance);
            // Setting Level straight after Splash opens the current level, which on a fresh save
            // is 00.
            Assert.IsType<ActiveLevelScene>(scenes.CurrentScene);

            PlayerController.Instance.AddAutoPilotMove(Direction.East);
            PlayerController.Instance.AddAutoPilotMove(Direction.East);

            // The condition tests the SceneType, and the concrete class is checked on the next
            // line.
            Assert.True(ActiveLevelSceneTests.RunUntil(scenes, () => scenes.CurrentScene.SceneType == SceneType.Victory, 60 * 20));
            Assert.IsType<Render.Scenes.VictoryScenes.EggVictoryScene>(scenes.CurrentScene);

            // This waits on the current level's name instead of a scene, since the change of level
            // comes after the victory scene has played.
            Assert.True(ActiveLevelSceneTests.RunUntil(scenes, () => levels.CurrentLevel.GetLevelName() != "00", 60 * 20));
            Assert.Equal("01", levels.CurrentLevel.GetLevelName());
            Assert.Equal(LevelState.Solved, levels.LevelGroups[0].Levels[0].LevelState);
            // The save is XElement.ToString output, which writes attribute values in double
            // quotes, hence the escaped quotes.
            Assert.Contains("CurrentLevelIndex=\"1\"", loader.Files["Levels.ini"]);
        }
    }
}
