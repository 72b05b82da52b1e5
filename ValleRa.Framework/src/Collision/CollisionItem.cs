using System;

namespace ValleRa.Framework.Collision {
    /// <summary>
    /// A pair of nodes. The hash and equality are the same for (a, b) and (b, a), so a pair that
    /// both nodes find is kept once.
    /// </summary>
    public sealed class CollisionItem {
        public CollidableGameNode First;
        public CollidableGameNode Second;

        public CollisionItem(CollidableGameNode first, CollidableGameNode second) {
            this.First = first;
            this.Second = second;
        }

        public override int GetHashCode() {
            // Throws if either node is null.
            return First.GetHashCode() + Second.GetHashCode();
        }

        /// <summary>
        /// Throws if other, or its First or Second, is null.
        /// </summary>
        public bool Equals(CollisionItem other) {
            return (other.First.Equals(First) && other.Second.Equals(Second)) ||
                   (other.First.Equals(Second) && other.Second.Equals(First));
        }

        public override bool Equals(object obj) {
            if (object.ReferenceEquals(obj, null)) { return false; }
            if (object.ReferenceEquals(this, null)) { return true; }
            if (obj.GetType() != typeof(CollisionItem)) { return false; }
            return Equals((CollisionItem)obj);
        }

        /// <summary>
        /// Calls Equals on left, so this throws when left is null, and that includes the comparison
        /// x == null.
        /// </summary>
        public static bool operator ==(CollisionItem left, CollisionItem right) {
            return left.Equals(right);
        }

        public static bool operator !=(CollisionItem left, CollisionItem right) {
            return !left.Equals(right);
        }
    }
}
