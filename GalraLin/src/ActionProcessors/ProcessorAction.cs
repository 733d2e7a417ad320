/*
 * Pairs an action with a countdown. The remaining time starts at zero, or at a given delay, and
 * each Update call subtracts the elapsed time. Nothing clamps the result, so an overshoot leaves a
 * negative TimeRemaining.
 */
using System;

namespace GalraLin.ActionProcessors
{
    public class ProcessorAction
    {
        #region Public Properties

        public TimeSpan TimeRemaining { get; private set; }
        public Action Action { get; private set; }

        #endregion Public Properties

        #region Constructors

        public ProcessorAction(Action action)
        {
            Action = action;
            TimeRemaining = TimeSpan.Zero;
        }

        public ProcessorAction(Action action, TimeSpan delay)
        {
            Action = action;
            TimeRemaining = delay;
        }

        #endregion Constructors

        #region Public Methods

        public void Update(TimeSpan timeElapsed)
        {
            TimeRemaining -= timeElapsed;
        }

        #endregion Public Methods
    }
}
