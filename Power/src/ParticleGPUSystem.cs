using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Power
{
    /// <summary>
    /// A particle system described by a ParticleGPUSettings, kept in a ring buffer of
    /// MaxParticles. Each particle stores only its start state (position, velocity, tint, random
    /// values, birth time and scale); its state at any age is computed from the settings, either
    /// in the particle effect's vertex shader or, when UseCPU is set, on the CPU and drawn with
    /// the SpriteBatch.
    /// </summary>
    public class ParticleGPUSystem : IDrawableObject
    {
        /// <summary>
        /// Simulate on the CPU and draw with the SpriteBatch instead of the particle effect.
        /// </summary>
        public static bool UseCPU = false;

        /// <summary>
        /// The system whose turn it is this frame to retire its expired particles.
        /// </summary>
        public static int StaggeredParticleIndex = 0;

        /// <summary>
        /// Number of turns handed out; each new system takes the next one.
        /// </summary>
        public static int StaggeredParticleAssigned = 0;

        static Effect particleEffect;
        static GraphicsDevice graphicsDevice;
        static Random random = new Random();

        readonly ParticleGPUSettings settings = new ParticleGPUSettings();
        readonly Texture2D texture;
        readonly int staggeredIndex;

        // Four vertices per particle; the CPU path reads only the first of each four.
        readonly ParticleGPUVertex[] particles;
        DynamicVertexBuffer vertexBuffer;
        IndexBuffer indexBuffer;

        // Ring buffer: active particles run from firstActiveParticle to firstFreeParticle; those
        // from firstNewParticle on have not been drawn (uploaded) yet.
        int firstActiveParticle;
        int firstNewParticle;
        int firstFreeParticle;

        float currentTime;
        Matrix projectionMatrix = Matrix.Identity;
        Matrix cameraMatrix = Matrix.Identity;

        /// <summary>
        /// Takes the effect and device every system draws with. Called once by PowerMain.
        /// </summary>
        public static void Initialize(Effect effect, GraphicsDevice device)
        {
            particleEffect = effect;
            graphicsDevice = device;
        }

        /// <summary>
        /// Passes the turn to retire expired particles on to the next system, looping round.
        /// </summary>
        public static void UpdateStaggeredIndex()
        {
            StaggeredParticleIndex++;
            if (StaggeredParticleIndex >= StaggeredParticleAssigned)
                StaggeredParticleIndex = 0;
        }

        public ParticleGPUSystem(ContentManager content)
        {
            InitializeSettings(settings);
            texture = content.Load<Texture2D>(settings.TextureName);
            staggeredIndex = StaggeredParticleAssigned++;

            particles = new ParticleGPUVertex[settings.MaxParticles * 4];
            for (int i = 0; i < settings.MaxParticles; i++)
            {
                particles[i * 4 + 0].Corner = new Microsoft.Xna.Framework.Graphics.PackedVector.Short2(-1, -1);
                particles[i * 4 + 1].Corner = new Microsoft.Xna.Framework.Graphics.PackedVector.Short2(1, -1);
                particles[i * 4 + 2].Corner = new Microsoft.Xna.Framework.Graphics.PackedVector.Short2(1, 1);
                particles[i * 4 + 3].Corner = new Microsoft.Xna.Framework.Graphics.PackedVector.Short2(-1, 1);
            }

            if (!UseCPU)
            {
                vertexBuffer = new DynamicVertexBuffer(graphicsDevice, ParticleGPUVertex.VertexDeclaration, settings.MaxParticles * 4, BufferUsage.WriteOnly);

                ushort[] indices = new ushort[settings.MaxParticles * 6];
                for (int i = 0; i < settings.MaxParticles; i++)
                {
                    indices[i * 6 + 0] = (ushort)(i * 4 + 0);
                    indices[i * 6 + 1] = (ushort)(i * 4 + 1);
                    indices[i * 6 + 2] = (ushort)(i * 4 + 2);
                    indices[i * 6 + 3] = (ushort)(i * 4 + 0);
                    indices[i * 6 + 4] = (ushort)(i * 4 + 2);
                    indices[i * 6 + 5] = (ushort)(i * 4 + 3);
                }
                indexBuffer = new IndexBuffer(graphicsDevice, IndexElementSize.SixteenBits, indices.Length, BufferUsage.WriteOnly);
                indexBuffer.SetData(indices);
            }
        }

        /// <summary>
        /// Presets fill in their texture, limits and ranges here.
        /// </summary>
        protected virtual void InitializeSettings(ParticleGPUSettings settings)
        {
        }

        /// <summary>
        /// The projection maps world units to clip space for the effect; the camera matrix maps
        /// them to the screen for the SpriteBatch.
        /// </summary>
        public void SetCamera(Matrix projection, Matrix camera)
        {
            projectionMatrix = projection;
            cameraMatrix = camera;
        }

        public void AddParticle(Vector2 position, Vector2 velocity)
        {
            AddParticle(position, velocity, Color.White, 1f);
        }

        /// <summary>
        /// Adds a particle tinted by color, its sizes multiplied by scale. The given velocity is
        /// multiplied by InputVelocityMultiplier and a random amount within the velocity ranges
        /// is added. Nothing is added while the ring buffer is full.
        /// </summary>
        public void AddParticle(Vector2 position, Vector2 velocity, Color color, float scale)
        {
            int nextFreeParticle = firstFreeParticle + 1;
            if (nextFreeParticle >= settings.MaxParticles)
                nextFreeParticle = 0;
            if (nextFreeParticle == firstActiveParticle)
                return;

            velocity *= settings.InputVelocityMultiplier;
            velocity.X += MathHelper.Lerp(settings.MinVelocityX, settings.MaxVelocityX, (float)random.NextDouble());
            velocity.Y += MathHelper.Lerp(settings.MinVelocityY, settings.MaxVelocityY, (float)random.NextDouble());

            Color randomValues = new Color((byte)random.Next(255), (byte)random.Next(255), (byte)random.Next(255), (byte)random.Next(255));

            for (int i = 0; i < 4; i++)
            {
                int v = firstFreeParticle * 4 + i;
                particles[v].Position = position;
                particles[v].Velocity = velocity;
                particles[v].Color = color;
                particles[v].Random = randomValues;
                particles[v].TimeAndScale = new Vector2(currentTime, scale);
            }

            firstFreeParticle = nextFreeParticle;
        }

        /// <summary>
        /// Advances the clock. On this system's staggered turn, particles past Duration are
        /// retired from the ring buffer.
        /// </summary>
        public void Update(float elapsed)
        {
            currentTime += elapsed;

            if (staggeredIndex == StaggeredParticleIndex)
            {
                while (firstActiveParticle != firstNewParticle)
                {
                    if (currentTime - particles[firstActiveParticle * 4].TimeAndScale.X < settings.Duration)
                        break;
                    firstActiveParticle++;
                    if (firstActiveParticle >= settings.MaxParticles)
                        firstActiveParticle = 0;
                }
            }

            // With nothing alive the clock restarts, so it never loses float precision.
            if (firstActiveParticle == firstFreeParticle)
                currentTime = 0;
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheetRuntime.SpriteSheet spriteSheet)
        {
            if (UseCPU)
            {
                firstNewParticle = firstFreeParticle;
                DrawCPU(spriteBatch);
                return;
            }

            if (firstNewParticle != firstFreeParticle)
                AddNewParticlesToVertexBuffer();

            if (firstActiveParticle == firstFreeParticle)
                return;

            graphicsDevice.BlendState = settings.BlendState;
            graphicsDevice.DepthStencilState = DepthStencilState.None;
            graphicsDevice.RasterizerState = RasterizerState.CullNone;
            graphicsDevice.SamplerStates[0] = SamplerState.LinearClamp;

            EffectParameterCollection parameters = particleEffect.Parameters;
            parameters["Projection"].SetValue(projectionMatrix);
            parameters["CurrentTime"].SetValue(currentTime);
            parameters["Duration"].SetValue(settings.Duration);
            parameters["DurationRandomness"].SetValue(settings.DurationRandomness);
            parameters["Force"].SetValue(settings.Force);
            parameters["EndVelocity"].SetValue(settings.EndVelocity);
            parameters["RotateSpeed"].SetValue(new Vector2(settings.MinRotateSpeed, settings.MaxRotateSpeed));
            parameters["StartSize"].SetValue(new Vector2(settings.MinStartSize, settings.MaxStartSize));
            parameters["EndSize"].SetValue(new Vector2(settings.MinEndSize, settings.MaxEndSize));
            parameters["Texture"].SetValue(texture);

            graphicsDevice.SetVertexBuffer(vertexBuffer);
            graphicsDevice.Indices = indexBuffer;

            foreach (EffectPass pass in particleEffect.CurrentTechnique.Passes)
            {
                pass.Apply();

                if (firstActiveParticle < firstFreeParticle)
                {
                    graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, firstActiveParticle * 6, (firstFreeParticle - firstActiveParticle) * 2);
                }
                else
                {
                    // The active range wraps round the end of the ring buffer.
                    graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, firstActiveParticle * 6, (settings.MaxParticles - firstActiveParticle) * 2);
                    if (firstFreeParticle > 0)
                        graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, firstFreeParticle * 2);
                }
            }
        }

        void AddNewParticlesToVertexBuffer()
        {
            int stride = ParticleGPUVertex.SizeInBytes;

            if (firstNewParticle < firstFreeParticle)
            {
                vertexBuffer.SetData(firstNewParticle * stride * 4, particles, firstNewParticle * 4, (firstFreeParticle - firstNewParticle) * 4, stride, SetDataOptions.NoOverwrite);
            }
            else
            {
                vertexBuffer.SetData(firstNewParticle * stride * 4, particles, firstNewParticle * 4, (settings.MaxParticles - firstNewParticle) * 4, stride, SetDataOptions.NoOverwrite);
                if (firstFreeParticle > 0)
                    vertexBuffer.SetData(0, particles, 0, firstFreeParticle * 4, stride, SetDataOptions.NoOverwrite);
            }

            firstNewParticle = firstFreeParticle;
        }

        /// <summary>
        /// Computes each particle as the effect's vertex shader does, and draws it with the
        /// SpriteBatch.
        /// </summary>
        void DrawCPU(SpriteBatch spriteBatch)
        {
            if (firstActiveParticle == firstFreeParticle)
                return;

            Vector2 origin = new Vector2(texture.Width, texture.Height) * 0.5f;

            spriteBatch.Begin(SpriteSortMode.Deferred, settings.BlendState, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone, null, cameraMatrix);

            for (int i = firstActiveParticle; i != firstFreeParticle; i = (i + 1) % settings.MaxParticles)
            {
                ParticleGPUVertex particle = particles[i * 4];

                // Age runs faster by up to DurationRandomness times, so a particle lives Duration
                // at the most.
                float age = (currentTime - particle.TimeAndScale.X) * (1 + particle.Random.R / 255f * settings.DurationRandomness);
                float normalizedAge = MathHelper.Clamp(age / settings.Duration, 0, 1);
                if (normalizedAge >= 1)
                    continue;

                // Speed goes from the start velocity to EndVelocity times it over Duration; the
                // distance is its integral. Force accelerates the particle.
                Vector2 position = particle.Position
                    + particle.Velocity * (normalizedAge + (settings.EndVelocity - 1) * normalizedAge * normalizedAge / 2) * settings.Duration
                    + settings.Force * (0.5f * age * age);

                float sizeRandom = particle.Random.G / 255f;
                float startSize = MathHelper.Lerp(settings.MinStartSize, settings.MaxStartSize, sizeRandom);
                float endSize = MathHelper.Lerp(settings.MinEndSize, settings.MaxEndSize, sizeRandom);
                float size = MathHelper.Lerp(startSize, endSize, normalizedAge) * particle.TimeAndScale.Y;

                float rotation = MathHelper.Lerp(settings.MinRotateSpeed, settings.MaxRotateSpeed, particle.Random.A / 255f) * age;

                // Fades in quickly and out slowly, peaking at about a third of its life.
                Color color = particle.Color * (normalizedAge * (1 - normalizedAge) * (1 - normalizedAge) * 6.7f);

                spriteBatch.Draw(texture, position, null, color, rotation, origin,
                    new Vector2(size / texture.Width, size / texture.Height), SpriteEffects.None, 0);
            }

            spriteBatch.End();
        }
    }
}
