/*
 * Orders updateable items by ascending UpdateOrder; UpdateList uses it when sorting.
 */
using System.Collections.Generic;

namespace ValleRa.Framework.Collections {
    internal sealed class UpdateableComparer : IComparer<IUpdateableItem> {
        public int Compare(IUpdateableItem x, IUpdateableItem y) {
            return x.UpdateOrder.CompareTo(y.UpdateOrder);
        }
    }
}
