/*
 * Keeps one typed undo stack per property name, created on the first value recorded under that
 * name, and reads values back at the current UndoMachine.UndoStep. It subscribes to the
 * aggregator's undo events in its constructor and relays each as a plain event to its owner,
 * except the reset event, which resets every stack. Dispose removes those subscriptions and resets
 * the stacks.
 */
using GalraLin.Events;
using System.Collections.Generic;
using System;

namespace World.Undo
{
    /// <summary>
    /// IMPORTANT!!! Objects that need undo state handling, create the UndoStateManager
    /// as a private member of that object & dispose of it as such, don't make it public.
    /// This is because it will hold the same undo states across restarts since
    /// it's public property is only re-created as a normal member variable
    /// and not through a constructor.
    /// </summary>
    public class UndoStateManager : IDisposable
    {
        public event EventHandler UndoStateAddRequested;
        public event EventHandler Undoing;
        public event EventHandler UndoStarted;
        public event EventHandler UndoFinished;

        /// <summary>
        /// The T of the first AddUndoState under a name fixes that stack's type; later adds, Undo
        /// and Peek for the name must use the same T because each casts to UndoStateStack&lt;T&gt;.
        /// </summary>
        private Dictionary<string, IUndoStateStack> _undoStateStackMap = new Dictionary<string, IUndoStateStack>();

        public UndoStateManager()
        {
            EventAggregator.Subscribe<AddUndoStateEventArgs>(AddUndoState);
            EventAggregator.Subscribe<UndoingEventArgs>(OnUndoing);
            EventAggregator.Subscribe<UndoStartedEventArgs>(OnUndoStarted);
            EventAggregator.Subscribe<UndoFinishedEventArgs>(OnUndoFinished);
            EventAggregator.Subscribe<UndoResetEventArgs>(OnUndoReset);
        }

        public void Reset()
        {
            // Stacks are reset in place, so their names stay in the map and keep their types.
            foreach (var undoStack in _undoStateStackMap.Values)
            {
                undoStack.Reset();
            }
        }

        public void AddUndoState<T>(T value, string propertyName)
        {
            // Records at the current step taken from UndoMachine.UndoStep.
            AddUndoState(value, propertyName, UndoMachine.UndoStep);
        }

        public void AddUndoState<T>(T value, string propertyName, int undoStep)
        {
            if (!_undoStateStackMap.TryGetValue(propertyName, out IUndoStateStack undoStateStack))
            {
                undoStateStack = new UndoStateStack<T>();
                _undoStateStackMap[propertyName] = undoStateStack;
            }

            (undoStateStack as UndoStateStack<T>).AddUndoState(value, undoStep);
        }

        public T Undo<T>(string propertyName)
        {
            if (!_undoStateStackMap.TryGetValue(propertyName, out IUndoStateStack undoStateStack))
            {
                // No value was ever recorded under this name, so the caller gets default(T), such
                // as 0 for int or null for a reference type.
                return default(T);
            }

            return (undoStateStack as UndoStateStack<T>).Undo(UndoMachine.UndoStep);
        }

        public T Peek<T>(string propertyName)
        {
            if (!_undoStateStackMap.TryGetValue(propertyName, out IUndoStateStack undoStateStack))
            {
                return default(T);
            }

            return (undoStateStack as UndoStateStack<T>).Peek(UndoMachine.UndoStep);
        }

        private void AddUndoState(AddUndoStateEventArgs e)
        {
            // The event args carry nothing forward; listeners only learn that an undo state should
            // be added.
            UndoStateAddRequested?.Invoke(this, EventArgs.Empty);
        }

        private void OnUndoing(UndoingEventArgs e)
        {
            Undoing?.Invoke(this, EventArgs.Empty);
        }

        private void OnUndoStarted(UndoStartedEventArgs e)
        {
            UndoStarted?.Invoke(this, EventArgs.Empty);
        }

        private void OnUndoFinished(UndoFinishedEventArgs e)
        {
            UndoFinished?.Invoke(this, EventArgs.Empty);
        }

        private void OnUndoReset(UndoResetEventArgs e)
        {
            Reset();
        }

        #region IDisposable implementation

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Without unsubscribing, a disposed manager would go on raising its events and
            // resetting its stacks when undo events arrive.
            if (disposing)
            {
                EventAggregator.Unsubscribe<AddUndoStateEventArgs>(AddUndoState);
                EventAggregator.Unsubscribe<UndoingEventArgs>(OnUndoing);
                EventAggregator.Unsubscribe<UndoStartedEventArgs>(OnUndoStarted);
                EventAggregator.Unsubscribe<UndoFinishedEventArgs>(OnUndoFinished);
                EventAggregator.Unsubscribe<UndoResetEventArgs>(OnUndoReset);
                Reset();
            }
        }

        #endregion
    }
}
