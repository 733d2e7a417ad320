
/*
 * Identifies a blue key block by its category and names BlueLock as its activator kind.
 */
namespace World.Elements.Blocks
{
    /// <summary>
    /// A key block.
    /// </summary>
    public class BlueKeyBlock : KeyBlockBase
    {
        public override GalraLin.GameObjectKind Category => GalraLin.GameObjectKind.BlueKeyBlock;

        protected override GalraLin.GameObjectKind ActivatorKind => GalraLin.GameObjectKind.BlueLock;
    }
}
