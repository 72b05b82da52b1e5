using System;

namespace ValleRa.Framework
{
    /// <summary>
    /// Interface for items that can dispose
    /// </summary>
    public interface IGameNode
    {
        /// <summary>
        /// Event triggered when this item is disposed
        /// </summary>
        event EventHandler Disposed;

        /// <summary>
        /// Whether or not this item is disposing
        /// </summary>
        bool Disposing { get; }

        /// <summary>
        /// Dispose of this item
        /// </summary>
        void Dispose();
    }
}
