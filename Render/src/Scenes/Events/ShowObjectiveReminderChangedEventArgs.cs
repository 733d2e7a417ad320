/*
 * Publishes whether the objective reminder should be shown, overwriting and republishing a single
 * static instance on every call.
 */
using GalraLin.Events;

namespace Render.Scenes.Events
{
    public class ShowObjectiveReminderChangedEventArgs
    {
        private static ShowObjectiveReminderChangedEventArgs Instance = new ShowObjectiveReminderChangedEventArgs();

        public bool ShowObjectives { get; set; }

        public static void Raise(bool showObjectives)
        {
            Instance.ShowObjectives = showObjectives;

            GalraLin.Events.EventAggregator.Publish(Instance);
        }
    }
}
