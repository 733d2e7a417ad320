/*
 * Publishes a request to start a level through the event aggregator, reusing one static instance
 * whose fields each Raise overwrites before publishing.
 */
using GalraLin.Events;
using Render.Scenes.LevelSelection;

namespace Render.Scenes.Events
{
    public class LevelRequestedStartEventArgs
    {
        /// <summary>
        /// Shared by every Raise call, so no new object is made per event.
        /// </summary>
        private static LevelRequestedStartEventArgs _instance = new LevelRequestedStartEventArgs();

        private SelectableLevel _level;

        public SelectableLevel Level { set { _level = value; } }
        public bool IsLastUnlockedLevel { get; set; }

        public static void Raise(SelectableLevel level, bool isLastUnlockedLevel)
        {
            _instance.Level = level;
            _instance.IsLastUnlockedLevel = isLastUnlockedLevel;

            EventAggregator.Publish(_instance);
        }
    }
}
