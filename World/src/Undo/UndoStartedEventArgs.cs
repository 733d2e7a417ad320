/*
 * Publishes one shared, data-free instance on the EventAggregator. UndoMachine.Undo raises it
 * after adjusting UndoStep and before UndoingEventArgs.
 */
namespace World.Undo
{
    using GalraLin.Events;
    public class UndoStartedEventArgs
    {
        #region Fields

        private static readonly UndoStartedEventArgs _instance = new UndoStartedEventArgs();
        #endregion
        #region Methods
        public static void Raise()
        {
            EventAggregator.Publish(_instance);
        }
        #endregion
    }
}
