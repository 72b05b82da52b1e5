/*
 * A circle with a center and radius, for 2D overlap tests; it can be placed by a world matrix.
 */
using Microsoft.Xna.Framework;

namespace ValleRa.Framework.Collision
{
    public class BoundingCircle
    {
        public Vector2 Center;
        public float Radius;

        public BoundingCircle(Vector2 center, float radius) {
            Center = center;
            Radius = radius;
        }

        public BoundingCircle(float x, float y, float radius) {
            Center = new Vector2(x, y);
            Radius = radius;
        }

        /// <summary>
        /// Only the center is transformed and the radius is copied, so a scaling matrix doesn't
        /// grow the circle.
        /// </summary>
        public BoundingCircle(BoundingCircle b, Matrix w) {
            Center = Vector2.Transform(b.Center, w);
            Radius = b.Radius;
        }

        public bool Intersects(BoundingCircle other) {
            // Uses strict less-than, so circles that only touch don't intersect: radii 1 and 1
            // with centers 2 apart give false.
            return Vector2.Distance(Center, other.Center) < Radius + other.Radius;
        }
    }
}
