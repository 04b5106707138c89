// Placeholder effects, written as MonoGame 3.8.3 MGFX (version 10, OpenGL profile) with GLSL shaders,
// the layout Effect.ReadEffect and Shader's constructor read (MonoGame.Framework for DesktopGL).
using System;
using System.IO;
using System.Text;

namespace ContentBuilder;

/// <summary>
/// Builds two placeholder effects as MGFX byte arrays. Each public method supplies its GLSL,
/// parameters and uniform-buffer layout to Write, which serialises them behind a header that
/// carries a hash of the body.
/// </summary>
static class Mgfx
{
    // EffectParameterClass / EffectParameterType values.
    const byte Scalar = 0, Vector = 1, Matrix = 2, Object = 3;
    /// <summary>
    /// Write compares a parameter's Type with Single to decide whether it gets default float
    /// values; Texture2D parameters get none.
    /// </summary>
    const byte Single = 3, Texture2D = 7;

    /// <summary>
    /// Rows and Columns set how many floats Write emits: a 1x1 scalar writes Default once, a 1x2
    /// vector writes it twice, and a Matrix ignores Default and writes the identity.
    /// </summary>
    record Param(string Name, byte Class, byte Type, byte Rows, byte Columns, float Default = 0);
    /// <summary>
    /// TextureParam indexes the parameters array (-1 for no sampler), and ConstantBuffers indexes
    /// the buffers array.
    /// </summary>
    record Shader(bool Vertex, string Glsl, int TextureParam, int[] ConstantBuffers, (string Name, byte Usage, byte Index)[] Attributes);

