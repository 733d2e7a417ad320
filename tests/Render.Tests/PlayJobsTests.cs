using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FenraTro;
using GalraLin;
using GalraLin.Events;
using Layout;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Render.IOControllers;
using Render.Scenes;
using Render.Scenes.LevelSelection;
using Render.Settings;
using Render.TextWriter;
using VisualCore;
using VisualCore.Particles;
using World.Elements.Player;
using World.Undo;
using Xunit;

namespace Render.Tests
{
    /// <summary>
    /// Jobs of play driven by the player's input as the game reads it: hotkeys, the menu
    /// navigation and a touch on the on-screen pad, on the levels of the game content.
    /// </summary>
    [Collection("Render")]
    public class PlayJobsTests
    {
        private static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.0 / 60));

        /// <summary>
        /// A save with group 0 done (level 00 solved) and level 10 of group 1 unlocked and current.
        /// </summary>
        private const string GroupOneSave =
            "<LevelGroupCollection LastUnlockedGroupIndex='1' LastUnlockedLevelIndex='0' CurrentGroupIndex='1' CurrentLevelIndex='0'>" +
            "<SelectableLevels><SelectableLevel GroupIndex='0' LevelIndex='0'/></SelectableLevels></LevelGroupCollection>";

        private readonly GraphicsFixture _fixture;

        public PlayJobsTests(GraphicsFixture fixture)
        {
            _fixture = fixture;
        }

        private static Point Location(ActiveLevelScene scene, PreferredCharacter character)
        {
            return scene.LevelPainter.Level.Elements.OfType<Veltatia>().First(v => v.Character == character).MapLocation;
        }

        /// <summary>
        /// Holds the key for one frame of the scenes and the menu navigation, then lets it go.
        /// </summary>
        private static void Tap(SceneManager scenes, Keys key)
        {
            ActorTests.SetKeys(key);
            ButtonNavigator.Instance.Update(Frame);
            scenes.Update(Frame);
            ActorTests.SetKeys();
            // Long enough for the navigation's repeat cooldown to run out.
            for (int i = 0; i < 20; i++)
            {
                ButtonNavigator.Instance.Update(Frame);
                scenes.Update(Frame);
            }
        }

        private static void SetTouches(params Vector2[] positions)
        {
            var touches = positions.Select((p, i) => new TouchLocation(i + 1, TouchLocationState.Pressed, p)).ToArray();
            typeof(TouchStateHolder).GetProperty(nameof(TouchStateHolder.TouchCollection)).SetValue(null, new TouchCollection(touches));
            PokeStateHolder.Update();
        }

        /// <summary>
        /// Level 01 (Wimble): a move east eats the food; space, the undo button's hotkey, puts
        /// Wimble back and the food with it.
        /// </summary>
        [Fact]
        public void TheUndoHotkeyTakesBackTheLastMove()
        {
            var loader = new TestXMLLoader(true);
            loader.Files["Levels.ini"] = "<LevelGroupCollection LastUnlockedLevelIndex='1' CurrentLevelIndex='1'/>";
            using var levels = new LevelGroupCollection(loader);
            using var scenes = ActiveLevelSceneTests.StartLevel(_fixture, levels, loader);
            var scene = Assert.IsType<ActiveLevelScene>(scenes.CurrentScene);
            var start = Location(scene, PreferredCharacter.Wimble);
            Func<int> foods = () => scene.LevelPainter.Level.Elements.Count(e => e.Category == GameObjectKind.Food);
            Assert.Equal(1, foods());

            PlayerController.Instance.AddAutoPilotMove(Direction.East);
            Assert.True(ActiveLevelSceneTests.RunUntil(scenes, () => UndoMachine.IsUndoable && !PlayerController.Instance.IsAutoPilotEnabled, 60 * 2));
            Assert.NotEqual(start, Location(scene, PreferredCharacter.Wimble));

            Tap(scenes, Keys.Space);
            Assert.True(ActiveLevelSceneTests.RunUntil(scenes, () => Location(scene, PreferredCharacter.Wimble) == start, 60 * 2));
            Assert.Equal(1, foods());
        }

        /// <summary>
        /// Level 10 has Wark and Wimble, Wark first. X, the Wark button's hotkey, hands input to
        /// Wimble: the next move is Wimble's, and the Wimble button takes over.
        /// </summary>
        [Fact]
        public void TheSwitchHotkeyHandsTheMovesToTheOtherCharacter()
        {
            var loader = new TestXMLLoader(true);
            loader.Files["Levels.ini"] = GroupOneSave;
            using var levels = new LevelGroupCollection(loader);
            using var scenes = ActiveLevelSceneTests.StartLevel(_fixture, levels, loader);
            var scene = Assert.IsType<ActiveLevelScene>(scenes.CurrentScene);
            Assert.Equal("10", levels.CurrentLevel.GetLevelName());
            var wark = Location(scene, PreferredCharacter.Wark);
            var wimble = Location(scene, PreferredCharacter.Wimble);

            Tap(scenes, Keys.X);
            Assert.Equal(PreferredCharacter.Wimble, PlayerController.Instance.InputCharacter);
            Assert.True(scene.ActiveLevelUI.WimbleButton.IsVisible);
            Assert.False(scene.ActiveLevelUI.WarkButton.IsVisible);

            PlayerController.Instance.AddAutoPilotMove(Direction.East);
            Assert.True(ActiveLevelSceneTests.RunUntil(scenes, () => Location(scene, PreferredCharacter.Wimble) != wimble, 60 * 2));
            Assert.Equal(wimble + new Point(1, 0), Location(scene, PreferredCharacter.Wimble));
            Assert.Equal(wark, Location(scene, PreferredCharacter.Wark));
        }

        /// <summary>
        /// The level selection opened from the main menu by keys shows the current level's group;
        /// its arrows page to group 0 (all done, 00 with its ribbon) and back to group 1 (10
        /// open, 11 locked).
        /// </summary>
        [Fact]
        public void TheLevelSelectionPagesBetweenGroupsShowingTheirStates()
        {
            var loader = new TestXMLLoader(true);
            loader.Files["Levels.ini"] = GroupOneSave;
            var levels = new LevelGroupCollection(loader);
            var content = new ContentManager(_fixture.Game.Services, "Content");
            TextWriterFactory.ContentManager = content;
            using var scenes = new SceneManager(content, levels, loader);
            NewSceneRequestedArgs.Instance.SceneType = SceneType.Splash;
            scenes.SetScene(NewSceneRequestedArgs.Instance);
            // A scene drops its focus before it is left; scenes of earlier tests were only disposed.
            ButtonNavigator.Instance.UnFocus(false);
            ButtonNavigationState.EnableButtonNavigation(ButtonNavigationKind.Keyboard);
            NewSceneRequestedArgs.Instance.SceneType = SceneType.MainMenu;
            scenes.SetScene(NewSceneRequestedArgs.Instance);
            var ribbons = new List<Positionable>();
            Action<ParticleCuedEventArgs> onParticle = e => ribbons.Add(e.Target);
            EventAggregator.Subscribe(onParticle);
            try
            {
                // From the focused resume button west to level select, then into the grid.
                Tap(scenes, Keys.Left);
                Tap(scenes, Keys.Enter);
                var menu = LayoutManager.CorePanel.Children.OfType<ItemsPanel>().SelectMany(p => p.Children).OfType<LevelSelectionMenu>().Single();
                var grid = menu.LevelSelectButtonGroup;
                Func<int, int, LockableLevelButton> button = (x, y) => (LockableLevelButton)grid.GetNavigationNode(x, y).Item;
                Assert.Same(levels.LevelGroups[1], grid.LevelGroup);

                // Level 10 sits at the west edge: one more step west is the previous-group arrow.
                ribbons.Clear();
                Tap(scenes, Keys.Left);
                Tap(scenes, Keys.Enter);
                Assert.Same(levels.LevelGroups[0], grid.LevelGroup);
                Assert.True(Enumerable.Range(0, 6).All(i => button(i % 3, i / 3).IsEnabled));
                Assert.True(button(0, 2).IsEnabled);
                var solved = (BackAndFrontPaintablePresenter)button(0, 0).Content;
                Assert.Equal(new Positionable[] { solved.Background.Paintable }, ribbons);

                // Back into the grid, across to its east edge and on to the next-group arrow.
                foreach (var key in new[] { Keys.Right, Keys.Right, Keys.Right, Keys.Right, Keys.Enter })
                {
                    Tap(scenes, key);
                }
                Assert.Same(levels.LevelGroups[1], grid.LevelGroup);
                Assert.True(button(0, 0).IsEnabled);
                Assert.False(button(1, 0).IsEnabled);
                Assert.Equal(LevelState.Locked, button(1, 0).Level.LevelState);
            }
            finally
            {
                EventAggregator.Unsubscribe(onParticle);
                ActorTests.SetKeys();
                ButtonNavigator.Instance.UnFocus(false);
                ButtonNavigationState.EnableButtonNavigation(ButtonNavigationKind.None);
            }
        }

        /// <summary>
        /// With the Dpad touch scheme the level shows the pad; a touch on its east side moves Wark
        /// east.
        /// </summary>
        [Fact]
        public void ATouchOnThePadMovesTheCharacter()
        {
            // The movement controllers follow the settings they were first made with, which a
            // test that starts the settings again no longer holds as GameSettings.Instance.
            var controllerSettings = (GameSettings)typeof(CharacterMovementController)
                .GetField("_gameSettings", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(CharacterMovementController.Instance);
            controllerSettings.TouchControl = GameSettings.Instance.TouchControl = TouchControl.Dpad;
            var loader = new TestXMLLoader(true);
            using var levels = new LevelGroupCollection(loader);
            using var scenes = ActiveLevelSceneTests.StartLevel(_fixture, levels, loader);
            var scene = Assert.IsType<ActiveLevelScene>(scenes.CurrentScene);
            var start = Location(scene, PreferredCharacter.Wark);
            try
            {
                var pad = CharacterMovementController.Instance.FourButtonMovement.DpadControl;
                var box = pad.DestinationRectangle;
                box.Offset(pad.Translation);
                Assert.True(pad.IsVisible && box.Width > 0);
                var environment = RenderUtilities.CurrentEnvironment;
                SetTouches(new Vector2((box.Right - 2) * environment.XScale, box.Center.Y * environment.YScale));

                Assert.True(ActiveLevelSceneTests.RunUntil(scenes, () => Location(scene, PreferredCharacter.Wark) != start, 60 * 2));
                Assert.Equal(start + new Point(1, 0), Location(scene, PreferredCharacter.Wark));
            }
            finally
            {
                SetTouches();
                controllerSettings.TouchControl = GameSettings.Instance.TouchControl = TouchControl.Swipe;
            }
        }
    }
}
