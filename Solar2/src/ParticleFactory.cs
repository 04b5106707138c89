/*
 * Holds the game's particle systems and offers spawn helpers that turn one gameplay event into a
 * batch of tinted particles. The five CPU systems are built with a fixed count, while the GPU
 * systems are built from the world's content. ReloadGPUParticles can rebuild the GPU systems,
 * putting each new instance into the depth manager in place of the old one. Each frame the owner
 * calls Update to advance every system and UpdateCamera to pass the current matrices to the GPU
 * systems. Every Create method except CreateZap skips off-screen positions, picks each particle's
 * colour at random between a darkened and a lightened tint, and adds the particle to one system.
 */
using System;
using System.Collections.Generic;
using Power;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;

namespace Solar2
{
    /// <summary>
    /// A factory for creating particles in a standard way.
    /// </summary>
    public class ParticleFactory
    {
        /// <summary>
        /// Shared by all factory instances; it gives the random blend factor for each particle's
        /// tint.
        /// </summary>
        static Random random = new Random();

        /// <summary>
        /// Supplies the content used to build GPU systems, the camera used for culling and the
        /// graphics used for the zap animation.
        /// </summary>
        World world;

        //CPU Systems
        public ParticleCPUSystem<ParticleCPU> AbsorbParticles;
        public ParticleCPUSystem<ParticleCPU> StarAbsorbParticles;
        public ParticleCPUSystem<ParticleCPU> BodyExtraParticles;
        public ParticleCPUSystem<ParticleCPU> CutsceneParticles;
        /// <summary>
        /// Typed as ZapParticle rather than ParticleCPU so CreateZap can call the longer Init that
        /// takes an end anchor.
        /// </summary>
        public ParticleCPUSystem<ZapParticle> ZapParticles;

        // GPU Systems
        public ShipExhaust ShipExhaustParticles;
        public BodySmoke BodySmokeParticles;
        public ShipSmoke ShipSmokeParticles;
        public Fragments FragmentParticles;
        public ShipElectric ShipElectricParticles;
        public ShipSpark ShipSparkParticles;
        public BodyDust BodyDustParticles;
        public CutsceneSpark CutsceneSparkParticles;

        public static bool DebugDrawParticles = true;

        /// <summary>
        /// Scratch buffer for CreateCircularFragments that is cleared and refilled on each call, so
        /// its contents only hold until the next call.
        /// </summary>
        public List<Vector2> tempParticlePoints = new List<Vector2>(200);

        public ParticleFactory(World world)
        {
            this.world = world;
            // Both static counters are zeroed before any GPU system below is built, so
            // construction starts from the same shared state here and in ReloadGPUParticles.
            ParticleGPUSystem.StaggeredParticleAssigned = 0;
            ParticleGPUSystem.StaggeredParticleIndex = 0;

            //CPU Systems............................
            CutsceneParticles = new ParticleCPUSystem<ParticleCPU>(200, false);

            AbsorbParticles = new ParticleCPUSystem<ParticleCPU>(200, false);

            ZapParticles = new ParticleCPUSystem<ZapParticle>(100, false);

            StarAbsorbParticles = new ParticleCPUSystem<ParticleCPU>(559, false);

            BodyExtraParticles = new ParticleCPUSystem<ParticleCPU>(1000, false);


            //GPU Systems.............................
            BodySmokeParticles = new BodySmoke(world.epsilon.content);

            ShipExhaustParticles = new ShipExhaust(world.epsilon.content);

            FragmentParticles = new Fragments(world.epsilon.content);

            ShipSmokeParticles = new ShipSmoke(world.epsilon.content);

            BodyDustParticles = new BodyDust(world.epsilon.content);

            ShipSparkParticles = new ShipSpark(world.epsilon.content);

            CutsceneSparkParticles = new CutsceneSpark(world.epsilon.content);
        }

