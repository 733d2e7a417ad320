namespace World.Elements.Blocks
{
    /// <summary>
    /// A lock block, activated by a blue key block.
    /// </summary>
    public class BlueLock : LockBase
    {
        public override GalraLin.GameObjectKind Category => GalraLin.GameObjectKind.BlueLock;

        /// <summary>
        /// Only blue key blocks activate this lock, matching BlueKeyBlock.
        /// </summary>
        public override GalraLin.GameObjectKind ActivatorKind => GalraLin.GameObjectKind.BlueKeyBlock;
    }
}
