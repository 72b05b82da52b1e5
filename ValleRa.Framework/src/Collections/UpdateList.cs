using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace ValleRa.Framework.Collections
{
    /// <summary>
    /// Changes to membership are queued in addList and cullList and applied at the start of Update,
    /// so the list is never modified while it is being enumerated.
    /// </summary>
    public sealed class UpdateList : List<IUpdateableItem>
    {
        private UpdateableComparer comparer;
        private HashSet<IUpdateableItem> addList;
        private HashSet<IUpdateableItem> cullList;
        private bool dirtyFlag;

        public UpdateList() {
            comparer = new UpdateableComparer();
            addList = new HashSet<IUpdateableItem>();
            cullList = new HashSet<IUpdateableItem>();
            dirtyFlag = false;
        }

        public void Register(GameNode node) {
            node.UpdateOrderChanged += node_UpdateOrderChanged;
            node.Disposed += node_Disposed;
            node.EnabledChanged += node_EnabledChanged;
            // Being a set, registering the same node twice before the next Update adds it to the
            // queue only once. A disabled node is queued when it is enabled.
            if (node.Enabled) addList.Add(node);
            dirtyFlag = true;
        }

        public void UnRegister(GameNode node) {
            // Removal is queued rather than done here, so it takes effect on the next Update. The
            // handlers go with it, so a later change can't bring the node back.
            node.UpdateOrderChanged -= node_UpdateOrderChanged;
            node.Disposed -= node_Disposed;
            node.EnabledChanged -= node_EnabledChanged;
            addList.Remove(node);
            cullList.Add(node);
        }

        private void node_UpdateOrderChanged(object sender, EventArgs e) {
            dirtyFlag = true;
        }

        private void node_EnabledChanged(object sender, EventArgs e) {
            // Re-enabling queues the item for adding again; disabling queues it for removal.
            if (((IUpdateableItem)sender).Enabled) {
                addList.Add((IUpdateableItem)sender);
                dirtyFlag = true;
            }
            else cullList.Add((IUpdateableItem)sender);
        }

        private void node_Disposed(object sender, EventArgs e) {
            cullList.Add((IUpdateableItem)sender);
        }

        public void Update(GameTime gameTime) {
            // Removals run before additions, so an item present in both queues in the same frame
            // ends up added.
            foreach(IUpdateableItem item in cullList) {
                Remove(item);
            }
            cullList.Clear();

            // Add new items.
            foreach (IUpdateableItem item in addList) {
                Add(item);
            }
            addList.Clear();

            // Sort the collection if it is not sorted already.
            if (dirtyFlag) {
                // List.Sort is unstable, so items sharing an UpdateOrder may swap places between
                // sorts.
                Sort(comparer);
                dirtyFlag = false;
            }

            // Update updatable items
            foreach (IUpdateableItem item in this) {
                item.Update(gameTime);
            }
        }
    }
}
