/*
 * A screen with its own update list, draw list, sprite batch and collision manager that fades on
 * or off over a set time. Each Update advances the transition, then generates and processes
 * collisions, then updates registered nodes, so collision responses see positions from the
 * previous update. Drawing is split into Begin, Draw and End hooks. TransitionStore renders those
 * into an off-screen target, and TransitionDraw shows the last stored image through a shader
 * driven by TransitionPosition.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using ValleRa.Framework.Collections;
using ValleRa.Framework.Collision;

namespace ValleRa.Framework
{
    public class GameScreen : DrawableGameNode
    {      
        #region Fields & Properties

        // ScreenStates
        private ScreenState state;
        public ScreenState State { get { return state; } set { state = value; } }
        
        // Transitioning
        protected TimeSpan transitionOnTime;
        protected TimeSpan transitionOffTime;
        protected float transitionPosition;

        public TimeSpan TransitionOnTime { get { return transitionOnTime; } }
        public TimeSpan TransitionOffTime { get { return transitionOffTime; } }
        public float TransitionPosition { get { return transitionPosition; } }

        // Game components
        protected SpriteBatch spriteBatch;
        public SpriteBatch SpriteBatch { get { return spriteBatch; } }
        
        // GameNode lists
        protected UpdateList nodesToUpdate;
        protected DrawList nodesToDraw;

        public UpdateList NodesToUpdate { get { return nodesToUpdate; } }
        public DrawList NodesToDraw { get { return nodesToDraw; } }
        
        // Flags
        private bool blocksDraw;
        private bool blocksUpdate;

        public bool BlocksDraw { get { return blocksDraw; } set { blocksDraw = value; } }
        public bool BlocksUpdate { get { return blocksUpdate; } set { blocksUpdate = value; } }

        // Collision
        protected CollisionManager collisionManager;

        // Transition
        protected Texture2D transitionMask;
        protected RenderTarget2D renderTarget;
        protected Effect transitionEffect;

        #endregion

        #region Constructors

        public GameScreen(Game game) : base(game, Vector2.Zero,0f,Vector2.Zero) {
            state = ScreenState.TransitionOn;
            transitionPosition = 0;

            // Two seconds each way. At 16 ms a frame the position moves by 16 / 2000 = 0.008 per
            // frame and reaches 1 after 125 frames.
            transitionOnTime = TimeSpan.FromSeconds(2.0d);
            transitionOffTime = TimeSpan.FromSeconds(2.0d);

            nodesToUpdate = new UpdateList();
            nodesToDraw = new DrawList();

            PresentationParameters pp = Game.GraphicsDevice.PresentationParameters;
            spriteBatch = new SpriteBatch(game.GraphicsDevice);
            // Sized to the back buffer so a stored screen covers it pixel for pixel.
            renderTarget = new RenderTarget2D(game.GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, 1, SurfaceFormat.Color);
            transitionEffect = game.Content.Load<Effect>(@"Effects\transition");

            // The collision world spans the back buffer plus 100 pixels on every side, and its
            // cells split above four nodes. An 800x600 buffer gives corners (-100, -100) and (900,
            // 700); nodes whose bounds leave this area are not placed in the tree.
            collisionManager = new CollisionManager(game, new BoundingRect(Vector2.One * -100, new Vector2(pp.BackBufferWidth + 100, pp.BackBufferHeight + 100)), 4);
        }

        #endregion

        #region Update

        public override void Update( GameTime gameTime ) {
            #region Transitions
            // Check if we are transitioning on. Screens will be most likely fade in.
            if( state == ScreenState.TransitionOn ) {
                // Update transition position.
                transitionPosition = MathHelper.Clamp( 
                    transitionPosition + gameTime.ElapsedGameTime.Milliseconds / (float)transitionOnTime.TotalMilliseconds, 0f, 1f );

                // Check if we are finished transitioning on.
                if( transitionPosition == 1 ) {
                    // The clamp stops the position at exactly 1, so the equality check above can
                    // succeed.
                    state = ScreenState.Active;
                }
            }
            // Check if we are transitioning off. Screens will most likely fade out.
            if( state == ScreenState.TransitionOff ) {
                // Moves down toward 0 with the same step rule; at 0 the screen becomes Hidden.
                transitionPosition = MathHelper.Clamp(
                    transitionPosition - gameTime.ElapsedGameTime.Milliseconds / (float)transitionOffTime.TotalMilliseconds, 0f, 1f );

                if( transitionPosition == 0 ) {
                    state = ScreenState.Hidden;
                }
            }
            #endregion
            
            collisionManager.GenerateCollisions();
            collisionManager.ProccessCollisions();

            nodesToUpdate.Update( gameTime );
        }
        #endregion

        #region Draw, Store and Transition Draw

        public virtual void Begin() {
            spriteBatch.Begin();
        }
        public virtual void Draw( GameTime gameTime ) {
            nodesToDraw.Draw( gameTime, spriteBatch );
        }
        public virtual void End() {
            spriteBatch.End();
        }

        /// <summary>
        /// Store graphics for later use in transitions.
        /// </summary>
        public void TransitionStore( GameTime gameTime ) {
            // Drawing now goes to renderTarget. It is cleared to black so any area the screen does
            // not draw stays black.
            Game.GraphicsDevice.SetRenderTarget( 0, renderTarget );
            Game.GraphicsDevice.Clear( Color.Black );

            Begin();
            Draw(gameTime);
            End();

            // The back buffer must be restored before TransitionDraw reads renderTarget as a
            // texture.
            Game.GraphicsDevice.SetRenderTarget( 0, null );
        }

        /// <summary>
        /// Draw stored graphics using transition effect.
        /// </summary>
        public void TransitionDraw( GameTime gameTime ) {
            // Immediate mode makes the sprite batch set its states and draw at once, so the effect
            // pass begun below applies to the sprite.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
            // The mask goes on texture stage 1, while stage 0 receives the stored screen from the
            // sprite draw.
            Game.GraphicsDevice.Textures[1] = transitionMask;
            
            // Set shader parameters
            transitionEffect.Parameters["TransitionPosition"].SetValue( transitionPosition );
            
            // Begin the effect
            transitionEffect.Begin();

            // Get passess
            transitionEffect.CurrentTechnique.Passes[0].Begin();

            // Draw
            spriteBatch.Draw( renderTarget.GetTexture(), Vector2.Zero, Color.White );
            
            // End passess
            transitionEffect.CurrentTechnique.Passes[0].End();

            // End the effect
            transitionEffect.End();

            spriteBatch.End();
        }
        #endregion

        //Helper methods
        public void Register(GameNode node) {
            // C# picks the overload by the argument's compile-time type. A collidable node passed
            // through a GameNode or DrawableGameNode variable therefore misses the draw list, the
            // collision list or both.
            nodesToUpdate.Register( node );
        }

        public void Register(DrawableGameNode node) {
            nodesToUpdate.Register( node );
            nodesToDraw.Register( node );
        }
        public void Register(CollidableGameNode node)
        {
            nodesToUpdate.Register(node);
            nodesToDraw.Register(node);
            collisionManager.Register(node);
        }
    }
}
