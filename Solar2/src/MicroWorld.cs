/*
 * Shows one saved body and its moons as a scene of its own. The constructor fills fixed pools of
 * bodies and builds an offscreen render target. LoadInSaved swaps the shown body. Update advances
 * every pooled object, the shared particle system and the shown body's orbit layout.
 * DrawRenderTarget paints the scene into the target, and Draw blits that target with a fade. The
 * target's size comes from static fields set by LoadRenderTarget, so that call must come before
 * construction, and DrawRenderTarget must run before Draw for the frame's image to be current.
 */
using System;
using System.Collections.Generic;
using Power;
using Microsoft.Xna.Framework;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework.Graphics;

namespace Solar2
{
    public class MicroWorld : CoreWorld
    {
        public GraphicsDepthManager Graphics;

        public ParticleCPUSystem<ParticleCPU> BodyExtraParticles;

        GraphicsDevice device;

        RenderTarget2D renderTarget;
        static int renderWidth;
        static int renderHeight;

        public Body displayedBody = null;

        public MicroWorld(Microsoft.Xna.Framework.Content.ContentManager content, GraphicsDevice device)
        {
            this.device = device;

            Graphics = new GraphicsDepthManager();

            Graphics.AddSheets(new[] { content.Load<SpriteSheet>("Gameplay/gameplay") });

            SavedBodies = new SavedBodyManager(this);
            Orbits = new OrbitManager(null);

            BodyExtraParticles = new ParticleCPUSystem<ParticleCPU>(1000, false);

            // Pools are filled once here at fixed sizes (400 asteroids, 20 planets, 400 stars, 5
            // multi-stars, 5 black holes), and each object is given the pool it belongs to.
            Asteroid[] a = new Asteroid[400];
            for (int i = 0; i < a.Length; i++)
                a[i] = new Asteroid(null, Graphics, asteroids);
            asteroids.FillPool(a);

            Planet[] p = new Planet[20];
            for (int i = 0; i < p.Length; i++)
                p[i] = new Planet(null, Graphics, planets);
            planets.FillPool(p);

            Star[] s = new Star[400];
            for (int i = 0; i < s.Length; i++)
                s[i] = new Star(null, Graphics, stars);
            stars.FillPool(s);
            MultiStar[] m = new MultiStar[5];
            for (int i = 0; i < m.Length; i++)
                m[i] = new MultiStar(null, Graphics, multiStars);
            multiStars.FillPool(m);

            BlackHole[] b = new BlackHole[5];
            for (int i = 0; i < b.Length; i++)
                b[i] = new BlackHole(null, Graphics, blackHoles);
            blackHoles.FillPool(b);

            LoadDepths();

            // PreserveContents keeps the target's pixels across render-target switches, which Draw
            // relies on because it blits whatever DrawRenderTarget last left there.
            Microsoft.Xna.Framework.Graphics.SurfaceFormat surf = new SurfaceFormat();
            renderTarget = new RenderTarget2D(device, renderWidth, renderHeight, false, surf, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
            // A device reset loses the target, so DeviceReset rebuilds it at the currently stored
            // size.
            device.DeviceReset += new EventHandler<EventArgs>(DeviceReset);
        }

        void LoadDepths()
        {
            Graphics.AddDepth(stars, "gameplay", DrawMethod.Linear);
            Graphics.AddDepth(planets, "gameplay");
            Graphics.AddDepth(asteroids, "gameplay");
            Graphics.AddDepth(blackHoles, "gameplay");
            Graphics.AddDepth(BodyExtraParticles, "gameplay", DrawMethod.Linear);
            Graphics.AddDepth(Orbits, "gameplay");

            Graphics.SortDepths();
        }

        public void Unload()
        {
            renderTarget.Dispose();
            // A new delegate instance still removes the handler added in the constructor, because
            // delegate equality compares the target object and the method.
            device.DeviceReset -= new EventHandler<EventArgs>(DeviceReset);
        }

        void DeviceReset(object sender, EventArgs e)
        {
            renderTarget.Dispose();
            renderTarget = new RenderTarget2D(device, renderWidth, renderHeight, false, new SurfaceFormat(), DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
        }

        /// <summary>
        /// Only records the size; an existing target is rebuilt lazily in DrawRenderTarget once its
        /// bounds no longer match.
        /// </summary>
        public static void LoadRenderTarget(GraphicsDevice device, int width, int height)
        {
            renderWidth = width;
            renderHeight = height;
        }

        public void LoadInSaved(SavedBody savedBody, Vector2 spawnPosition)
        {
            // The previous body and its moons are removed first, so at most one saved body is
            // shown at a time.
            ClearDisplayed();

            displayedBody = this.SavedBodies.LoadIngameSavedBody(savedBody, spawnPosition, true);
            displayedBody.missionObject = true;
        }

        public void ClearDisplayed()
        {
            if (displayedBody != null) ClearBody(displayedBody);
            displayedBody = null;

            BodyExtraParticles.ClearAllParticles();
        }

        public void DisplayedBodyPosition(Vector2 newPos)
        {
            if (displayedBody == null) return;
            displayedBody.position = newPos;
        }

        public void ClearBody(Body body)
        {
            // Removes moons depth-first before the body itself; the loop always takes entry 0 and
            // relies on that removal shrinking moonOrbits, otherwise it would never end.
            while (body.moonOrbits.Count > 0)
            {
                ClearBody(body.moonOrbits[0].moon);
            }

            body.Remove();
        }

        public void Update(float elapsed)
        {
            for (int i = 0; i < planets.objects.Count; i++)
                planets.objects[i].Update(elapsed, BodyExtraParticles);
            for (int i = 0; i < asteroids.objects.Count; i++)
                asteroids.objects[i].Update(elapsed, BodyExtraParticles);
            for (int i = 0; i < multiStars.objects.Count; i++)
                multiStars.objects[i].Update(elapsed, BodyExtraParticles);
            for (int i = 0; i < stars.objects.Count; i++)
                stars.objects[i].Update(elapsed, BodyExtraParticles);
            for (int i = 0; i < blackHoles.objects.Count; i++)
                blackHoles.objects[i].Update(elapsed, BodyExtraParticles);

            BodyExtraParticles.Update(elapsed);

            if (displayedBody != null)
            {
                float multiplier;
                // The multiplier output is required by the call but not used here.
                Orbits.ArrangeOrbitTree(displayedBody, out multiplier);
            }
        }

        public virtual void DrawRenderTarget(SpriteBatch spriteBatch, Vector2 position, float scale, Matrix menuMatrix)
        {
            // Covers a LoadRenderTarget call that changed the size after the target was built.
            if (renderTarget.Bounds.Width != renderWidth || renderTarget.Bounds.Height != renderHeight)
            {
                renderTarget.Dispose();
                renderTarget = new RenderTarget2D(spriteBatch.GraphicsDevice, renderWidth, renderHeight, false, new SurfaceFormat(), DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
            }

            spriteBatch.GraphicsDevice.SetRenderTarget(renderTarget);
            spriteBatch.GraphicsDevice.Clear(Color.Transparent);

            // XNA multiplies row vectors, so these apply left to right: with scale 2 and position
            // (100, 50), a point at (10, 0) becomes (20, 0), then (120, 50), before menuMatrix is
            // applied.
            Matrix newTransform = Matrix.Identity * Matrix.CreateScale(scale) * Matrix.CreateTranslation(position.X, position.Y, 0) * menuMatrix;

            Graphics.Draw(spriteBatch, newTransform, Matrix.Identity);

            // Restores the back buffer so later drawing this frame does not land in the target.
            spriteBatch.GraphicsDevice.SetRenderTarget(null);
        }

        public virtual void Draw(SpriteBatch spriteBatch, float alpha)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

            // Multiplying White by alpha scales all four channels, which suits AlphaBlend's
            // premultiplied blending, so alpha 0.5 shows the scene at half opacity; the target is
            // drawn unscaled at the origin.
            spriteBatch.Draw(renderTarget, Vector2.Zero, Color.White * alpha);

            spriteBatch.End();
        }
    }
}
