/*
 * Orders drawable items by ascending DrawOrder; for example, 1 comes before 3.
 */
using System.Collections.Generic;

namespace ValleRa.Framework.Collections {
    internal sealed class DrawableComparer : IComparer<IDrawableItem> {
        public int Compare(IDrawableItem x, IDrawableItem y) {
            return x.DrawOrder.CompareTo(y.DrawOrder);
        }
    }
}