        /// <summary>
        /// Rebuilds each GPU system and registers it with the depth manager. For each system the
        /// old instance goes to ReplaceDepth before the field is overwritten, because the field is
        /// the only handle to the object the manager must find. Swapping those two steps would ask
        /// the manager to replace the new object with itself.
        /// </summary>
        public void ReloadGPUParticles(GraphicsDepthManager manager)
        {
            ParticleGPUSystem.StaggeredParticleAssigned = 0;
            ParticleGPUSystem.StaggeredParticleIndex = 0;

            var newBodySmoke = new BodySmoke(world.epsilon.content);
            manager.ReplaceDepth(BodySmokeParticles, newBodySmoke);
            BodySmokeParticles = newBodySmoke;

            var newShipExhaust = new ShipExhaust(world.epsilon.content);
            manager.ReplaceDepth(ShipExhaustParticles, newShipExhaust);
            ShipExhaustParticles = newShipExhaust;

            var newFragments = new Fragments(world.epsilon.content);
            manager.ReplaceDepth(FragmentParticles, newFragments);
            FragmentParticles = newFragments;

            var newShipSmoke = new ShipSmoke(world.epsilon.content);
            manager.ReplaceDepth(ShipSmokeParticles, newShipSmoke);
            ShipSmokeParticles = newShipSmoke;

            var newBodyDust = new BodyDust(world.epsilon.content);
            manager.ReplaceDepth(BodyDustParticles, newBodyDust);
            BodyDustParticles = newBodyDust;

            var newShipSpark = new ShipSpark(world.epsilon.content);
            manager.ReplaceDepth(ShipSparkParticles, newShipSpark);
            ShipSparkParticles = newShipSpark;


            var newCutsceneSpark = new CutsceneSpark(world.epsilon.content);
            manager.ReplaceDepth(CutsceneSparkParticles, newCutsceneSpark);
            CutsceneSparkParticles = newCutsceneSpark;

        }

        /// <summary>
        /// Advances the CPU systems and then the GPU systems by the same elapsed time. It sets no
        /// camera state, so UpdateCamera must be called separately.
        /// </summary>
        public void Update(float elapsed)
        {
            //CPU Systems...................
            AbsorbParticles.Update(elapsed);

            StarAbsorbParticles.Update(elapsed);

            ZapParticles.Update(elapsed);

            BodyExtraParticles.Update(elapsed);

            CutsceneParticles.Update(elapsed);

            //GPU Systems...................
            ShipExhaustParticles.Update(elapsed);

            BodySmokeParticles.Update(elapsed);

            ShipSmokeParticles.Update(elapsed);

            FragmentParticles.Update(elapsed);

            BodyDustParticles.Update(elapsed);

            ShipSparkParticles.Update(elapsed);

            CutsceneSparkParticles.Update(elapsed);
        }

        /// <summary>
        /// Only the GPU systems receive the projection and camera matrices; the CPU systems have no
        /// camera step here.
        /// </summary>
        public void UpdateCamera(Matrix projectionMatrix, Matrix cameraMatrix)
        {
            ShipExhaustParticles.SetCamera(projectionMatrix, cameraMatrix);
            BodySmokeParticles.SetCamera(projectionMatrix, cameraMatrix);
            FragmentParticles.SetCamera(projectionMatrix, cameraMatrix);
            ShipSmokeParticles.SetCamera(projectionMatrix, cameraMatrix);
            BodyDustParticles.SetCamera(projectionMatrix, cameraMatrix);
            ShipSparkParticles.SetCamera(projectionMatrix, cameraMatrix);
            CutsceneSparkParticles.SetCamera(projectionMatrix, cameraMatrix);
        }

