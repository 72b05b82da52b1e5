using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ValleRa.Framework
{
    /// <summary>
    /// Interface for items that can draw
    /// </summary>
    public interface IDrawableItem
    {
        /// <summary>
        /// Render/Draw Order
        /// </summary>
        int DrawOrder { get; }

        /// <summary>
        /// Indicates whether or not this item should be rendered
        /// </summary>
        bool Visible { get; }

        /// <summary>
        /// Event triggered when the DrawOrder Property has changed
        /// </summary>
        event EventHandler DrawOrderChanged;

        /// <summary>
        /// Event triggred when the Visible Property has changed
        /// </summary>
        event EventHandler VisibleChanged;

        /// <summary>
        /// Draws this item
        /// </summary>
        /// <param name="gameTime">Time passed since last call to Draw</param>
        /// <param name="spriteBatch">Given SpriteBatch</param>
        void Draw(GameTime gameTime, SpriteBatch spriteBatch);
    }
}