    /// <summary>
    /// Pixel shader only, so the SpriteBatch keeps its own vertex shader: texture times vertex
    /// colour times alphaFactor times FadeFactor.
    /// </summary>
    public static byte[] NebulaShader()
    {
        // ps_uniforms_vec4[0].x and [1].x are alphaFactor and FadeFactor, because the buffer puts
        // those parameters at byte offsets 0 and 16, one vec4 slot each.
        const string pixel = @"#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

uniform vec4 ps_uniforms_vec4[2];
uniform sampler2D ps_s0;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
	gl_FragColor = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor * (ps_uniforms_vec4[0].x * ps_uniforms_vec4[1].x);
}
";
        // With vertexShader -1 the pass binds no vertex shader, and pixelShader 0 picks the only
        // shader. Texture is parameter 2, and the 32-byte buffer spans the two 16-byte slots.
        return Write(
            new[] { new Param("alphaFactor", Scalar, Single, 1, 1, 1), new Param("FadeFactor", Scalar, Single, 1, 1, 1), new Param("Texture", Object, Texture2D, 0, 0) },
            new[] { ("ps_uniforms_vec4", 32, new[] { 0, 1 }, new[] { 0, 16 }) },
            new[] { new Shader(false, pixel, 2, new[] { 0 }, new (string, byte, byte)[0]) },
            "Nebula", -1, 0);
    }

    /// <summary>
    /// The particle effect Power.ParticleGPUSystem draws with: its vertex shader places each
    /// corner of a particle's quad from the particle's start state and age, as the system's CPU
    /// path does; the pixel shader is texture times colour.
    /// </summary>
    public static byte[] ParticleEffect()
    {
        // Worked fade: vFrontColor scales by 6.7*n*(1-n)^2, which is 0 at birth and at n = 1. At n
        // = 1/3 it is 6.7*(1/3)*(4/9), about 0.99. The last three lines apply posFixup, flipping y
        // and offsetting xy. They then remap z from 0..w to -w..w.
        const string vertex = @"#ifdef GL_ES
precision highp float;
precision mediump int;
#endif

uniform vec4 vs_uniforms_vec4[12];
uniform vec4 posFixup;
attribute vec4 vs_v0;
attribute vec4 vs_v1;
attribute vec4 vs_v2;
attribute vec4 vs_v3;
attribute vec4 vs_v4;
attribute vec4 vs_v5;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;
#define Projection0 vs_uniforms_vec4[0]
#define Projection1 vs_uniforms_vec4[1]
#define Projection2 vs_uniforms_vec4[2]
#define Projection3 vs_uniforms_vec4[3]
#define CurrentTime vs_uniforms_vec4[4].x
#define Duration vs_uniforms_vec4[5].x
#define DurationRandomness vs_uniforms_vec4[6].x
#define Force vs_uniforms_vec4[7].xy
#define EndVelocity vs_uniforms_vec4[8].x
#define RotateSpeed vs_uniforms_vec4[9].xy
#define StartSize vs_uniforms_vec4[10].xy
#define EndSize vs_uniforms_vec4[11].xy

void main()
{
	float age = (CurrentTime - vs_v5.x) * (1.0 + vs_v4.x * DurationRandomness);
	float n = clamp(age / Duration, 0.0, 1.0);
	vec2 position = vs_v1.xy + vs_v2.xy * (n + (EndVelocity - 1.0) * n * n / 2.0) * Duration + Force * (0.5 * age * age);
	float size = mix(mix(StartSize.x, StartSize.y, vs_v4.y), mix(EndSize.x, EndSize.y, vs_v4.y), n) * vs_v5.y;
	float rotation = mix(RotateSpeed.x, RotateSpeed.y, vs_v4.w) * age;
	vec2 corner = vs_v0.xy * (size * 0.5);
	corner = vec2(corner.x * cos(rotation) - corner.y * sin(rotation), corner.x * sin(rotation) + corner.y * cos(rotation));
	vec4 world = vec4(position + corner, 0.0, 1.0);
	gl_Position = vec4(dot(world, Projection0), dot(world, Projection1), dot(world, Projection2), dot(world, Projection3));
	vFrontColor = vs_v3 * (n * (1.0 - n) * (1.0 - n) * 6.7);
	vTexCoord0 = vec4((vs_v0.xy + 1.0) * 0.5, 0.0, 0.0);
	gl_Position.y = gl_Position.y * posFixup.y;
	gl_Position.xy += posFixup.zw * gl_Position.ww;
	gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
}
";
        // Shader index 0 in ParticleEffect. Its sampler must be named ps_s0, the name Write
        // records for every sampler.
        const string pixel = @"#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

uniform sampler2D ps_s0;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
	gl_FragColor = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor;
}
";
        // VertexElementUsage: Position 0, Color 1, TextureCoordinate 2, Normal 3 (ParticleGPUVertex's declaration).
        var attributes = new (string, byte, byte)[] { ("vs_v0", 0, 2), ("vs_v1", 0, 0), ("vs_v2", 3, 0), ("vs_v3", 1, 0), ("vs_v4", 0, 1), ("vs_v5", 2, 0) };
        // Buffer entries pair parameter indices 0 to 8 with byte offsets. Projection takes 64
        // bytes at 0, and each later parameter takes one 16-byte slot, so EndSize at 176 ends at
        // 192. The pass uses shader 1 as vertex and 0 as pixel.
        return Write(
            new[]
            {
                new Param("Projection", Matrix, Single, 4, 4), new Param("CurrentTime", Scalar, Single, 1, 1),
                new Param("Duration", Scalar, Single, 1, 1, 1), new Param("DurationRandomness", Scalar, Single, 1, 1),
                new Param("Force", Vector, Single, 1, 2), new Param("EndVelocity", Scalar, Single, 1, 1, 1),
                new Param("RotateSpeed", Vector, Single, 1, 2), new Param("StartSize", Vector, Single, 1, 2),
                new Param("EndSize", Vector, Single, 1, 2), new Param("Texture", Object, Texture2D, 0, 0),
            },
            new[] { ("vs_uniforms_vec4", 192, new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8 }, new[] { 0, 64, 80, 96, 112, 128, 144, 160, 176 }) },
            new[] { new Shader(false, pixel, 9, new int[0], new (string, byte, byte)[0]), new Shader(true, vertex, -1, new[] { 0 }, attributes) },
            "Particles", 1, 0);
    }

    /// <summary>One technique with one pass; the key tells effects apart in the device's effect cache.</summary>
    static byte[] Write(Param[] parameters, (string Name, int Size, int[] Params, int[] Offsets)[] buffers, Shader[] shaders, string technique, int vertexShader, int pixelShader)
    {
        // Only this body is hashed, not the header written after it.
        var body = new MemoryStream();
        // Strings go out length-prefixed in UTF-8, matching the Name fields read back.
        var w = new BinaryWriter(body, Encoding.UTF8);
        w.Write(buffers.Length);
        foreach (var buffer in buffers)
        {
            w.Write(buffer.Name);
            // Buffer size is narrowed to 16 bits, so sizes above 32767 would not survive.
            w.Write((short)buffer.Size);
            w.Write(buffer.Params.Length);
            // Each parameter index is a 4-byte int; its offset is a ushort.
            for (int i = 0; i < buffer.Params.Length; i++) { w.Write(buffer.Params[i]); w.Write((ushort)buffer.Offsets[i]); }
        }
        w.Write(shaders.Length);
        foreach (var shader in shaders)
        {
            w.Write(shader.Vertex);
            // GLSL is stored as a length-prefixed ASCII byte block, not as a BinaryWriter string.
            byte[] glsl = Encoding.ASCII.GetBytes(shader.Glsl);
            w.Write(glsl.Length);
            w.Write(glsl);
            if (shader.TextureParam < 0)
                w.Write((byte)0);
            else
            {
                // One 2D sampler on texture slot 0, no sampler state of its own.
                w.Write((byte)1);
                w.Write((byte)0); w.Write((byte)0); w.Write((byte)0); w.Write(false);
                // Matches the uniform sampler2D ps_s0 declared in the shaders.
                w.Write("ps_s0");
                // Links the sampler to the Texture parameter, so setting that parameter binds the
                // texture.
                w.Write((byte)shader.TextureParam);
            }
            w.Write((byte)shader.ConstantBuffers.Length);
            foreach (int buffer in shader.ConstantBuffers)
                w.Write((byte)buffer);
            w.Write((byte)shader.Attributes.Length);
            foreach (var attribute in shader.Attributes)
            {
                w.Write(attribute.Name); w.Write(attribute.Usage); w.Write(attribute.Index); w.Write((short)0);
            }
        }
        w.Write(parameters.Length);
        foreach (var p in parameters)
        {
            w.Write(p.Class); w.Write(p.Type); w.Write(p.Name); w.Write("");
            w.Write(0); // annotations
            w.Write(p.Rows); w.Write(p.Columns);
            w.Write(0); w.Write(0); // no elements, no struct members
            // Example for the 4x4 Projection: i % 5 == 0 holds for i = 0, 5, 10 and 15, the
            // diagonal, giving the identity. Object parameters write no values.
            if (p.Type == Single)
                for (int i = 0; i < p.Rows * p.Columns; i++)
                    w.Write(p.Class == Matrix ? (i % 5 == 0 ? 1f : 0f) : p.Default);
        }
        w.Write(1);
        w.Write(technique);
        w.Write(0);
        // One pass, named P0.
        w.Write(1);
        w.Write("P0");
        w.Write(0);
        // Indices into the shaders array; -1 leaves that stage empty.
        w.Write(vertexShader);
        w.Write(pixelShader);
        w.Write(false); w.Write(false); w.Write(false); // no blend, depth-stencil or rasterizer state
        // The body ends with the signature as well as starting the file with it.
        w.Write(Signature);
        w.Flush();

        byte[] bytes = body.ToArray();
        var file = new MemoryStream();
        var f = new BinaryWriter(file);
        // Header: signature, two version bytes, the body hash, then the body.
        f.Write(Signature);
        f.Write((byte)10);
        f.Write((byte)0);
        f.Write(Fnv1a(bytes));
        f.Write(bytes);
        f.Flush();
        return file.ToArray();
    }

    /// <summary>
    /// Packs the four ASCII bytes into an int; written back little-endian, they come out in order
    /// on a little-endian machine.
    /// </summary>
    static readonly int Signature = BitConverter.ToInt32(Encoding.ASCII.GetBytes("MGFX"));

    static int Fnv1a(byte[] bytes)
    {
        // Each byte is XORed in, then multiplied; uint arithmetic wraps modulo 2^32.
        uint hash = 2166136261;
        foreach (byte b in bytes)
            hash = (hash ^ b) * 16777619;
        // Reinterprets the 32 bits as a signed int for BinaryWriter.
        return (int)hash;
    }
}
