/*
 * Predicates sharing the ElementMovementAllowance signature that decide whether movingElement may
 * proceed despite blockingElement in a given direction. StandardAllowances is built once in the
 * static constructor and holds only CollinearMovement; Push and Eat are not in that list.
 */
namespace World.Rules.Allowances
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using World.Elements.Player;

    using Element = World.Elements.Element;


    public static class ElementMovementAllowances
    {
        #region Constructors

        public static ReadOnlyCollection<ElementMovementAllowance> StandardAllowances { get; private set; }

        static ElementMovementAllowances()
        {
            StandardAllowances = new ReadOnlyCollection<ElementMovementAllowance>(new List<ElementMovementAllowance>()
            {
                new ElementMovementAllowance(CollinearMovement)
            });
        }
        #endregion

        #region Methods

        /// <summary>
        /// Passes when the blocker is already travelling the same way from a different map
        /// location, so the mover can follow it. movementType is not consulted here.
        /// </summary>
        public static bool CollinearMovement(Element movingElement, Element blockingElement, GalraLin.Direction direction, GalraLin.MovementType movementType = GalraLin.MovementType.Involuntary)
        {
            if (blockingElement.IsMoving == true &&
                blockingElement.DirectionMoving == direction &&
                blockingElement.MapLocation != movingElement.MapLocation)
                return true;

            return false;
        }

        /// <summary>
        /// Every condition must hold. The blocker is not the mover's grabber, is standing still and
        /// is pushable. It is also not a non-idle Veltatia, and it can itself move in direction,
        /// given movingElement, null and movementType.
        /// </summary>
        public static bool Push(Element movingElement, Element blockingElement, GalraLin.Direction direction, GalraLin.MovementType movementType = GalraLin.MovementType.Involuntary)
        {
            if (blockingElement != movingElement.Grabber &&
                blockingElement.IsMoving == false &&
                blockingElement.IsPushable == true &&
                IsElementNonPlayerOrIdlePlayer(blockingElement) &&
                blockingElement.CanMove(direction,movingElement, null, movementType))
                return true;

            return false;
        }

        /// <summary>
        /// Decided solely by the blocker's category; direction and movementType are ignored.
        /// </summary>
        public static bool Eat(Element movingElement, Element blockingElement, GalraLin.Direction direction, GalraLin.MovementType movementType = GalraLin.MovementType.Involuntary)
        {
            if (blockingElement.Category == GalraLin.GameObjectKind.Food)
                return true;

            return false;
        }

        /// <summary>
        /// Because the || short-circuits, the cast and IsIdle are reached only for elements whose
        /// category is Veltatia.
        /// </summary>
        public static bool IsElementNonPlayerOrIdlePlayer(Element element)
        {
            // Every element whose category is Player is cast to Veltatia here.
            return element.Category != GalraLin.GameObjectKind.Veltatia || (element as Veltatia).IsIdle;
        }

        #endregion
    }
}
