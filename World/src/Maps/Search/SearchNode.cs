/*
 * Holds one grid cell's A* bookkeeping: its parent link, its cost from the start, a Manhattan
 * estimate to the goal, and their sum used for ordering.
 */
using System;
using Microsoft.Xna.Framework;

namespace World.Maps.Search
{
    public class SearchNode : IComparable<SearchNode>
    {
        public Point MapLocation { get; set; }

        public SearchNode Parent { get; set; }

        public int CostFromStart { get; set; }
        public int EstimateCostToFinish { get; set; }

        public int SquareScore { get; set; }

        public SearchNode(Point mapLocation)
        {
            MapLocation = mapLocation;
        }

        /// <summary>
        /// Each step costs 1. For example, a parent with cost 2, this node at (1,2) and the end at
        /// (4,5) give cost 3, estimate 6 and score 9.
        /// </summary>
        public void Update(SearchNode parentNode, Point endLocation)
        {
            Parent = parentNode;
            CostFromStart = parentNode.CostFromStart + 1;
            EstimateCostToFinish = Math.Abs(endLocation.X - MapLocation.X) + Math.Abs(endLocation.Y - MapLocation.Y);

            SquareScore = CostFromStart + EstimateCostToFinish;
        }

        /// <summary>
        /// Nodes with equal scores compare as equal.
        /// </summary>
        public int CompareTo(SearchNode other)
        {
            return SquareScore.CompareTo(other.SquareScore);
        }
    }
}
