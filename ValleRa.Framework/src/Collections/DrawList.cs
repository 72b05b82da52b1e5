/*
 * Keeps the visible nodes registered with it in draw order and draws them each frame. Register
 * hooks each node's draw-order, visibility and disposal events. Those handlers add or remove the
 * node and mark the list as unsorted when needed. Draw re-sorts only when the list is marked, then
 * calls Draw on every item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ValleRa.Framework.Collections
{
    public sealed class DrawList : List<IDrawableItem>
    {
        private DrawableComparer comparer;
        /// <summary>
        /// Set when an item is added or its order changes. A removal leaves the remaining items in
        /// order, so it doesn't set this.
        /// </summary>
        private bool dirtyFlag;

        public DrawList()
        {
            comparer = new DrawableComparer();
            dirtyFlag = false;
        }

        public void Register(DrawableGameNode node) {
            node.DrawOrderChanged += node_DrawOrderChanged;
            node.Disposed += node_Disposed;
            node.VisibleChanged += node_VisibleChanged;
            // Only a visible node is listed, so a node that turns visible is not in the list yet.
            if (node.Visible) Add(node);
            dirtyFlag = true;
        }

        private void node_DrawOrderChanged(object sender, EventArgs e) {
            dirtyFlag = true;
        }

        private void node_VisibleChanged(object sender, EventArgs e) {
            // The sender is cast to IDrawableItem, so only drawable items should raise these
            // events.
            if(((IDrawableItem)sender).Visible) {
                Add((IDrawableItem)sender);
                dirtyFlag = true;
            }
            else
                Remove((IDrawableItem)sender);
        }

        void node_Disposed(object sender, EventArgs e) {
            Remove((IDrawableItem)sender);
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch) {
            if (dirtyFlag) {
                // OrderBy is a stable sort, so items with equal DrawOrder keep their relative
                // order. For example, two nodes at order 0 draw in the order they were added.
                IDrawableItem[] sorted = this.OrderBy(drawable => drawable.DrawOrder).ToArray();
                // The sorted copy is taken before Clear, so the list can be rewritten in place.
                Clear();
                AddRange(sorted);
                dirtyFlag = false;
            }

            foreach (IDrawableItem drawable in this) {
                drawable.Draw(gameTime, spriteBatch);
            }
        }
    }
}
