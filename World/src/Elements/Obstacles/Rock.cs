/*
 * A rock that blocks movement and sight, and cannot burn.
 */
namespace World.Elements.Obstacles
{
    using GalraLin;

    public class Rock : Element
    {
        public override GameObjectKind Category =>
            GameObjectKind.Rock;

        public Rock() : base(false)
        {
            BlocksSight = true;
            BlocksMovement = true;
            IsFlammable = false;
        }
    }
}