        /// <summary>
        /// Sprays smoke sideways from an impact. DOut is turned a quarter turn one way or the
        /// other, a random speed is applied along it, and then the body's velocity is added.
        /// </summary>
        public void CreateBodyHitSmoke(Vector2 position, Vector2 velocity, Vector2 DOut, float velocitySpeed, Color tint, int amount, float scaleFactor)
        {
            // Nothing is spawned when the camera's OnScreen check, given 100 as its second
            // argument, fails, so off-screen hits cost no particles; every spawn method below
            // except CreateZap repeats this check.
            if (!world.Camera.OnScreen(position, 100)) return;

            // Tint range: for pure red the dark end is about (179,0,0) and the light end about
            // (255,77,77), and each particle blends randomly between them.
            Color black = Color.Lerp(tint, Color.Black, 0.3f);
            Color white = Color.Lerp(tint, Color.White, 0.3f);

            // These are the two perpendiculars to DOut: for DOut (1,0), right is (0,-1) and left
            // is (0,1). A coin flip picks one for each particle.
            Vector2 rightToDOut = new Vector2(DOut.Y, -DOut.X);
            Vector2 leftToDOut = new Vector2(-DOut.Y, DOut.X);
            for (int i = 0; i < amount; ++i)
            {
                // Subtracting a product of two draws pushes speeds toward the top: draws of 0.5
                // and 0.4 give (1 - 0.2) * velocitySpeed = 0.8 * velocitySpeed.
                float speed = (1 - Funk.RandFloat() * Funk.RandFloat()) * velocitySpeed;
                Vector2 vel = Funk.RandSpread(Funk.Coin() ? rightToDOut : leftToDOut, speed, speed) + velocity;

                Color elementTint = Color.Lerp(black, white, (float)random.NextDouble());

                BodySmokeParticles.AddParticle(position, vel, elementTint, scaleFactor);
            }
        }

        /// <summary>
        /// Uses the same sideways spray as CreateBodyHitSmoke, but draws speed with
        /// Funk.RandFloat(0, velocitySpeed) without the high bias and sends particles to the
        /// fragment system.
        /// </summary>
        public void CreateBodyHitFragments(Vector2 position, Vector2 velocity, Vector2 DOut, float velocitySpeed, Color tint, int amount, float scaleFactor)
        {
            if (!world.Camera.OnScreen(position, 100)) return;

            // Lerping toward black by 0 leaves the tint unchanged, so fragment colours run from
            // the tint itself to 80% of the way to white.
            Color black = Color.Lerp(tint, Color.Black, 0.0f);
            Color white = Color.Lerp(tint, Color.White, 0.8f);

            Vector2 rightToDOut = new Vector2(DOut.Y, -DOut.X);
            Vector2 leftToDOut = new Vector2(-DOut.Y, DOut.X);
            for (int i = 0; i < amount; ++i)
            {
                float speed = Funk.RandFloat(0, velocitySpeed);

                Vector2 vel = Funk.RandSpread(Funk.Coin() ? rightToDOut : leftToDOut, speed, speed) + velocity;

                Color elementTint = Color.Lerp(black, white, (float)random.NextDouble());

                FragmentParticles.AddParticle(position, vel, elementTint, scaleFactor);
            }
        }

        /// <summary>
        /// All particles share the given position and velocity, so within this method only colour
        /// varies per particle.
        /// </summary>
        public void CreateSmokePlume(Vector2 position, Vector2 velocity, Color tint, int amount, float scaleFactor)
        {
            if (!world.Camera.OnScreen(position, 100)) return;

            Color black = Color.Lerp(tint, Color.Black, 0.3f);
            Color white = Color.Lerp(tint, Color.White, 0.3f);

            for (int i = 0; i < amount; ++i)
            {
                Color elementTint = Color.Lerp(black, white, (float)random.NextDouble());

                BodySmokeParticles.AddParticle(position, velocity, elementTint, scaleFactor);
            }
        }

        /// <summary>
        /// Like CreateSmokePlume, but each particle gets the base velocity plus its own
        /// Funk.RandVector(minVelocity, maxVelocity).
        /// </summary>
        public void CreateCircularSmokePlume(Vector2 position, Vector2 velocity, Color tint, int amount, float minVelocity, float maxVelocity, float scaleFactor)
        {
            if (!world.Camera.OnScreen(position, 100)) return;

            Color black = Color.Lerp(tint, Color.Black, 0.3f);
            Color white = Color.Lerp(tint, Color.White, 0.3f);

            for (int i = 0; i < amount; ++i)
            {
                Color elementTint = Color.Lerp(black, white, (float)random.NextDouble());

                BodySmokeParticles.AddParticle(position, velocity + Funk.RandVector(minVelocity, maxVelocity), elementTint, scaleFactor);
            }
        }

