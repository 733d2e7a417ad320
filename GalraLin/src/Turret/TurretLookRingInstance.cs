/*
 * Cursor onto the shared TurretLookRing ring, starting at the West node; moving follows the node
 * links, so stepping wraps round the ring without end, and Direction, GameEvent and CurrentIndex
 * always reflect the current node.
 */
namespace GalraLin.Turret
{
  public class TurretLookRingInstance
  {
    public TurretLookRingInstance()
    {
      _currentNode
        = TurretLookRing.NodeMap[TurretLookRingDirection.West];
    }

    public Direction Direction
    {
      get
      {
        return _currentNode.Direction;
      }
    }

    public GameEvent GameEvent
    {
      get
      {
        return _currentNode.GameEvent;
      }
    }

    public int CurrentIndex
    {
      get
      {
        return _currentNode.Index;
      }
    }

    public void Move(TurretSpinDirection direction)
    {
      // Only Clockwise moves along Next; every other TurretSpinDirection value moves along
      // Previous.
      switch (direction)
      {
        case TurretSpinDirection.Clockwise:
          MoveClockwise();
          break;
        default:
          MoveCounterClockwise();
          break;
      }
    }

    public void MoveTo(TurretLookRingDirection direction)
    {
      _currentNode = TurretLookRing.NodeMap[direction];
    }

    public void MoveClockwise()
    {
      _currentNode = _currentNode.Next;
    }

    public void MoveCounterClockwise()
    {
      _currentNode = _currentNode.Previous;
    }

    private TurretLookRingNode _currentNode;
  }
}
