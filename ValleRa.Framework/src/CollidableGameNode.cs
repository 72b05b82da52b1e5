/*
 * Gives a drawable node what the collision system needs: a local bounding rect that Bounds maps
 * through World, hit and attack circles, and a Collided flag. The flag raises CollidedChanged only
 * when its value actually changes. A collision manager sets the flag and calls CollideWith on both
 * nodes of each overlapping pair, and subclasses override CollideWith to react.
 */
using System;

using Microsoft.Xna.Framework;

using ValleRa.Framework.Collision;

namespace ValleRa.Framework
{
    public class CollidableGameNode : DrawableGameNode, ICollidableItem
    {
        #region Fields & Properties

        // implement IColidableInterface

        private bool collided;
        public bool Collided 
        {
            get {
                return collided;
            }
            set {
                // Setting the same value raises nothing. The manager clears every flag before each
                // pass, so a node that stays in a collision fires the event twice per frame, first
                // false and then true.
                if( collided != value ) {
                    collided = value;
                    onCollidedChanged();
                }
            }
        }

        protected BoundingCircle[] hitZones;
        public BoundingCircle[] HitZones { 
            get {
                return hitZones;
            }
        }

        protected BoundingCircle[] attackZones;
        public BoundingCircle[] AttackZones { 
            get {
                return attackZones;
            }
        }
      
        protected BoundingRect bounds;
        public BoundingRect Bounds { 
            get {
                // Computed on every read, so it follows the node's current World transform.
                return bounds.Transform(World); 
            }
        }
                
        #endregion

        #region Constructor

        public CollidableGameNode( Game game, Vector2 position, float rotation, Vector2 size) : 
            base( game, position, rotation, size ) {
                // A unit rect, which World scales to the node's size, and no zones, until a
                // subclass gives its own.
                bounds = new BoundingRect( 0.5f, 0.5f );
                attackZones = new BoundingCircle[0];
        }

        #endregion

        #region Events

        public event EventHandler CollidedChanged;

        protected internal virtual void onCollidedChanged() {
            if( CollidedChanged != null ) {
                CollidedChanged( this, EventArgs.Empty );
            }
        }

        #endregion

        /// <summary>
        /// Does nothing here; ProccessCollisions calls it on both nodes of each recorded pair.
        /// </summary>
        public virtual void CollideWith( CollidableGameNode other ) {

        }

    }
}
