using System;

namespace World.Elements
{
    /// <summary>
    /// An IObjective is an item, status setup capability and change notification mechanism.
    /// Classes such as KeyBlockBase or LockBase can each be a different
    /// kind of IObjective.
    /// </summary>
    public interface IObjective
    {
        /// <summary>
        /// Implementations expose this read-only and raise ObjectiveStatusChanged only when the
        /// value actually changes.
        /// </summary>
        ObjectiveStatus ObjectiveStatus { get; }

        event EventHandler ObjectiveStatusChanged;
    }
}
