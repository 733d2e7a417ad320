/*
 * A tree that blocks both movement and sight; unlike Rock it stays flammable.
 */
namespace World.Elements.Obstacles
{
    using GalraLin;

    public class Tree : Element
    {
        public override GameObjectKind Category =>
            GameObjectKind.Tree;

        public Tree() : base(true)
        {
            BlocksSight = true;
            BlocksMovement = true;
        }
    }
}
