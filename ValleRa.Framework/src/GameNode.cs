using System;
using Microsoft.Xna.Framework;

namespace ValleRa.Framework
{

    /// <summary>
    /// Represents a basic node in the game system, which can be updated and disposed independently.
    /// Supports update ordering and enable/disable functionality.
    /// </summary>
    public class GameNode : IGameNode, IUpdateableItem
    {
        // Reference to the parent game instance.
        private Game game;
        // Reference to the parent node in the node hierarchy.
        private GameNode parent;
        // Flag indicating whether the node is in the process of being disposed.
        private bool disposing;
        // Event triggered when the node is disposed.
        private EventHandler disposedEvent;
        // The order in which this node should be updated relative to others.
        private int updateOrder;
        // Whether this node is enabled for updating.
        private bool enabled;
        // Event triggered when the update order changes.
        private EventHandler updateOrderChangedEvent;
        // Event triggered when the enabled state changes.
        private EventHandler enabledChangedEvent;

        /// <summary>
        /// Initializes a new instance of the <see cref="GameNode"/> class with the specified game.
        /// </summary>
        /// <param name="game">The parent game instance.</param>
        public GameNode(Game game)
        {
            this.game = game;
            this.disposing = false;
            this.updateOrder = 0;
            // New nodes start enabled with update order 0, and no change events are raised for
            // these initial values.
            this.enabled = true;
        }

        /// <summary>
        /// Gets the parent game instance.
        /// </summary>
        public Game Game => game;

        /// <summary>
        /// Gets or sets the parent node in the node hierarchy.
        /// </summary>
        public GameNode Parent
        {
            get { return parent; }
            // Assigning a parent raises no event and changes nothing on the parent node.
            set { parent = value; }
        }

        /// <summary>
        /// Gets a value indicating whether the node is in the process of being disposed.
        /// </summary>
        public bool Disposing => disposing;

        /// <summary>
        /// Occurs when the node is disposed.
        /// </summary>
        public event EventHandler Disposed
        {
            add
            {
                // Adding and removing handlers lock this instance, but raising the event does not,
                // so a handler removed on another thread may still run once.
                lock (this)
                    disposedEvent += value;
            }
            remove
            {
                lock (this)
                    disposedEvent -= value;
            }
        }

        /// <summary>
        /// Handles the disposal logic and triggers the Disposed event.
        /// </summary>
        protected internal virtual void onDispose()
        {
            // Overrides must call the base method, or the Disposed event is never raised.
            disposedEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Disposes the node and triggers the Disposed event if not already disposing.
        /// </summary>
        public void Dispose()
        {
            if (!disposing)
                onDispose();
            // onDispose runs only on the first call, and Disposing still reads false while
            // Disposed handlers run, because the flag is set afterwards.
            disposing = true;
        }

        /// <summary>
        /// Gets or sets the update order for this node.
        /// Triggers UpdateOrderChanged if changed.
        /// </summary>
        public int UpdateOrder
        {
            get { return updateOrder; }
            set
            {
                if (updateOrder != value)
                {
                    // The field is stored before the event is raised, so handlers read the new
                    // order; setting the current value raises nothing.
                    updateOrder = value;
                    onUpdateOrderChanged();
                }
            }
        }

        /// <summary>
        /// Handles the update order changed event.
        /// </summary>
        protected internal virtual void onUpdateOrderChanged()
        {
            updateOrderChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this node is enabled for updating.
        /// Triggers EnabledChanged if changed.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled != value)
                {
                    // The field is stored before the event is raised, so handlers see the new
                    // state; assigning the current value raises nothing.
                    enabled = value;
                    onEnabledChanged();
                }
            }
        }

        /// <summary>
        /// Handles the enabled state changed event.
        /// </summary>
        protected internal virtual void onEnabledChanged()
        {
            enabledChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Occurs when the update order changes.
        /// </summary>
        public event EventHandler UpdateOrderChanged
        {
            add
            {
                lock (this)
                    updateOrderChangedEvent += value;
            }
            remove
            {
                lock (this)
                    updateOrderChangedEvent -= value;
            }
        }

        /// <summary>
        /// Occurs when the enabled state changes.
        /// </summary>
        public event EventHandler EnabledChanged
        {
            add
            {
                lock (this)
                    enabledChangedEvent += value;
            }
            remove
            {
                lock (this)
                    enabledChangedEvent -= value;
            }
        }

        /// <summary>
        /// Updates the node. Intended to be overridden by derived classes.
        /// </summary>
        /// <param name="gameTime">The current game time.</param>
        public virtual void Update(GameTime gameTime)
        {
        }
    }
}
