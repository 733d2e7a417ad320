/*
 * Builds once, in the static constructor, a closed doubly linked ring of TurretLookRingNode
 * objects, one per TurretLookRingDirection value, each tagged with a compass Direction, a
 * GameEvent and its ring position. It publishes read-only maps from ring direction to node, from
 * cardinal Direction to ring index and from cardinal Direction to ring direction, and computes the
 * shorter signed step count between two ring indices. TurretLookRingInstance walks this shared
 * ring.
 */
namespace GalraLin.Turret
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;

  public static class TurretLookRing
  {
    public static ReadOnlyDictionary<TurretLookRingDirection, TurretLookRingNode> NodeMap
    {
      get;
      private set;
    }

    public static ReadOnlyDictionary<Direction, int> CardinalDirectionToIndexMap
    {
      get;
      private set;
    }

    public static ReadOnlyDictionary<Direction, TurretLookRingDirection> CardinalDirectionToTurretLookRingDirection
    {
      get;
      private set;
    }

    static TurretLookRing()
    {
      // Twelve entries; (int)direction indexes this table and the next one, so each enum value has
      // to fall within 0 to 11.
      _turretLookRingDirectionToDirectionMap
        = new List<Direction>()
        {
          // Entries are indexed by the values of TurretLookRingDirection.

          Direction.North,
          Direction.East,
          Direction.East,
          Direction.East,
          Direction.East,
          Direction.East,
          Direction.South,
          Direction.West,
          Direction.West,
          Direction.West,
          Direction.West,
          Direction.West,
        };

      _turretLookRingDirectionToGameEventMap
        = new List<GameEvent>()
        {
          // Entries are indexed by the values of TurretLookRingDirection.

          GameEvent.Idle,
          GameEvent.TurretMostlyNorth,
          GameEvent.TurretMostlyProfileToNorth,
          GameEvent.Idle,
          GameEvent.TurretMostlyProfileToSouth,
          GameEvent.TurretMostlySouth,
          GameEvent.Idle,
          GameEvent.TurretMostlySouth,
          GameEvent.TurretMostlyProfileToSouth,
          GameEvent.Idle,
          GameEvent.TurretMostlyProfileToNorth,
          GameEvent.TurretMostlyNorth,
        };

      _nodeMap
        = new Dictionary<TurretLookRingDirection, TurretLookRingNode>();

      _cardinalDirectionToIndexMap
        = new Dictionary<Direction, int>();

      // Direction.None maps to the East ring position.
      _cardinalDirectionToTurretLookRingDirection
        = new Dictionary<Direction, TurretLookRingDirection>()
          {
            { Direction.South, TurretLookRingDirection.South },
            { Direction.West, TurretLookRingDirection.West },
            { Direction.North, TurretLookRingDirection.North },
            { Direction.East, TurretLookRingDirection.East },
            { Direction.None, TurretLookRingDirection.East },
          };

      TurretLookRingNode head = null;
      TurretLookRingNode last = null;
      TurretLookRingNode node = null;

      int index = 0;
      // With twelve entries this is 12 / 4 - 1 = 2, so the first node and every third one after it
      // record their index; when the enum values run 0 to 11 in table order, nodes 0, 3, 6 and 9
      // map North, East, South and West.
      int cardinalInterval = (_turretLookRingDirectionToDirectionMap.Count / 4) - 1;
      int cardinalCheck = 0;

      // Enum.GetValues returns the values sorted by value, so Index follows the enum's numeric
      // order.
      foreach (TurretLookRingDirection direction in Enum.GetValues(typeof(TurretLookRingDirection)))
      {
        node = new TurretLookRingNode();
        if (head == null)
        {
          head = node;
        }

        node.TurretLookRingDirection = direction;
        node.Direction = _turretLookRingDirectionToDirectionMap[(int)direction];
        node.GameEvent = _turretLookRingDirectionToGameEventMap[(int)direction];
        node.Index = index++;
        if (cardinalCheck == 0)
        {
          _cardinalDirectionToIndexMap[node.Direction] = node.Index;
          cardinalCheck = cardinalInterval;
        }
        else
        {
          cardinalCheck--;
        }

        // Each node links back to the one created before it; the first node's Previous and the
        // last node's Next stay unset until the ring is closed below, which lets stepping wrap
        // from last to first and back.
        node.Previous = last;
        if (last != null)
        {
          last.Next = node;
        }

        last = node;

        _nodeMap.Add(direction, node);
      }

      node.Next = head;
      head.Previous = node;

      TurretLookRing.NodeMap = new ReadOnlyDictionary<TurretLookRingDirection, TurretLookRingNode>(_nodeMap);
      TurretLookRing.CardinalDirectionToIndexMap = new ReadOnlyDictionary<Direction, int>(_cardinalDirectionToIndexMap);
      TurretLookRing.CardinalDirectionToTurretLookRingDirection
        = new ReadOnlyDictionary<Direction, TurretLookRingDirection>(_cardinalDirectionToTurretLookRingDirection);

      // Half the ring, 6 for twelve nodes, is the threshold for going the shorter way round.
      _turretRingNodeCountDividedBy2 = _turretLookRingDirectionToDirectionMap.Count / 2;
    }

    /// <summary>
    /// Returns the signed number of ring steps from startIndex to endIndex along the shorter arc,
    /// positive meaning towards Next. With twelve nodes, 1 to 11 gives 10, above 6, so 10 - 12 =
    /// -2; 10 to 2 gives -8, below -6, so -8 + 12 = 4; an exact half turn stays at +6 or -6.
    /// </summary>
    public static int FindTurretTicksForDirection(int startIndex, int endIndex)
    {
      int ticks = endIndex - startIndex;
      if (ticks > _turretRingNodeCountDividedBy2)
      {
        ticks -= _turretLookRingDirectionToDirectionMap.Count;
      }
      else if (ticks < -_turretRingNodeCountDividedBy2)
      {
        ticks += _turretLookRingDirectionToDirectionMap.Count;
      }

      return ticks;
    }

    private static int _turretRingNodeCountDividedBy2;

    private static List<Direction> _turretLookRingDirectionToDirectionMap;

    private static List<GameEvent> _turretLookRingDirectionToGameEventMap;

    private static Dictionary<TurretLookRingDirection, TurretLookRingNode> _nodeMap;

    private static Dictionary<Direction, int>
      _cardinalDirectionToIndexMap;

    private static Dictionary<Direction, TurretLookRingDirection>
      _cardinalDirectionToTurretLookRingDirection;
  }
}
