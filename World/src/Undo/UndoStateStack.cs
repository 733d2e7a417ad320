/*
 * History of one value of type T. Entries come from the recycler shared per T and are tagged with
 * the undo step at which they were recorded.
 */
namespace World.Undo
{
    using System.Collections.Generic;
    using System;

    public class UndoStateStack<T> : IUndoStateStack
    {
        #region Fields

        private readonly UndoStateRecycler<T> _recycler;
        private readonly Stack<UndoState<T>> _undoStates = new Stack<UndoState<T>>();

        #endregion

        #region Methods

        public UndoStateStack()
        {
            _recycler = UndoMachine.GetUndoStateRecycler<T>();
        }

        /// <summary>
        /// Values equal to the top entry under the default comparer are skipped, so an unchanged
        /// value keeps its earlier step number.
        /// </summary>
        public void AddUndoState(T value, int undoStep)
        {
            if(_undoStates.Count == 0 || !EqualityComparer<T>.Default.Equals(_undoStates.Peek().Value, value))
            {
                var undoState = _recycler.GetUndoState();
                undoState.UndoStep = undoStep;
                undoState.Value = value;
                _undoStates.Push(undoState);
            }
        }

        /// <summary>
        /// Pops and expires entries newer than undoStep but always keeps the oldest one. With
        /// entries at steps 0, 2 and 5, Undo(3) drops step 5 and returns the step-2 value; an empty
        /// stack gives default(T).
        /// </summary>
        public T Undo(int undoStep)
        {
            if (_undoStates.Count == 0)
            {
                return default(T);
            }

            while(undoStep < _undoStates.Peek().UndoStep && _undoStates.Count > 1)
            {
                _undoStates.Pop().Expire();
            }

            return _undoStates.Peek().Value;
        }

        public T Peek(int undoStep)
        {
            if(_undoStates.Count == 0)
            {
                return default(T);  
            }
            return _undoStates.Peek().Value;
        }

        /// <summary>
        /// Expires every entry, leaving the stack empty.
        /// </summary>
        public void Reset()
        {
            while(_undoStates.Count > 0)
            {
                _undoStates.Pop().Expire();
            }
        }

        #endregion
    }
}
