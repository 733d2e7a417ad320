/*
 * An undo record tagged with the step it belongs to, with UndoState<T> adding the stored value.
 * Expire notifies Expired subscribers and does nothing when there are none.
 */
namespace World.Undo
{
    using System;

    public class UndoState<T> : UndoState
    {
        #region  Properties

        public T Value { get; set; }

        #endregion
    }

    public abstract class UndoState
    {
        #region Events

        public event EventHandler Expired;

        #endregion

        #region  Properties

        public int UndoStep { get; set; }

        #endregion

        #region Methods

        public void Expire()
        {
            Expired?.Invoke(this, EventArgs.Empty);
        }
        #endregion
    }
}
