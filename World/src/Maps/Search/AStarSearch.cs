/*
 * Finds the first step of a shortest route across the level grid using A* with a
 * Manhattan-distance estimate. The constructor builds one SearchNode per cell, and every call
 * reuses these nodes along with the open and closed collections, so calls on one instance must not
 * overlap. GetDirection resets the collections, closes the start cell and seeds the open list from
 * its neighbours. It then repeatedly dequeues a node and expands its four cardinal neighbours
 * through ExpandSearch. When it reaches the goal, it walks the parent links back to the cell next
 * to the start.
 */
using GalraLin;
using GalraLin.DataStructures;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace World.Maps.Search
{
    public class AStarSearch : SearchBase
    {
        private Point _endMapLocation;
        /// <summary>
        /// Indexed [x, y] and sized to the level; nodes keep their last cost and parent between
        /// calls until Update overwrites them.
        /// </summary>
        private SearchNode[,] _searchArray;
        
        private PriorityQueue<SearchNode> _openList = new PriorityQueue<SearchNode>();
        private List<SearchNode> _closedList = new List<SearchNode>();
        /// <summary>
        /// Holds the nodes that have been enqueued, for quick membership tests; dequeued nodes stay
        /// in it but are also closed.
        /// </summary>
        private HashSet<SearchNode> _openSet = new HashSet<SearchNode>();

        public AStarSearch(Level level) : base(level)
        {
            _searchArray = new SearchNode[Level.SizeX, Level.SizeY];
            for (int x = 0; x < Level.SizeX; x++)
            {
                for (int y = 0; y < Level.SizeY; y++)
                {
                    _searchArray[x, y] = new SearchNode(new Point(x, y));
                }
            }
        }

        /// <summary>
        /// stepsTaken is the route length minus one: for start, A, B, end, the walk back counts B
        /// and A, giving 2. An adjacent goal gives 0. A goal equal to the start is never dequeued,
        /// because the start is closed.
        /// </summary>
        public override Direction GetDirection(Point startMapLocation, Point endMapLocation, IsPassable isPassable, Direction startingFacing, out int stepsTaken)
        {
            stepsTaken = 0;

            // An impassable goal returns None with stepsTaken 0, not the unreachable penalty
            // below.
            if (!isPassable(Level[endMapLocation]))
            {
                return Direction.None;
            }

            _endMapLocation = endMapLocation;
            _closedList.Clear();
            _openList.Clear();
            _openSet.Clear();

            SearchNode startNode = _searchArray[startMapLocation.X, startMapLocation.Y];
            _closedList.Add(startNode);
            
            // With a facing, only three first moves are seeded: ahead, the next cardinal
            // direction, and that direction's opposite. Turning straight back is never a first
            // step.
            if(startingFacing == Direction.None)
            {
                for (int i = 0; i < DirectionUtilities.CardinalDirections.Count; i++)
                {
                    ExpandSearch(DirectionUtilities.CardinalDirections[i], startNode, isPassable);
                }
            }
            else
            {
                for (int i = 0; i < 3; i++)
                {
                    if(i == 1)
                    {
                        startingFacing = DirectionUtilities.GetNextCardinalDirection(startingFacing);
                    }
                    else if(i == 2)
                    {
                        startingFacing = DirectionUtilities.GetOppositeDirection(startingFacing);
                    }
                    ExpandSearch(startingFacing, startNode, isPassable);
                }
            }            

            while (_openList.Count > 0)
            {
                SearchNode currentNode = _openList.Dequeue();

                // The goal is tested when a node is dequeued, not when it is enqueued.
                if(currentNode.MapLocation == _endMapLocation)
                {
                    while(currentNode.Parent != startNode)
                    {                        
                        stepsTaken++;
                        currentNode = currentNode.Parent;
                    }
                    return DirectionXNAInterop.DirectionFromPoint(currentNode.MapLocation - startNode.MapLocation);
                }

                _closedList.Add(currentNode);

                for (int i = 0; i < DirectionUtilities.CardinalDirections.Count; i++)
                {
                    ExpandSearch(DirectionUtilities.CardinalDirections[i], currentNode, isPassable);
                }
            }

            // An unreachable goal yields 10000 here, which callers can tell apart from the 0 of an
            // impassable goal.
            stepsTaken += 10000;
            return Direction.None;
        }

        private void ExpandSearch(Direction direction, SearchNode parentNode, IsPassable isPassable)
        {
            // Neighbour cell one step from the parent; cells outside the playable area are skipped
            // before the node array is indexed.
            Point newNodeMapLoaction = DirectionXNAInterop.PointFromDirection(direction) + parentNode.MapLocation;

            if (!Level.IsPlayableLocation(newNodeMapLoaction))
            {
                return;
            }

            SearchNode newNode = _searchArray[newNodeMapLoaction.X, newNodeMapLoaction.Y];
            if (_closedList.Contains(newNode) || !isPassable(Level[newNode.MapLocation]))
            {
                return;
            }

            // A node already open takes a later parent only when that gives a shorter route; the
            // queue then keeps both entries.
            if (_openSet.Contains(newNode) && newNode.CostFromStart <= parentNode.CostFromStart + 1)
            {
                return;
            }

            _openSet.Add(newNode);
            newNode.Update(parentNode, _endMapLocation);
            _openList.Enqueue(newNode);
        }
    }
}
