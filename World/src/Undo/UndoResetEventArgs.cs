/*
 * Publishes one shared, data-free instance on the EventAggregator. UndoMachine.Reset raises it
 * after setting UndoStep back to -1.
 */
namespace World.Undo
{
    using GalraLin.Events;
    public class UndoResetEventArgs
    {
        #region Fields

        private static readonly UndoResetEventArgs _instance = new UndoResetEventArgs();

        #endregion

        #region Methods

        public static void Raise()
        {
            EventAggregator.Publish(_instance);
        }
        #endregion
    }
}
