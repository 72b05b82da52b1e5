using System;
using System.Linq;

using Microsoft.Xna.Framework;    

namespace ValleRa.Framework.Collision
{
    /// <summary>
    /// 2 vector bounding rect
    /// </summary>
    public sealed class BoundingRect
    {
        /// <summary>
        /// Top left
        /// </summary>
        public Vector2 TopLeft;

        /// <summary>
        /// Bottom right
        /// </summary>
        public Vector2 BottomRight;

        /// <summary>
        /// Left edge
        /// </summary>
        public float Left
        {
            get { return TopLeft.X; }
            // The setters write straight into the public fields, so nothing keeps Left <= Right
            // after a change.
            set { TopLeft.X = value; }
        }

        /// <summary>
        /// Top edge
        /// </summary>
        public float Top
        {
            get { return TopLeft.Y; }
            set { TopLeft.Y = value; }
        }

        /// <summary>
        /// Right edge
        /// </summary>
        public float Right
        {
            get { return BottomRight.X; }
            set { BottomRight.X = value; }
        }

        /// <summary>
        /// Bottom edge
        /// </summary>
        public float Bottom
        {
            get { return BottomRight.Y; }
            set { BottomRight.Y = value; }
        }

        /// <summary>
        /// Center
        /// </summary>
        public Vector2 Center
        {
            // This is the midpoint of the two corners; (0,0) and (4,2) give (2,1).
            get { return Vector2.Divide(Vector2.Add(TopLeft, BottomRight), 2); }
        }

        /// <summary>
        /// Bounding rect constructor
        /// </summary>
        /// <param name="topLeft">Top left vector</param>
        /// <param name="bottomRight">Bottom right vector</param>
        public BoundingRect(Vector2 topLeft, Vector2 bottomRight)
        {
            TopLeft = topLeft;
            BottomRight = bottomRight;
        }

        /// <summary>
        /// Bounding rect constructor
        /// </summary>
        /// <param name="left">Left</param>
        /// <param name="top">Top</param>
        /// <param name="right">Right</param>
        /// <param name="bottom">Bottom</param>
        public BoundingRect(float left, float top, float right, float bottom)
        {
            TopLeft = new Vector2(left, top);
            BottomRight = new Vector2(right, bottom);
        }

        /// <summary>
        /// Bounding rect constructor
        /// </summary>
        /// <param name="halfWidth">Half of entity width</param>
        /// <param name="halfHeight">Half of entity height</param>
        public BoundingRect(float halfWidth, float halfHeight)
        {
            // The rect is centred on the origin, as in local space before Transform places it;
            // halfWidth 3 and halfHeight 2 give (-3,-2) to (3,2).
            TopLeft = new Vector2(-halfWidth, -halfHeight);
            BottomRight = new Vector2(halfWidth, halfHeight);
        }

        /// <summary>
        /// Transform bounds
        /// </summary>
        /// <param name="value">Matrix</param>
        /// <returns>The transformed bounds</returns>
        public BoundingRect Transform(Matrix value)
        {
            // All four corners are transformed because a rotation or skew can move any corner to
            // the extreme, so transforming only TopLeft and BottomRight would give a box too small
            // for a rotated rect.
            Vector2 _TopRight = new Vector2(Right, Top);
            Vector2 _BottomLeft = new Vector2(Left, Bottom);

            Vector2 tTopLeft = Vector2.Transform(TopLeft, value);
            Vector2 tTopRight = Vector2.Transform(_TopRight, value);
            Vector2 tBottomRight = Vector2.Transform(BottomRight, value);
            Vector2 tBottomLeft = Vector2.Transform(_BottomLeft, value);

            // The result is the axis-aligned box around the transformed corners, so it grows under
            // rotation; a 2x2 rect rotated 45 degrees becomes about 2.83 wide and high.
            float minY = Math.Min(Math.Min(tTopLeft.Y, tTopRight.Y), Math.Min(tBottomLeft.Y, tBottomRight.Y));
            float maxY = Math.Max(Math.Max(tTopLeft.Y, tTopRight.Y), Math.Max(tBottomLeft.Y, tBottomRight.Y));
            float minX = Math.Min(Math.Min(tTopLeft.X, tTopRight.X), Math.Min(tBottomLeft.X, tBottomRight.X));
            float maxX = Math.Max(Math.Max(tTopLeft.X, tTopRight.X), Math.Max(tBottomLeft.X, tBottomRight.X));

            return new BoundingRect(minX, minY, maxX, maxY);
        }

        /// <summary>
        /// 'point/vector' contained in BoundingRectEntity?
        /// </summary>
        /// <param name="point">Collision point/vector</param>
        /// <returns>True or False</returns>
        public bool Contains(Vector2 point)
        {
            // Points on the edges count as contained. If the rect is inverted, with Left > Right,
            // no point is ever contained.
            return point.X >= TopLeft.X &&
                   point.X <= BottomRight.X &&
                   point.Y >= TopLeft.Y &&
                   point.Y <= BottomRight.Y;
        }

        /// <summary>
        /// 'bbox' contained in BoundingRectEntity?
        /// </summary>
        /// <param name="bbox">Given BoundingRectEntity</param>
        /// <returns>True or False</returns>
        public bool Contains(BoundingRect bbox)
        {
            // Equal edges count as contained, so a rect contains itself.
            return bbox.Left >= Left &&
                   bbox.Right <= Right &&
                   bbox.Top >= Top &&
                   bbox.Bottom <= Bottom;
        }

        /// <summary>
        /// Intersects with the BoundingRectEntity?
        /// </summary>
        /// <param name="bbox">Given BoundingRectEntity</param>
        /// <returns>True or False</returns>
        public bool Intersects(BoundingRect bbox)
        {
            // Edges are inclusive, so rects that only touch along an edge or at a corner count as
            // intersecting. Both rects are assumed to have Left <= Right and Top <= Bottom.
            return !(Left > bbox.Right ||
                     Right < bbox.Left ||
                     Top > bbox.Bottom ||
                     Bottom < bbox.Top);
        }
    }
}
