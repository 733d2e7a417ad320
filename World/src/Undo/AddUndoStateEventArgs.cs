/*
 * Publishes one shared, data-free instance on the EventAggregator. UndoMachine.CreateUndoStep
 * raises it right after incrementing UndoStep.
 */
namespace World.Undo
{
    using GalraLin.Events;

    public class AddUndoStateEventArgs
    {
        #region  Fields

        private static readonly AddUndoStateEventArgs _instance = new AddUndoStateEventArgs();

        #endregion

        #region Methods

        public static void Raise()
        {
            EventAggregator.Publish(_instance);
        }
        #endregion
    }
}
