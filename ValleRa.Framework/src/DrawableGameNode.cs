/*
 * A game node with a draw order, visibility, position, rotation and size, where each change raises
 * an event. DrawOrder and Visible raise their events only when the value actually differs, which
 * lets a DrawList re-sort, add or drop the node. Translate, Rotate and Scale raise Translated,
 * Rotated or Scaled on every call, even for a zero change. World combines size, rotation and
 * position into one matrix, and subclasses override Draw to render.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ValleRa.Framework
{
    public class DrawableGameNode : GameNode, IDrawableItem
    {
        public DrawableGameNode(Game game, Vector2 position, float rotation, Vector2 size)
        : base(game) {
            
            this.position = position;
            this.rotation = rotation;
            this.size = size;

            // The fields are set directly rather than through the setters, so no events fire
            // during construction.
            drawOrder = 0;
            visible = true;   
        }

        // Properties -------------------------------------------------------

        #region Properties
        // Drawing Properties
        private int drawOrder;
        public int DrawOrder {
            get { return drawOrder; }

            set {
                if (drawOrder != value) {
                    drawOrder = value;
                    // The event is raised after the field is stored, so handlers that read
                    // DrawOrder see the new value.
                    onDrawOrderChanged();
                }
            }
        }

        protected internal void onDrawOrderChanged() {
            // The null check skips raising the event when there are no subscribers.
            if (DrawOrderChanged != null) {
                DrawOrderChanged(this, EventArgs.Empty);
            }
        }

        private bool visible;
        public bool Visible {
            get { return visible; }

            set {
                if (visible != value) {
                    visible = value;
                    onVisibleChanged();
                }
            }
        }

        protected internal void onVisibleChanged() {
            if (VisibleChanged != null) {
                VisibleChanged(this, EventArgs.Empty);
            }
        }
        #endregion

        // Drawing Events ---------------------------------------------------

        #region Drawing Events
        public event EventHandler DrawOrderChanged;
        public event EventHandler VisibleChanged;
        #endregion

        // Draw -------------------------------------------------------------

        #region Draw
        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch) {
        }
        #endregion

        // Position and Scale -----------------------------------------------

        #region Position and Scale
        protected Vector2 position;
        public Vector2 Position {
            get { return position; }
        }

        protected float rotation;
        public float Rotation {
            get { return rotation; }
        }

        protected Vector2 size;
        public Vector2 Size {
            get { return size; }
        }

        public Matrix World {
            get {
                // XNA multiplies row vectors, so this scales, then rotates about the origin, then
                // moves. With size (2,3), rotation 0 and position (10,5), the point (1,1) maps to
                // (12,8). The Z scale of 0 flattens depth.
                return Matrix.CreateScale(size.X, size.Y, 0.0f)*
                       Matrix.CreateRotationZ(rotation)*
                       Matrix.CreateTranslation(position.X, position.Y, 0.0f);
            }
        }

        #region Translate
        public void Translate(Vector2 value) {
            // Raises Translated, so a quad tree refiles the node that moved.
            position += value;
            onTranslated();
        }

        public void Translate(float x, float y) {
            position += new Vector2(x, y);
            onTranslated();
        }
        #endregion

        #region Rotate
        public void Rotate(float value) {
            // C# remainder keeps the sign of the dividend, so the angle stays within (-2π, 2π) and
            // a negative total stays negative. For example, 0.5 - 7 gives about -0.217.
            rotation = (rotation + value)%MathHelper.TwoPi;
            onRotated();
        }
        #endregion

        #region Scale
        public void Scale(Vector2 value) {
            // The value is added, not multiplied: size (2,2) scaled by (1,0) gives (3,2), and a
            // negative value shrinks the size.
            size += value;
            onScaled();
        }

        public void Scale(float x, float y) {
            size += new Vector2(x, y);
            onScaled();
        }
        #endregion

        #region Position and Size Events
        public event EventHandler Translated;
        public event EventHandler Rotated;
        public event EventHandler Scaled;

        /// <summary>
        /// The event raisers are virtual. An override that doesn't call the base method stops the
        /// event from reaching its subscribers.
        /// </summary>
        protected internal virtual void onTranslated() {
            if (Translated != null) {
                Translated(this, EventArgs.Empty);
            }
        }

        protected internal virtual void onRotated() {
            if (Rotated != null) {
                Rotated(this, EventArgs.Empty);
            }
        }

        protected internal virtual void onScaled() {
            if (Scaled != null) {
                Scaled(this, EventArgs.Empty);
            }
        }
        #endregion
        #endregion
    }
}
