/*
 * Publishes level-change notices through EventAggregator, reusing one shared static instance whose
 * Level is overwritten before each publish.
 */
using GalraLin.Events;

namespace Render.Scenes.LevelSelection
{
    public class CurrentLevelChangedEventArgs
    {
        static CurrentLevelChangedEventArgs Instance = new CurrentLevelChangedEventArgs();

        public SelectableLevel Level { get; set; }

        public static void Raise (SelectableLevel level)
        {
            Instance.Level = level;
            EventAggregator.Publish(Instance);
        }
    }
}
