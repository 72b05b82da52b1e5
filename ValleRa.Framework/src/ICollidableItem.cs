using System;

using ValleRa.Framework.Collision;

namespace ValleRa.Framework
{
    /// <summary>
    /// Interface for items that can collide
    /// </summary>
    public interface ICollidableItem
    {
        /// <summary>
        /// Whether or not this item has collided
        /// </summary>
        bool Collided { get; }

        /// <summary>
        /// The attack zones for this entity
        /// </summary>
        BoundingCircle[] AttackZones { get; }

        /// <summary>
        /// The hit zones for this entity
        /// </summary>
        BoundingCircle[] HitZones { get; }

        /// <summary>
        /// Bounds
        /// </summary>
        BoundingRect Bounds { get; }

        /// <summary>
        /// Triggered when the items Collided value has changed.
        /// </summary>
        event EventHandler CollidedChanged;
    }
}
