using System;
using System.Collections.Generic;

namespace World.Undo
{
    /// <summary>
    /// Stores removed UndoState objects so they can be reused.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal class UndoStateRecycler<T> : IDisposable
    {
        /// <summary>
        /// Pool of expired states waiting to be handed out again.
        /// </summary>
        private Stack<UndoState<T>> _recycledStates = new Stack<UndoState<T>>();

        /// <summary>
        /// If there's any recycled states left, pop it off,
        /// otherwise create a new UndoState.
        /// </summary>
        /// <returns></returns>
        public UndoState<T> GetUndoState()
        {
            UndoState<T> state;
            if (_recycledStates.Count > 0)
            {
                state = _recycledStates.Pop();
            }
            else
            {
                state = new UndoState<T>();
                // Attached only when a state is first created. Reused states keep this handler, so
                // each one returns to the pool every time it expires.
                state.Expired += UndoState_Expired;
            }
            return state;
        }

        /// <summary>
        /// When an UndoState expires, store it so it can be reused.
        /// </summary>
        /// <param name="sender">The expired undo state.</param>
        /// <param name="e"></param>
        void UndoState_Expired(object sender, EventArgs e)
        {
            _recycledStates.Push(sender as UndoState<T>);
        }

        #region IDisposable implementation

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && _recycledStates != null)
            {
                // Only states currently in the pool are detached here. States still handed out
                // keep the handler.
                while (_recycledStates.Count > 0)
                {
                    _recycledStates.Pop().Expired -= UndoState_Expired;
                }
                _recycledStates = null;
            }
        }

        #endregion
    }
}