        public void CreateFragments(Vector2 position, Vector2 velocity, Color tint, int amount, float scaleFactor)
        {
            if (!world.Camera.OnScreen(position, 100)) return;

            Color black = Color.Lerp(tint, Color.Black, 0.0f);
            Color white = Color.Lerp(tint, Color.White, 0.8f);

            for (int i = 0; i < amount; ++i)
            {
                Color elementTint = Color.Lerp(black, white, (float)random.NextDouble());

                FragmentParticles.AddParticle(position, velocity, elementTint, scaleFactor);
            }
        }


        /// <summary>
        /// Places fragments at points filling a circle of the given radius around position instead
        /// of taking a count. The number of particles is however many points
        /// Funk.FillCircleWithPoints supplies, and all of them share one velocity.
        /// </summary>
        public void CreateCircularFragments(Vector2 position, Vector2 velocity, Color tint, float radius, float scaleFactor)
        {
            if (!world.Camera.OnScreen(position, 100)) return;

            // The shared buffer is emptied before filling, so the loop below reads only points
            // from this call.
            tempParticlePoints.Clear();
            Funk.FillCircleWithPoints(ref tempParticlePoints, radius, 4);

            Color black = Color.Lerp(tint, Color.Black, 0.0f);
            Color white = Color.Lerp(tint, Color.White, 0.8f);

            for (int i = 0; i < tempParticlePoints.Count; ++i)
            {
                Color elementTint = Color.Lerp(black, white, (float)random.NextDouble());

                FragmentParticles.AddParticle(position + tempParticlePoints[i], velocity, elementTint, scaleFactor);
            }
        }

        /// <summary>
        /// Count-driven counterpart of CreateCircularFragments: every fragment starts at position
        /// and gets the base velocity plus its own Funk.RandVector(minVelocity, maxVelocity).
        /// </summary>
        public void CreateCircularFragmentsProper(Vector2 position, Vector2 velocity, Color tint, int amount, float minVelocity, float maxVelocity, float scaleFactor)
        {
            if (!world.Camera.OnScreen(position, 100)) return;

            Color black = Color.Lerp(tint, Color.Black, 0.0f);
            Color white = Color.Lerp(tint, Color.White, 0.8f);

            for (int i = 0; i < amount; ++i)
            {
                Color elementTint = Color.Lerp(black, white, (float)random.NextDouble());

                FragmentParticles.AddParticle(position, velocity + Funk.RandVector(minVelocity, maxVelocity), elementTint, scaleFactor);
            }
        }

        /// <summary>
        /// Takes no tint: each particle blends randomly between LightYellow and White, and all
        /// particles share one position and velocity.
        /// </summary>
        public void CreateElectrics(Vector2 position, Vector2 velocity, int amount, float scaleFactor)
        {
            if (!world.Camera.OnScreen(position, 100)) return;

            Color black = Color.LightYellow;
            Color white = Color.White;

            for (int i = 0; i < amount; ++i)
            {
                Color elementTint = Color.Lerp(black, white, (float)random.NextDouble());

                ShipElectricParticles.AddParticle(position, velocity, elementTint, scaleFactor);
            }
        }

        /// <summary>
        /// Sparks from one point, each with the base velocity plus its own random vector between
        /// the two bounds, coloured from LightYellow to White.
        /// </summary>
        public void CreateCircularSparks(Vector2 position, Vector2 velocity, int amount, float minVelocity, float maxVelocity, float scaleFactor)
        {
            if (!world.Camera.OnScreen(position, 100)) return;

            Color black = Color.LightYellow;
            Color white = Color.White;

            for (int i = 0; i < amount; ++i)
            {
                Color elementTint = Color.Lerp(black, white, (float)random.NextDouble());
                ShipSparkParticles.AddParticle(position, velocity + Funk.RandVector(minVelocity, maxVelocity), elementTint, scaleFactor);
            }
        }

