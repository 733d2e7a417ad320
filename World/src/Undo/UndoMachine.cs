/*
 * Holds the global undo step counter and drives the undo cycle by publishing events.
 * CreateUndoStep advances the counter and raises AddUndoStateEventArgs. Undo lowers the counter,
 * then raises the started, undoing and finished events in that order. The class also hands out one
 * shared recycler per value type.
 */
namespace World.Undo
{
    using GalraLin.Events;
    using System;
    using System.Collections.Generic;
    
    public static class UndoMachine
    {
        #region Fields

        private static readonly Dictionary<Type, object> _recyclers = new Dictionary<Type, object>();
        private static bool _preserveLastUndoStep;
        #endregion

        #region Properties

        /// <summary>
        /// -1 means no step exists yet. TryCreateFirstUndoStep followed by two CreateUndoStep calls
        /// gives 2. Two Undo calls then bring it to 0, where IsUndoable turns false unless the
        /// preserve flag is set.
        /// </summary>
        internal static int UndoStep { get; private set; } = -1;

        public static bool IsUndoable
        {

            get { return UndoStep > 0 || _preserveLastUndoStep; }
        }

        public static bool IsUndoing { get; set; }

        public static bool IsUndoCommandLocked { get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// Allows Undo even at step 0 and makes the next Undo keep the current step instead of
        /// decrementing it. CreateUndoStep, Undo and Reset all clear the flag.
        /// </summary>
        public static void PreserveLastUndoStep()
        {
            _preserveLastUndoStep = true;  
        }
        
        public static void Reset()
        {
            _preserveLastUndoStep = false;  
            UndoStep = -1;
            UndoResetEventArgs.Raise();
        }

        public static void TryCreateFirstUndoStep()
        {
            if (UndoStep == -1)
            {
                CreateUndoStep();
            }
        }

        public static void CreateUndoStep()
        {
            _preserveLastUndoStep = false;
            UndoStep++;                        
            AddUndoStateEventArgs.Raise();
        }

        public static void Undo()
        {
            if (!IsUndoable || IsUndoCommandLocked)
                return;

            IsUndoing = true;
            if (UndoStep > 0 && !_preserveLastUndoStep)
            {
                UndoStep--;
            }

            _preserveLastUndoStep = false;
            UndoStartedEventArgs.Raise();
           
            UndoingEventArgs.Raise();

            IsUndoing = false;
            UndoFinishedEventArgs.Raise();
        }

        /// <summary>
        /// Creates the recycler for T on first request and returns that same instance afterwards,
        /// so every UndoStateStack&lt;T&gt; shares it.
        /// </summary>
        internal static UndoStateRecycler<T> GetUndoStateRecycler<T>()
        {
            object existing;
            UndoStateRecycler<T> recycler;

            if (!_recyclers.TryGetValue(typeof(T), out existing))
            {
                recycler = new UndoStateRecycler<T>();
                _recyclers.Add(typeof(T), recycler);
            }
            else
            {
                recycler = existing as UndoStateRecycler<T>;
            }

            return recycler;
        }
        #endregion
    }
}
