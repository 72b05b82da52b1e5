using System;

using Microsoft.Xna.Framework;

namespace ValleRa.Framework
{
    /// <summary>
    /// Interface for items that can update
    /// </summary>
    public interface IUpdateableItem
    {
        /// <summary>
        /// Event triggered when the UpdateOrder Property has changed
        /// </summary>
        event EventHandler UpdateOrderChanged;

        /// <summary>
        /// Event triggered when the Enabled Property has changed
        /// </summary>
        event EventHandler EnabledChanged;

        /// <summary>
        /// Update Order
        /// </summary>
        int UpdateOrder { get; }

        /// <summary>
        /// Indicates whether or not this item should be updated
        /// </summary>
        bool Enabled { get; }

        /// <summary>
        /// Updates this item
        /// </summary>
        /// <param name="gameTime">Game timing</param>
        void Update(GameTime gameTime);
    }
}