        /// <summary>
        /// Same colouring as CreateCircularSparks, but every spark keeps the unchanged velocity.
        /// </summary>
        public void CreatePlumeSparks(Vector2 position, Vector2 velocity, int amount, float scaleFactor)
        {
            if (!world.Camera.OnScreen(position, 100)) return;

            Color black = Color.LightYellow;
            Color white = Color.White;

            for (int i = 0; i < amount; ++i)
            {
                Color elementTint = Color.Lerp(black, white, (float)random.NextDouble());
                ShipSparkParticles.AddParticle(position, velocity, elementTint, scaleFactor);
            }
        }

        /// <summary>
        /// Ship counterpart of CreateCircularSmokePlume: it uses ShipSmokeParticles and widens the
        /// colour range to 40% toward black and 40% toward white.
        /// </summary>
        public void CreateCircularShipPlume(Vector2 position, Vector2 velocity, Color tint, int amount, float minVelocity, float maxVelocity, float scaleFactor)
        {
            if (!world.Camera.OnScreen(position, 100)) return;

            Color black = Color.Lerp(tint, Color.Black, 0.4f);
            Color white = Color.Lerp(tint, Color.White, 0.4f);

            for (int i = 0; i < amount; ++i)
            {
                Color elementTint = Color.Lerp(black, white, (float)random.NextDouble());

                ShipSmokeParticles.AddParticle(position, velocity + Funk.RandVector(minVelocity, maxVelocity), elementTint, scaleFactor);
            }
        }

        public void CreateDustPlume(Vector2 position, Vector2 velocity, Color tint, int amount, float scaleFactor)
        {
            if (!world.Camera.OnScreen(position, 100)) return;

            // The range is lopsided, only 10% toward black but 30% toward white, so dust leans
            // lighter than the tint.
            Color black = Color.Lerp(tint, Color.Black, 0.1f);
            Color white = Color.Lerp(tint, Color.White, 0.3f);

            for (int i = 0; i < amount; ++i)
            {
                Color elementTint = Color.Lerp(black, white, (float)random.NextDouble());
                // The velocity is scaled by a random draw times 5, turned within a quarter-pi (45
                // degree) angle spread, and then added back to velocity. A draw of 0.5 on (10,0)
                // gives (25,0), or (35,0) in total if left unturned.
                Vector2 randomAngle = Funk.RandAngleSpread(Funk.RandFloat() * velocity * 5, 0.78539816339744830961566084581988f) + velocity;

                BodyDustParticles.AddParticle(position, randomAngle, elementTint, scaleFactor);
            }
        }

        public void CreateBodyHitDust(Vector2 position, Vector2 velocity, Vector2 DOut, float velocitySpeed, Color tint, int amount, float scaleFactor)
        {
            if (!world.Camera.OnScreen(position, 100)) return;

            Color black = Color.Lerp(tint, Color.Black, 0.3f);
            Color white = Color.Lerp(tint, Color.White, 0.3f);

            for (int i = 0; i < amount; ++i)
            {
                // Uses the same high-biased speed as CreateBodyHitSmoke, but the dust below is
                // thrown along DOut rather than sideways.
                float speed = (1 - Funk.RandFloat() * Funk.RandFloat()) * velocitySpeed;
                // DOut is scaled by another draw, the speed and 2, and then turned within a
                // half-pi (90 degree) spread. For DOut (1,0), speed 10 and a draw of 0.5, that is
                // (10,0) before the turn.
                Vector2 vel = Funk.RandAngleSpread(Funk.RandFloat() * DOut * speed * 2, 1.57079632679489661923132169163975f) + velocity;

                Color elementTint = Color.Lerp(black, white, (float)random.NextDouble());

                BodyDustParticles.AddParticle(position, vel, elementTint, scaleFactor);
            }
        }

