/*
 * Announces that a level is unlocking, and whether the level before it was solved, by filling one
 * shared static instance and publishing it.
 */
using GalraLin.Events;
using Render.Scenes.LevelSelection;

namespace Render.Scenes.Events
{
    public class LevelUnlockingEventArgs
    {
        private static LevelUnlockingEventArgs _instance = new LevelUnlockingEventArgs();

        public SelectableLevel Level { get; set; }

        public bool PreviousLevelSolved { get; set; }

        public static void Raise(SelectableLevel level, bool previousLevelSolved)
        {
            _instance.Level = level;
            _instance.PreviousLevelSolved = previousLevelSolved;

            EventAggregator.Publish(_instance);
        }
    }
}
