using System;
using Microsoft.Xna.Framework;
using ValleRa.Framework.Particle;

namespace ParticleExample
{
    /// <summary>
    /// Adds a particle every frame for two seconds, then stops, and exits once the ring has
    /// emptied: each particle lives five seconds and its slot is freed three draws later.
    /// </summary>
    class ParticleGame : Game
    {
        const int AddingFrames = 120;
        const int LastFrame = AddingFrames + 5 * 60 + 10;

        ParticleSystemManager particles;
        Random random = new Random(1);
        int frame;

        public ParticleGame()
        {
            new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            particles = new ParticleSystemManager(this, 1000);
            Components.Add(particles);
        }

        protected override void Update(GameTime gameTime)
        {
            frame++;
            if (frame <= AddingFrames)
                particles.AddParticle(Vector3.Zero, new Vector3((float)random.NextDouble() - 0.5f, (float)random.NextDouble(), 0));
            if (frame == LastFrame)
                Exit();
            base.Update(gameTime);
        }

        static void Main()
        {
            using (ParticleGame game = new ParticleGame())
                game.Run();
        }
    }
}
