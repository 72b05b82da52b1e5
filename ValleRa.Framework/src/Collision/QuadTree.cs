/*
 * Wraps the root cell of a quad tree over fixed world bounds and passes adds and queries to it.
 * Each query appends its matches to the caller's list and does nothing when that list is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace ValleRa.Framework.Collision
{
    public sealed class QuadTree
    { 
        private QuadTreeNode headNode;

        private BoundingRect worldBounds;
        public BoundingRect WorldBounds { get { return worldBounds; } }

        private int maxNodes;

        public QuadTree(BoundingRect worldBounds, int maxNodes) {
            this.worldBounds = worldBounds;
            this.maxNodes = maxNodes;

            headNode = new QuadTreeNode(null, worldBounds, maxNodes);
        }

        // Main quad tree methods

        public void Add(CollidableGameNode node) {
            // A node whose bounds are not wholly inside the world bounds is not stored, and
            // nothing reports this.
            if( worldBounds.Contains(node.Bounds) ) {
                headNode.Add(node);
            }
        }

        public void GetNodes(Vector2 point, ref List<CollidableGameNode> nodesFound) {
            if( nodesFound != null ) {
                headNode.GetNodes(point, ref nodesFound);
            }
        }

        public void GetNodes(BoundingRect otherBounds, ref List<CollidableGameNode> nodesFound) {
            if( nodesFound != null ) {
                // A query rect that reaches outside the world bounds finds nothing, because the
                // root only searches rects it wholly contains.
                headNode.GetNodes(otherBounds, ref nodesFound);
            }
        }

        public void GetAllNodes(ref List<CollidableGameNode> nodesFound) {
            if( nodesFound != null ) {
                headNode.GetAllNodes(ref nodesFound);
            }
        }
    }
}
