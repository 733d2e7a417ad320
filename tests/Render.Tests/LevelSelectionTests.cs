/*
 * These tests complete levels through LevelSelectionMenu.CompleteCurrentLevel on the group 0 that
 * LevelTests.GroupZeroLoader builds from the food level. They record every LevelUnlockingEventArgs
 * the shared EventAggregator raises and check the levels' states in memory. A second
 * LevelGroupCollection then loads from the same loader, whose Files hold the save as text, to show
 * what the next start reads back. The handler is unsubscribed in a finally block so it does not
 * stay on the shared aggregator when completion throws.
 */
using System.Collections.Generic;
using GalraLin.Events;
using Render.Scenes.Events;
using Render.Scenes.LevelSelection;
using Xunit;

namespace Render.Tests
{
    [Collection("Render")]
    public class LevelSelectionTests
    {
        /// <summary>
        /// Each entry is the unlocked level's name and whether the level before it was solved
        /// rather than skipped.
        /// </summary>
        private readonly List<(string level, bool previousSolved)> _unlocks = new List<(string, bool)>();

        private void OnUnlocking(LevelUnlockingEventArgs e)
        {
            // Only the name is stored, so the assertions compare plain tuples.
            _unlocks.Add((e.Level.GetLevelName(), e.PreviousLevelSolved));
        }

        /// <summary>
        /// The menu needs the main menu's visuals, which ContentLoader reads from the game content.
        /// </summary>
        private static ContentLoader LoadMenuContent(TestXMLLoader loader)
        {
            // The ContentLoader reads through the test loader, so with game content enabled it
            // finds the MainMenu visuals on disk.
            var contentLoader = new ContentLoader(loader);
            contentLoader.Load("MainMenu", false);
            // The caller owns the returned loader and disposes it with a using declaration.
            return contentLoader;
        }

        [Fact]
        public void SolvingTheCurrentLevelUnlocksTheNextAndSavesIt()
        {
            var loader = LevelTests.GroupZeroLoader(true);
            using var contentLoader = LoadMenuContent(loader);
            var levels = new LevelGroupCollection(loader);
            // Load is called before the menu is built on the collection.
            levels.Load();
            var menu = new LevelSelectionMenu(levels, true);
            EventAggregator.Subscribe<LevelUnlockingEventArgs>(OnUnlocking);
            try
            {
                // Passing true completes level 00 as solved, so the single unlock of 01 arrives
                // with previousSolved set to true.
                menu.CompleteCurrentLevel(true);
            }
            finally
            {
                EventAggregator.Unsubscribe<LevelUnlockingEventArgs>(OnUnlocking);
            }

            Assert.Equal(new[] { ("01", true) }, _unlocks);
            Assert.Equal(LevelState.Solved, levels.LevelGroups[0].Levels[0].LevelState);
            // Completing a level moves the current level on to the next one in the group.
            Assert.Same(levels.LevelGroups[0].Levels[1], levels.CurrentLevel);
            Assert.Same(levels.CurrentLevel, menu.LastUnlockedLevel);

            // The next start reads the progress back.
            var reloaded = new LevelGroupCollection(loader);
            reloaded.Load();
            Assert.Equal(LevelState.Solved, reloaded.LevelGroups[0].Levels[0].LevelState);
            Assert.Equal(LevelState.Available, reloaded.LevelGroups[0].Levels[1].LevelState);
            // Only the level right after the solved one opens, and 02 stays locked.
            Assert.Equal(LevelState.Locked, reloaded.LevelGroups[0].Levels[2].LevelState);
            Assert.Equal("01", reloaded.CurrentLevel.GetLevelName());

            // These are disposed only if every assertion above passes.
            menu.Dispose();
            levels.Dispose();
            reloaded.Dispose();
        }

        [Fact]
        public void SkippingThroughAGroupCompletesItsLevelsAndUnlocksItsBonusLevels()
        {
            var loader = LevelTests.GroupZeroLoader(true);
            using var contentLoader = LoadMenuContent(loader);
            var levels = new LevelGroupCollection(loader);
            levels.Load();
            var menu = new LevelSelectionMenu(levels, false);
            var group = levels.LevelGroups[0];
            EventAggregator.Subscribe<LevelUnlockingEventArgs>(OnUnlocking);
            try
            {
                // Five skips pass 00 through 04, and the bonus level stays locked before each of
                // them.
                for (int i = 0; i < 5; i++)
                {
                    Assert.Equal(LevelState.Locked, group.BonusLevels[0].LevelState);
                    menu.CompleteCurrentLevel(false);
                }
                // Skipping the group's last level completes the group.
                Assert.Equal("05", levels.CurrentLevel.GetLevelName());
                // The sixth skip, of 05, is the group's last level.
                menu.CompleteCurrentLevel(false);
            }
            finally
            {
                EventAggregator.Unsubscribe<LevelUnlockingEventArgs>(OnUnlocking);
            }

            // A skip reports false for the previous level, so the first unlock is ("01", false)
            // and the fifth is ("05", false).
            Assert.Equal(("01", false), _unlocks[0]);
            Assert.Equal(("05", false), _unlocks[4]);
            Assert.All(group.Levels, l => Assert.Equal(LevelState.Complete, l.LevelState));
            // All three bonus levels open together once every level of the group is complete.
            Assert.All(group.BonusLevels, l => Assert.Equal(LevelState.Available, l.LevelState));

            // The next start has the next group's first level, and only that one, open.
            var reloaded = new LevelGroupCollection(loader);
            reloaded.Load();
            Assert.Equal(LevelState.Available, reloaded.LevelGroups[1].Levels[0].LevelState);
            // The new group opens one level at a time: 10 is available and 11 is still locked.
            Assert.Equal(LevelState.Locked, reloaded.LevelGroups[1].Levels[1].LevelState);

            menu.Dispose();
            levels.Dispose();
            reloaded.Dispose();
        }
    }
}
