/*
 * One cell of a quad tree of collidable nodes. Each cell stores the nodes whose bounds fit inside
 * it but inside no single child. Once a cell holds more than maxNodes it splits into four
 * quarters, which happens only once, and moves down whatever fits a quarter. Cells listen to each
 * stored node's Translated event to move it into a child or up to the parent as it moves, and to
 * its Disposed event to drop it. Every removal path also unhooks both handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;


namespace ValleRa.Framework.Collision
{
	public sealed class QuadTreeNode
	{
		#region Fields & Properties.

		// Collidable Items
		public BoundingRect Bounds {
			get {
				return bounds;
			}
		}

		// Quad Tree FLags
		private BoundingRect bounds;
		private int maxNodes;

		// Nodes Info
		private List<CollidableGameNode> nodes;
		private bool partitioned;

		private QuadTreeNode topLeftNode;
		private QuadTreeNode topRightNode;
		private QuadTreeNode bottomLeftNode;
		private QuadTreeNode bottomRightNode;

		private QuadTreeNode parentNode;

		#endregion

		#region Delegates

		private void node_Translated( object sender, EventArgs e ) {
			CollidableGameNode node = ( CollidableGameNode ) sender;

			// If the node is no longer listed in this cell, the handler unhooks itself.
			if( nodes.Contains( node ) ) {
				int indexNode = nodes.IndexOf( node );


				// First try a child that now wholly holds the node. Failing that, hand it to the
				// parent, whose Add may place it back in this cell or in a sibling. The root keeps
				// any node that no child fits.
				if( !PushDown( indexNode ) ) {
					if( parentNode != null ) {
						PushUp( indexNode );
					}
				}
			}
			else {
				node.Translated -= new EventHandler( node_Translated );
			}
		}
		private void node_Disposed( object sender, EventArgs e ) {
			RemoveItem( ( CollidableGameNode ) sender );
		}
		#endregion

		#region Constructor

		public QuadTreeNode( QuadTreeNode parentNode, BoundingRect bounds, int maxNodes ) {

			this.parentNode = parentNode;
			this.bounds = bounds;
			this.maxNodes = maxNodes;
			partitioned = false;

			nodes = new List<CollidableGameNode>();
		}
		#endregion

		#region QuadTreeNode Methods

		public void GetNodes( Vector2 point, ref List<CollidableGameNode> nodesFound ) {
			if( bounds.Contains( point ) ) {
				foreach( CollidableGameNode node in nodes ) {
					if( node.Bounds.Contains( point ) ) {
						nodesFound.Add( node );
					}
				}
				if( partitioned ) {
					topLeftNode.GetNodes( point, ref nodesFound );
					topRightNode.GetNodes( point, ref nodesFound );
					bottomLeftNode.GetNodes( point, ref nodesFound );
					bottomRightNode.GetNodes( point, ref nodesFound );
				}
			}
		}
		public void GetNodes( BoundingRect otherBounds, ref List<CollidableGameNode> nodesFound ) {
			// A child is searched only when it wholly contains the query rect, while nodes stored
			// in this cell are matched by intersection.
			if( bounds.Contains( otherBounds ) ) {
				foreach( CollidableGameNode node in nodes ) {
					if( node.Bounds.Intersects( otherBounds ) ) {
						nodesFound.Add( node );
					}
				}
				if( partitioned ) {
					topLeftNode.GetNodes( otherBounds, ref nodesFound );
					topRightNode.GetNodes( otherBounds, ref nodesFound );
					bottomLeftNode.GetNodes( otherBounds, ref nodesFound );
					bottomRightNode.GetNodes( otherBounds, ref nodesFound );
				}
			}
		}
		public void GetAllNodes( ref List<CollidableGameNode> nodesFound ) {
			nodesFound.AddRange( nodes );

			if( partitioned ) {
				topLeftNode.GetAllNodes( ref nodesFound );
				topRightNode.GetAllNodes( ref nodesFound );
				bottomLeftNode.GetAllNodes( ref nodesFound );
				bottomRightNode.GetAllNodes( ref nodesFound );
			}
		}
		public QuadTreeNode FindNode( CollidableGameNode node ) {
			if( nodes.Contains( node ) ) {
				return this;
			}
			else if( partitioned ) {
				QuadTreeNode foundNode = null;

				// Follows the first child that wholly contains the node's bounds and returns null
				// when no cell on that path lists the node.
				if( topLeftNode.Bounds.Contains( node.Bounds ) ) {
					foundNode = topLeftNode.FindNode( node );
				}
				else if( topRightNode.Bounds.Contains( node.Bounds ) ) {
					foundNode = topRightNode.FindNode( node );
				}
				else if( bottomLeftNode.Bounds.Contains( node.Bounds ) ) {
					foundNode = bottomLeftNode.FindNode( node );
				}
				else if( bottomRightNode.Bounds.Contains( node.Bounds ) ) {
					foundNode = bottomRightNode.FindNode( node );
				}

				return foundNode;
			}

			return null;
		}
		public void Add( CollidableGameNode node ) {
			if( !addtoChildren( node ) ) {
				node.Translated += node_Translated;
				node.Disposed += node_Disposed;

				nodes.Add( node );

				// A cell can exceed maxNodes after its split, because nodes that straddle a
				// quarter line stay here. With maxNodes 4, the fifth node stored here triggers the
				// split.
				if( !partitioned && nodes.Count > maxNodes ) {
					partition();
				}
				
			}
		}
		public bool PushDown( int i ) {
			if( addtoChildren( nodes[i] ) ) {
				RemoveItem( i );
				return true;
			}
			else {
				return false;
			}
		}
		public void PushUp( int i ) {
			CollidableGameNode moveNode = nodes[i];
			RemoveItem( i );
			// The parent's Add runs the child search again, so the node ends up in the smallest
			// enclosing cell reached from the parent.
			parentNode.Add( moveNode );
		}

		public void Dispose() {
			if( partitioned ) {
				topLeftNode.Dispose();
				topRightNode.Dispose();
				bottomLeftNode.Dispose();
				bottomRightNode.Dispose();

				topLeftNode = null;
				topRightNode = null;
				bottomLeftNode = null;
				bottomRightNode = null;
			}
			while( nodes.Count > 0 ) {
				RemoveItem( 0 );
			}
		}
		public void RemoveItem( CollidableGameNode node ) {
			if( nodes.Contains( node ) ) {
				node.Translated -= node_Translated;
				node.Disposed -= node_Disposed;
				nodes.Remove( node );
			}
		}
		public void RemoveItem( int i ) {
			// Out-of-range indexes are ignored.
			if( i < nodes.Count ) {
				nodes[i].Translated -= node_Translated;
				nodes[i].Disposed -= node_Disposed;
				nodes.RemoveAt( i );
			}
		}
		#endregion

		#region Helper methods

		private bool addtoChildren( CollidableGameNode node ) {
			if( !partitioned ) {
				return false;
			}
			if( topLeftNode.Bounds.Contains( node.Bounds ) ) {
				topLeftNode.Add( node );
			}
			else if( topRightNode.bounds.Contains( node.Bounds ) ) {
				topRightNode.Add( node );
			}
			else if( bottomLeftNode.bounds.Contains( node.Bounds ) ) {
				bottomLeftNode.Add( node );
			}
			else if( bottomRightNode.bounds.Contains( node.Bounds ) ) {
				bottomRightNode.Add( node );
			}
			else {
				return false;
			}
			return true;
		}
		private void partition() {
			// The quarters share the center lines, and addtoChildren tries them in the order
			// top-left, top-right, bottom-left, bottom-right, so a tie goes to the first of these
			// that contains the node.
			Vector2 splitPos = bounds.Center;

			topLeftNode = new QuadTreeNode( this, new BoundingRect( bounds.TopLeft, splitPos ), maxNodes );	//top left
			topRightNode = new QuadTreeNode( this, new BoundingRect( new Vector2( splitPos.X, bounds.Top ), new Vector2( bounds.Right, splitPos.Y ) ), maxNodes );	//top right
			bottomLeftNode = new QuadTreeNode( this, new BoundingRect( new Vector2( bounds.Left, splitPos.Y ), new Vector2( splitPos.X, bounds.Bottom ) ), maxNodes );	//bottom left
			bottomRightNode = new QuadTreeNode( this, new BoundingRect( splitPos, bounds.BottomRight ), maxNodes );	//bottom right

			partitioned = true;


			int i = 0;
			// When PushDown moves the item at i, it removes it and shifts later items down, so i
			// advances only when the item stays.
			while( i < nodes.Count ) {
				if( !PushDown( i ) ) {
					i++;
				}
			}
		}
		#endregion
	}
}
