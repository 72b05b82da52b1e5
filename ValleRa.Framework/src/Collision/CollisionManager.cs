/*
 * Finds and dispatches collisions among registered nodes. Register puts a node both in a flat list
 * and in a quad tree. GenerateCollisions walks the list, asks the tree for nodes whose bounds
 * overlap each one, confirms each candidate by comparing attack circles, and records the pairs.
 * ProccessCollisions then calls CollideWith on both sides of each recorded pair, so it must run
 * after GenerateCollisions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;


namespace ValleRa.Framework.Collision
{
    public sealed class CollisionManager
    {
        #region Fields & Properties

        private Game game;
        public Game Game { get { return game; } }

        private List<CollidableGameNode> nodesToCollide;
        private QuadTree quadTree;

        HashSet<CollisionItem> collisions;

        #endregion

        #region Constructors

        public CollisionManager( Game game, BoundingRect worldBounds, int maxNodes ) {
            this.game = game;
            nodesToCollide = new List<CollidableGameNode>();
            this.collisions = new HashSet<CollisionItem>();
            quadTree = new QuadTree(worldBounds, maxNodes);
        }
        #endregion

        #region Collision Methods
        public void GenerateCollisions() {
            // Old pairs and every Collided flag are cleared first, so the flags reflect only this
            // pass.
            collisions.Clear();

            foreach( CollidableGameNode node in nodesToCollide ) {
                node.Collided = false;
            }

            List<CollidableGameNode> possibleCollidableNodes = new List<CollidableGameNode>();

            foreach( CollidableGameNode nodeToCollideWith in nodesToCollide ) {
                // The tree appends to the shared list, which is why the list is cleared after each
                // node.
                quadTree.GetNodes( nodeToCollideWith.Bounds, ref possibleCollidableNodes );

                foreach( CollidableGameNode possibleCollision in possibleCollidableNodes ) {
                    // The queried node is in the tree too, so it matches its own bounds and must
                    // be skipped.
                    if( nodeToCollideWith == possibleCollision ) {
                        continue;
                    }
                    else if( zoneCollision( nodeToCollideWith, possibleCollision ) ) {
                        collisions.Add( new CollisionItem( nodeToCollideWith, possibleCollision ) );
                        // Both sides are flagged.
                        nodeToCollideWith.Collided = true;
                        possibleCollision.Collided = true;
                    }
                }
                possibleCollidableNodes.Clear();
            }
        }

        public void ProccessCollisions() {
            foreach( CollisionItem collision in collisions ) {
                collision.First.CollideWith( collision.Second );
                collision.Second.CollideWith( collision.First );
            }
        }
        #endregion

        #region  Helper methods

        private bool zoneCollision( CollidableGameNode first, CollidableGameNode second ) {
            // Only attack zones are compared, each mapped into world space by its node's World.
            // The first overlapping pair ends the search, so a node with no attack zones never
            // collides.
            for( int firstRun = 0; firstRun < first.AttackZones.Count(); firstRun++ ) {
                BoundingCircle firstBC = new BoundingCircle( first.AttackZones[firstRun], first.World );
                
                for( int secondRun = 0; secondRun < second.AttackZones.Count(); secondRun++ ) {
                    BoundingCircle secondBC = new BoundingCircle( second.AttackZones[secondRun], second.World );

                    if( firstBC.Intersects( secondBC ) ) {
                        return true;
                    }
                }
            }
            return false;
        }

        public void Register( CollidableGameNode node ) {
            node.Disposed += node_Disposed;
            // QuadTree.Add drops a node whose bounds are not inside the world bounds; such a node
            // can still query the tree but is never returned by it.
            quadTree.Add( node );
            nodesToCollide.Add(node);
        }

        private void node_Disposed( object sender, EventArgs e ) {
            // Only the flat list is updated here; each tree cell drops the node through its own
            // Disposed handler.
            nodesToCollide.Remove( (CollidableGameNode)sender );
        }

        #endregion
    }
}
