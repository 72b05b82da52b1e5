/*
 * Describes one particle vertex as the graphics device lays it out: a position, a velocity, a
 * random colour and a time, 32 bytes in all. The VertexElements offsets 0, 12, 24 and 28 follow
 * the field order, so the fields, the elements and SizeInBytes must change together.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using ValleRa.Framework;

namespace ValleRa.Framework.Particle {
    // A vertex declaration describing the graphics device vertex format structure for ParticleSystem. 
    internal struct ParticleVertex {
        public Vector3 Position;
        public Vector3 Velocity;
        public Color Random;
        public float Time;

        public const int SizeInBytes = 8 * 4;
        /// <summary>
        /// Velocity is declared under the Normal usage and Time under TextureCoordinate, so the
        /// shader reads them through those semantics.
        /// </summary>
        public static readonly VertexElement[] VertexElements = new[] {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement( 0, sizeof(float)*3, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Normal, 0 ),
            new VertexElement( 0, sizeof(float)*6, VertexElementFormat.Color, VertexElementMethod.Default, VertexElementUsage.Color, 0 ),   
            new VertexElement( 0, sizeof(float)*7, VertexElementFormat.Single, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0 )
        };
    }
}
