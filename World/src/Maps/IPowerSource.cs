using System;

namespace World.Maps
{
    /// <summary>
    /// An element may be a power source, in contrast to an element that is a sink
    /// or a receiver. Examples include a gas can or a pipe that receives heat and
    /// can give heat in proper circumstances. Another example is a ForceField
    /// that outputs or accepts electricity.
    /// </summary>
    public interface IPowerSource
    {
        /// <summary>
        /// The IsPoweredChanged event will notify other classes when power should start
        /// or stop being applied from a source.
        /// </summary>
        event EventHandler IsPoweredChanged;

        /// <summary>
        /// An element may set or respond to its IsPowered state to determine if it should
        /// supply its resources to another element, or take resources from a source element.
        /// </summary>
        bool IsPowered { get; }

    }
}