        /// <summary>
        /// Same per-particle random velocity as the other circular spawners, with dust colours 20%
        /// toward black and 40% toward white.
        /// </summary>
        public void CreateCircularDust(Vector2 position, Vector2 velocity, Color tint, int amount, float minVelocity, float maxVelocity, float scaleFactor)
        {
            if (!world.Camera.OnScreen(position, 100)) return;

            Color black = Color.Lerp(tint, Color.Black, 0.2f);
            Color white = Color.Lerp(tint, Color.White, 0.4f);

            for (int i = 0; i < amount; ++i)
            {
                Color elementTint = Color.Lerp(black, white, (float)random.NextDouble());

                BodyDustParticles.AddParticle(position, velocity + Funk.RandVector(minVelocity, maxVelocity), elementTint, scaleFactor);
            }
        }

        /// <summary>
        /// Starts a zap between two anchors. Its start is relativeToStart measured from
        /// startPosition, and its end is relativeToEnd measured from endPosition. Both are reread
        /// at draw time, so the zap follows anchors that move. No on-screen check is made here.
        /// </summary>
        public void CreateZap(IRelativePosition startPosition, Vector2 relativeToStart, IRelativePosition endPosition, Vector2 relativeToEnd, Color color)
        {
            Color start = color * 0.6f;
            Color end = color * 0.6f;

            // When the zap system hands back null, the zap is silently skipped.
            var p = ZapParticles.GetRawParticle();
            if (p == null) return;

            // Arguments in order: 60 fps, played once, zero velocity, rotation and spin, 0.2 as
            // the time, and the same colour at 60% strength at start and end, with unit scale
            // throughout.
            p.Init(world.Graphics.GetAnim("gameplay", 73), 60, ParticleAnimationType.NonLooped,
                startPosition, relativeToStart, Vector2.Zero,
                0, 0, 0.2f,
                start, end,
                Vector2.One, Vector2.One,
                SpriteEffects.None, endPosition, relativeToEnd);
        }
    }

    /// <summary>
    /// CPU particle drawn as a sprite stretched from its own anchored position to a second anchor.
    /// </summary>
    public class ZapParticle : ParticleCPU
    {
        /// <summary>
        /// Read on every Draw, so Init must set it before the particle is drawn; Removed sets it
        /// back to null.
        /// </summary>
        public IRelativePosition endPosition;
        Vector2 relativeToEnd;

        public ZapParticle() : base()
        {
            
        }

        public void Init(SpriteSheetRuntime.Anim anim, int fps, ParticleAnimationType type, IRelativePosition relativePosition, Vector2 position, Vector2 velocity, float rotation, float rotationSpeed, float time, Color startColor, Color endColor, Vector2 startScale, Vector2 endScale, SpriteEffects mirror, IRelativePosition endPosition, Vector2 relativeToEnd)
        {
            base.Init(anim, fps, type, relativePosition, position, velocity, rotation, rotationSpeed, time, startColor, endColor, startScale, endScale, mirror);
            this.endPosition = endPosition;

            this.relativeToEnd = relativeToEnd;
        }

        /// <summary>
        /// Drops the reference to the end anchor so a finished particle no longer keeps that object
        /// reachable.
        /// </summary>
        public override void Removed()
        {
            base.Removed();
            endPosition = null;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Vector from the start point to the end point, with both points resolved from their
            // anchors at draw time.
            Vector2 difference = Vector2.Subtract(
                endPosition.RelativePosition + relativeToEnd,
                 relativePosition.RelativePosition + position);

            float angle = (float)Math.Atan2(difference.Y, difference.X);

            // The sprite is stretched along the zap so that 200 units of length give scale 1: a
            // zap 400 long draws at x-scale 2, while the height stays at 0.15.
            Vector2 scale = new Vector2(difference.Length() / 200, 0.15f);

            // Drawn at the start point, rotated by angle, with layer depth 1.
            spriteBatch.Draw(anim.SpriteSheet.Texture, relativePosition.RelativePosition + position, animRect,
                             color, angle,
                             anim.GetOrigin(controller.currentFrame, mirror), scale,
                             mirror, 1);
        }
    }
}
