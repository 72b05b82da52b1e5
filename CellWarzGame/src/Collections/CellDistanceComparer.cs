/*
 * Orders nodes by squared distance to a fixed point, which gives the same order as true distance
 * without a square root. For example, from (0,0) a node at (1,1) scores 2 and sorts before one at
 * (3,4), which scores 25.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using ValleRa.Framework;

namespace CellWarzGame.Collections
{
    sealed class CellDistanceComparer : IComparer<DrawableGameNode>
    {
        private Vector2 distanceToTest;

        public CellDistanceComparer(Vector2 distanceToTest)
        {
            this.distanceToTest = distanceToTest;
        }

        public int Compare(DrawableGameNode x, DrawableGameNode y)
        {
            return Vector2.DistanceSquared(distanceToTest, x.Position).CompareTo(Vector2.DistanceSquared(distanceToTest, y.Position));
        }
    }
}
