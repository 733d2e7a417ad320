/*
 * Publishes one shared, data-free instance on the EventAggregator. UndoMachine.Undo raises it
 * last, after IsUndoing is cleared.
 */
namespace World.Undo
{
    using GalraLin.Events;

    public class UndoFinishedEventArgs
    {
        #region Fields

        private static readonly UndoFinishedEventArgs _instance = new UndoFinishedEventArgs();

        #endregion

        #region Methods

        public static void Raise()
        {
            EventAggregator.Publish(_instance);
        }
        #endregion
    }
}
