/*
 * Defines the per-vertex layout for GPU particles: a packed corner, position, velocity, two colors
 * and a time-and-scale pair. The byte offsets in its VertexDeclaration follow the field order, so
 * the struct's sequential layout and the declaration describe the same 36 bytes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Power
{
    #region Additional classes



    struct ParticleGPUVertex
    {
        public Microsoft.Xna.Framework.Graphics.PackedVector.Short2 Corner;
        public Vector2 Position;
        public Vector2 Velocity;
        public Color Color;
        public Color Random;
        public Vector2 TimeAndScale;

        /// <summary>
        /// Sum of the element sizes: 4 + 8 + 8 + 4 + 4 + 8 = 36.
        /// </summary>
        public const int SizeInBytes = 36;

        /// <summary>
        /// Corner and Random reuse the Position usage with indices 2 and 1, so the shader tells
        /// them apart by usage index.
        /// </summary>
        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(new[]
        {
            new VertexElement(00, VertexElementFormat.Short2, VertexElementUsage.Position, 2),
            new VertexElement(04, VertexElementFormat.Vector2, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Vector2, VertexElementUsage.Normal, 0),
            new VertexElement(20, VertexElementFormat.Color, VertexElementUsage.Color, 0),
            new VertexElement(24, VertexElementFormat.Color, VertexElementUsage.Position, 1),
            new VertexElement(28, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
        });
    }

    #endregion
}
