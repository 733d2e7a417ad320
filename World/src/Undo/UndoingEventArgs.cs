/*
 * Publishes one shared, data-free instance on the EventAggregator. UndoMachine.Undo raises it
 * between the started and finished events, while IsUndoing is true.
 */
namespace World.Undo
{
    using GalraLin.Events;
    public class UndoingEventArgs
    {
        #region Fields

        private static readonly UndoingEventArgs _instance = new UndoingEventArgs();

        #endregion

        #region Methods

        public static void Raise()
        {
            EventAggregator.Publish(_instance);
        }
        #endregion
    }
}
