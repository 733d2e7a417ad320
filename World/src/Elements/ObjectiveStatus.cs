namespace World.Elements
{
    /// <summary>
    /// The ObjectiveStatus has been setup to inform other classes about the 
    /// current state of objectives throughout the level.
    /// An Element can inform the parent level of its completion state through
    /// an ObjectiveStatus property and an ObjectiveStatusChanged event.
    /// The Level can then determine if the level is complete and display a 
    /// success message, or not.
    /// </summary>
    public enum ObjectiveStatus
    {
        /// <summary>
        /// An Incomplete ObjectiveStatus usually means that a puzzle has not been solved yet.
        /// If a lock does not match it's key, then
        /// the ObjectiveStatus of the lock should be Incomplete.
        /// </summary>
        Incomplete = 0,

        /// <summary>
        /// An Complete ObjectiveStatus usually means that an element has been positioned correctly.
        /// The event where a puzzle piece has been verified with a 
        /// puzzle response (block-to-lock) should initiate a Complete ObjectiveStatus.
        /// </summary>
        Complete = 1,

        /// <summary>
        /// A Failed ObjectiveStatus might pertain to a situation where the player has destroyed an
        /// objective Element. Can also include an objective that has been lost in liquid.
        /// </summary>
        Failed = 2
    }
}
