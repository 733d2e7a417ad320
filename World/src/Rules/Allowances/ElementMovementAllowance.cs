using GalraLin;
using World.Elements;

namespace World.Rules.Allowances
{
    /// <summary>
    /// The ElementMovementAllowance delegate allows us to anticipate when a movement will occur and to 
    /// check a set of rules about whether the movement is allowed to validate or cancel movement during
    /// the process of instructing an Element, normally a PlayerControlled element, to move throughout the level.
    /// </summary>
    public delegate bool ElementMovementAllowance(Element movingElement, Element blockingElement, Direction direction, MovementType movementType = default(MovementType));
}
