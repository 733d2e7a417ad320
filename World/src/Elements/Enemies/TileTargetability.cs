namespace World.Elements.Enemies
{
    /// <summary>
    /// A TileTargetability designates a tile where a Group, or an Element that is not part
    /// of Group, can potentially be targeted by a SnapTrap or an attacking Enemy like a
    /// devouring goat. These members of the enum can be assigned to individual map locations
    /// using the int indexer property in Level->GameMap
    /// </summary>
    public enum TileTargetability
    {
        /// <summary>
        /// An enemy will target it with it's Bubble in front of it, for example, but
        /// will not target in with its Move.
        /// </summary>
        Interesting,
        /// <summary>
        /// Applies to almost any kind of event, whether a Bubble or Move is present.
        /// </summary>
        Targetable,
        /// <summary>
        /// The player has been spotted by the enemy, and all else can be ignored.
        /// </summary>
        PlayerFound,
        /// <summary>
        /// A tile with element on it that is not considered to be among "The Group" that
        /// is available in the level. A level has keys, locks, doors, enemies, fences,
        /// stoned blocks, floppy blocks -- or whatever is dropped into the Elements directory.
        /// The 'Group' is specified by a level file such as level keedle and it contains the
        /// line: 
        /// 
        /// Group 2,7|4,12|4,2|4,12|4,2|3,12|5,2|3,12|5,2,4,12,2,8,4,2,8
        /// 
        /// Which contains Location-Type pairs. There are 15 locations mentioned with the group.
        /// Those memebers are said to be 'in the group' and will behave differently in the puzzle
        /// according to the rules in the game. Also see EnemyKind
        /// </summary>
        Terminal
    }
}
