using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ValleRa.Framework.Particle
{
    /// <summary>
    /// Particles live in a circular array split into four runs by index, in ring order: active
    /// [firstActiveParticle, firstNewParticle) already on the card, new [firstNewParticle,
    /// firstFreeParticle) not yet uploaded, free [firstFreeParticle, firstRetiredParticle), and
    /// retired [firstRetiredParticle, firstActiveParticle) waiting until the card is done with
    /// them. Each index only moves forward and wraps to 0.
    /// </summary>
    public class ParticleSystemManager : DrawableGameComponent
    {
        #region Fields & Properties

        #region XNA Particle Fields

        private Effect particleEffect;

        private EffectParameter effectViewParameter;
        private EffectParameter effectProjectionParameter;
        private EffectParameter effectViewportHeightParameter;
        private EffectParameter effectTimeParameter;
        
        private ParticleVertex[] particles;
        
        private DynamicVertexBuffer vertexBuffer;
        private VertexDeclaration vertexDeclaration;
        
        /// <summary>
        /// All four indices start equal, which means every run is empty.
        /// </summary>
        private int firstActiveParticle = 0;
        private int firstNewParticle = 0;
        private int firstFreeParticle = 0;
        private int firstRetiredParticle = 0;

        /// <summary>
        /// Seconds since the pool last emptied. Each new particle's Time is stamped with it, and it
        /// is passed to the shader.
        /// </summary>
        private float currentTime;
        /// <summary>
        /// Counts Draw calls. Retired particles store this value so FreeRetiredParticles can count
        /// the frames since retirement.
        /// </summary>
        private int drawCounter = 0;

        private TimeSpan globalParticleDuration;

        #endregion

        private static Random random = new Random();

        #region Camera Properties

        private Matrix view;
        private Matrix projection;

        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// maxParticles is the ring length. One slot always stays empty so that a full ring differs
        /// from an empty one, so at most maxParticles - 1 particles are live (4 gives 3).
        /// </summary>
        public ParticleSystemManager(Game game, int maxParticles) : base(game)
        {
            // create particle array
            particles = new ParticleVertex[maxParticles];
        }

        #endregion

        #region LoadContent

        /// <summary>
        /// The buffer size is the vertex stride, ParticleVertex.SizeInBytes, times the ring length,
        /// so 1000 particles take 32000 bytes.
        /// </summary>
        protected override void LoadContent()
        {
            // Load particle vertex shader
            LoadParticleEffect();

            #region Create Vertex Buffer

            // Layout whats in the particles array
            vertexDeclaration = new VertexDeclaration(GraphicsDevice, ParticleVertex.VertexElements);

            //Layout of a particle
            int size = ParticleVertex.SizeInBytes * particles.Length;

            // Create vertex buffer
            vertexBuffer = new DynamicVertexBuffer(GraphicsDevice, size, BufferUsage.WriteOnly | BufferUsage.Points);

            #endregion

            #region Create Camera

            PresentationParameters pp = Game.GraphicsDevice.PresentationParameters;

            // The camera sits 10 units down negative Z, looking at the origin with Y up.
            view = Matrix.CreateLookAt(Vector3.UnitZ * -10, Vector3.Zero, Vector3.UnitY);
            // The view volume is the back buffer's width and height in units at the 0.1 near
            // plane, with the far plane at 100.
            projection = Matrix.CreatePerspective(pp.BackBufferWidth, pp.BackBufferHeight, 0.1f, 100);

            effectViewParameter.SetValue(view);
            effectProjectionParameter.SetValue(projection);

            #endregion

            // A particle older than this is retired on the next Update.
            globalParticleDuration = TimeSpan.FromSeconds(5); //Default duration of all particles
        }

        /// <summary>
        /// These parameter names must match the ones declared in the ParticleEffect shader.
        /// </summary>
        protected virtual void LoadParticleEffect() {
            particleEffect = Game.Content.Load<Effect>(@"ParticleEffect");
            EffectParameterCollection parameters = particleEffect.Parameters;

            effectViewParameter = parameters[ "View" ];
            effectProjectionParameter = parameters[ "Projection" ];
            effectViewportHeightParameter = parameters[ "ViewportHeight" ];
            effectTimeParameter = parameters[ "CurrentTime" ];
        }
        #endregion

        #region Update

        /// <summary>
        /// Retiring runs before freeing, so a particle retired this frame is never freed in the
        /// same frame.
        /// </summary>
        public override void Update( GameTime gameTime ) {
            currentTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            RetireActiveParticles();
            FreeRetiredParticles();

            // If free particle = active particle then there are no active particles (pool is empty)
            // Therefore reset the current time, so the start offset random number will remain small.
            if( firstActiveParticle == firstFreeParticle )
                currentTime = 0;

            // If retired particle = active particle then there are no retired particles
            if( firstRetiredParticle == firstActiveParticle )
                drawCounter = 0;
        }

        /*Find particles that's duration has exceeded that of the globalParticleDuration.
         Then update their time stamp to that of draw counter. Draw counter will
         tell how many frame since active -> retired.*/
        private void RetireActiveParticles() {
            //Convert TimeSpan to float seconds
            float particleDuration = ( float )globalParticleDuration.TotalSeconds;
            
            // Only uploaded particles are checked; new ones wait until Draw moves them into the
            // active run. The loop stops at the first particle that is too young, because births
            // are in ring order and later particles are younger.
            while( firstActiveParticle != firstNewParticle ) {
                // Find difference between current time and birthime of particle (its age)
                float age = currentTime - particles[firstActiveParticle].Time;

                // If particle age is not old enough then return
                if( age < particleDuration )
                    return;

                // Set Time of particle to drawCounter
                particles[firstActiveParticle].Time = drawCounter;

                // Increment first active particle
                firstActiveParticle++;

                if( firstActiveParticle >= particles.Length )
                    firstActiveParticle = 0;
            }
        }
        /* Find particles that have been retired for at least 3 frames (drawCounter - retired particle time),
         then make them free again. I use 2 becase that is the amount of buffers the XBox 360 has.*/
        private void FreeRetiredParticles() {
            // The loop stops at the first particle retired fewer than 3 draws ago, since particles
            // after it were retired no earlier.
            while( firstRetiredParticle != firstActiveParticle ) {
                // Particle of retiredParticle are how many frames behind drawCounter
                int age = drawCounter - (int)particles[firstRetiredParticle].Time;

                // Once less than 3 frames behind, we know the graphic card has use them, therefore we can recycle the free particles
                if( age < 3 )
                    return;
                                        
                // Advancing firstRetiredParticle turns this slot into free space for AddParticle.
                firstRetiredParticle++;
                
                if( firstRetiredParticle >= particles.Length )
                    firstRetiredParticle = 0;
            }
        }

        #endregion

        #region Draw

        /// <summary>
        /// Uploads new particles, draws everything from the active run through the new run as point
        /// sprites, then counts the frame. drawCounter increments even when nothing is drawn.
        /// </summary>
        public override void Draw( GameTime gameTime ) {
            GraphicsDevice device = GraphicsDevice;

            #region Seting Card Buffers

            // Set vertex buffer to graphics card
            if( vertexBuffer.IsContentLost ) {
                // A lost buffer is refilled from the whole array, including free and retired
                // slots.
                vertexBuffer.SetData(particles);
            }
            // Add any new particles to vertex buffer
            if( firstNewParticle != firstFreeParticle ) {
                // This must run before drawing so that the whole range from firstActiveParticle to
                // firstFreeParticle is on the card.
                AddNewParticlesToVertexBuffer();
            }

            #endregion

            // If there are particles in the active queue, then draw them.
            if( firstActiveParticle != firstFreeParticle ) {
                SetParticleRenderStates( device.RenderState );

                // Set shader parameters. Viewport height is used to determin how big to make the particle, because particles are only 1 pixel in size to begin with.
                effectViewportHeightParameter.SetValue(device.Viewport.Height);
                // The shader works from this time together with each particle's stamped Time.
                effectTimeParameter.SetValue(currentTime);

                // Set the vertex buffer as the source of the particle points. The shader uses point sprites which mean it will expand these 1 pixel size images to ones of greater size.
                device.Vertices[0].SetSource(vertexBuffer, 0, ParticleVertex.SizeInBytes);
                device.VertexDeclaration = vertexDeclaration;

                // Start up shader
                particleEffect.Begin();

                // For every pass in shader
                foreach( EffectPass pass in particleEffect.CurrentTechnique.Passes ) {
                    pass.Begin();
                    
                    // If the number of active particles in the vertex buffer does not wrap around, therefore only part of the buffer contains that particles.

                    if( firstActiveParticle < firstFreeParticle ) {
                        // Draw number of active particles, starting from firstActiveParticle index - to firstFreeParticle.
                        device.DrawPrimitives( PrimitiveType.PointList,
                                                    firstActiveParticle, //Index of where to start the draw within the vertex buffer.
                                                    (firstFreeParticle - firstActiveParticle) );
                    }
                    else { // Else we have to render small segments of the array
                        // Wrapped case: first draw the tail, then the head. With length 100,
                        // active at 90 and free at 5, this draws 10 particles, then 5.
                        device.DrawPrimitives(  PrimitiveType.PointList,
                                                    firstActiveParticle,
                                                    (particles.Length - firstActiveParticle));

                        // If there still particles after the wrap around, then draw them as well
                        if( firstFreeParticle > 0 ) {
                            device.DrawPrimitives(  PrimitiveType.PointList,
                                                        0,
                                                        firstFreeParticle);
                        }
                    }
                    pass.End();
                }
                particleEffect.End();

                // Reset the render states we set at the beginning of this method.
                device.RenderState.PointSpriteEnable = false;
                // Only point sprites and depth writes are restored here.
                device.RenderState.DepthBufferWriteEnable = true;
            }
            drawCounter++;
        }

        /// <summary>
        /// Copies any new particles the vertex buffer
        /// </summary>
        private void AddNewParticlesToVertexBuffer() {
            // This branch handles a new run that doesn't wrap. Equal indices never reach here,
            // because Draw checks for them first.
            if( firstNewParticle < firstFreeParticle ) {
                // Copy batch of new particles into buffer, starting at firstNewIndex(position within buffer).
                
                vertexBuffer.SetData( firstNewParticle * ParticleVertex.SizeInBytes,              // Offset to where data will be written. Keep in mind that this is specified in bytes, not element count.
                                            particles,                      // Source Array
                                            firstNewParticle,               // The index of the element in array to start copying from.
                                            firstFreeParticle - firstNewParticle, // Amonut of elements to copy (how many new particles)
                                            ParticleVertex.SizeInBytes,     // Size of a particle (vertex strid). 
                                            SetDataOptions.NoOverwrite );   // Flags how to deal if we write over data being used by the graphics card.
            }
            else { // We have to wrap around

                // Copy batch of new particles into the end of the buffer.
                vertexBuffer.SetData(   firstNewParticle * ParticleVertex.SizeInBytes,
                                            particles,
                                            firstNewParticle,
                                            particles.Length - firstNewParticle,
                                            ParticleVertex.SizeInBytes,
                                            SetDataOptions.NoOverwrite );

                // If there are any particles at start of array, copy them after the wrap around.
                if( firstFreeParticle > 0 ) {
                    // Copy batch of new particles into start of buffer.
                    vertexBuffer.SetData(   0, 
                                                particles, 
                                                0, 
                                                firstFreeParticle,
                                                ParticleVertex.SizeInBytes,
                                                SetDataOptions.NoOverwrite );
                }
            }

            // The copied particles now join the active run and become subject to retirement.
            firstNewParticle = firstFreeParticle;
        }

        /// <summary>
        /// Helper method to setup particle system render states, specifically point sprites.
        /// </summary>
        private void SetParticleRenderStates(RenderState renderState) {
            renderState.PointSpriteEnable = true;
            // Caps the sprite size at 256 pixels.
            renderState.PointSizeMax = 256;
            renderState.AlphaBlendEnable = true;
            renderState.AlphaBlendOperation = BlendFunction.Add;

            // Enable the depth buffer (so particles won't be visible through solid objects like the ground plane), 
            // but disable depth writes (so particles won't obscure other particles).
            renderState.AlphaTestEnable = true;
            // Alpha test Greater than 0 discards fully transparent pixels, so they leave color and
            // depth untouched.
            renderState.AlphaFunction = CompareFunction.Greater;
            renderState.ReferenceAlpha = 0;
            renderState.DepthBufferEnable = true;
            renderState.DepthBufferWriteEnable = false;
        }

        #endregion

        /// <summary>
        /// Adds a particle into the array, to be drawn during the next call to Draw.
        /// </summary>
        public void AddParticle( Vector3 position, Vector3 velocity ) {
            // Figure out where in the circular queue to allocate the new particle.
            int nextFreeParticle = firstFreeParticle + 1;

            // Wrap to 0. If the next slot is the first retired one, the ring is full and the
            // particle is dropped without notice, so retired slots are never overwritten.
            if( nextFreeParticle >= particles.Length )
                nextFreeParticle = 0;

            // If there are no free particles, we just have to give up.
            if( nextFreeParticle == firstRetiredParticle )
                return;

            Color color = new Color( (byte)random.Next(255), (byte)random.Next(255), (byte)random.Next(255), (byte)random.Next(255) );
            
            // Fill in the particle vertex structure.
            particles[firstFreeParticle].Position = position;
            particles[firstFreeParticle].Velocity = velocity;
            particles[firstFreeParticle].Random = color;
            // Birth time, used by the shader and by RetireActiveParticles.
            particles[firstFreeParticle].Time = currentTime;

            // Advancing firstFreeParticle last puts the particle into the new run, which is
            // uploaded at the next Draw.
            firstFreeParticle = nextFreeParticle;
        }
    }
}
