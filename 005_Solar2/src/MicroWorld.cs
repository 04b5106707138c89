/*
 * A small self-contained world that shows one saved body with its moons and draws it into an
 * off-screen render target. The constructor builds its own graphics manager, particle system and
 * orbit manager, fills fixed pools for asteroids, planets, stars, multi-stars and black holes, and
 * registers them as draw depths. LoadInSaved swaps the shown body, and Update advances every
 * pooled body and the particles, then rearranges orbits around that body. DrawRenderTarget renders
 * into the target, and Draw later blits it with a fade alpha. LoadRenderTarget must run before
 * construction, because the target is sized from its static width and height.
 */
using System;
using System.Collections.Generic;
using Power;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Solar2
{
	public class MicroWorld : CoreWorld
	{
		public GraphicsManager Graphics;
		public ParticleCPUSystem BodyExtraParticles;
		/// <summary>
		/// Kept so the render target can be rebuilt after a device reset.
		/// </summary>
		GraphicsDevice device;

		public Body displayedBody;

		RenderTarget2D renderTarget;
		/// <summary>
		/// Static, so all instances share one size; a size changed later is picked up by each
		/// instance on its next DrawRenderTarget.
		/// </summary>
		static int renderWidth, renderHeight;

		/// <summary>
		/// Only body pools are filled here, so the ship, missile and turret containers inherited
		/// from CoreWorld stay empty and are never registered for drawing.
		/// </summary>
		public MicroWorld(Microsoft.Xna.Framework.Content.ContentManager content, GraphicsDevice device)
		{
			this.device = device;
			Graphics = new GraphicsManager();
			Graphics.AddSheets(content.Load<SpriteSheetRuntime.SpriteSheet>("Gameplay/gameplay"));

			SavedBodies = new SavedBodyManager(this);

			Orbits = new OrbitManager(null);

			BodyExtraParticles = new ParticleCPUSystem(1000);

			// Each pool has a fixed size, from 400 asteroids and stars down to 5 multi-stars and
			// black holes.
			Asteroid[] asteroidPool = new Asteroid[400];
			for (int i = 0; i < asteroidPool.Length; i++)
				asteroidPool[i] = new Asteroid(null, Graphics, asteroids);
			asteroids.FillPool(asteroidPool);

			Planet[] planetPool = new Planet[20];
			for (int i = 0; i < planetPool.Length; i++)
				planetPool[i] = new Planet(null, Graphics, planets);
			planets.FillPool(planetPool);

			Star[] starPool = new Star[400];
			for (int i = 0; i < starPool.Length; i++)
				starPool[i] = new Star(null, Graphics, stars);
			stars.FillPool(starPool);

			MultiStar[] multiStarPool = new MultiStar[5];
			for (int i = 0; i < multiStarPool.Length; i++)
				multiStarPool[i] = new MultiStar(null, Graphics, multiStars);
			multiStars.FillPool(multiStarPool);

			BlackHole[] blackHolePool = new BlackHole[5];
			for (int i = 0; i < blackHolePool.Length; i++)
				blackHolePool[i] = new BlackHole(null, Graphics, blackHoles);
			blackHoles.FillPool(blackHolePool);

			LoadDepths();

			// PreserveContents keeps the drawn image when the device switches render targets, so
			// Draw can still show it after other drawing has happened.
			renderTarget = new RenderTarget2D(device, renderWidth, renderHeight, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
			// Unload removes this handler; without that, the device event keeps this world alive
			// and the handler keeps rebuilding a disposed world's target.
			device.DeviceReset += DeviceReset;
		}

		/// <summary>
		/// Multi-stars are filled as a pool but not registered as a depth here, unlike the other
		/// four body pools.
		/// </summary>
		void LoadDepths()
		{
			Graphics.AddDepth(stars, "gameplay", DrawMethod.AdditiveSort);
			Graphics.AddDepth(planets, "gameplay");
			Graphics.AddDepth(asteroids, "gameplay");
			Graphics.AddDepth(blackHoles, "gameplay");
			Graphics.AddDepth(BodyExtraParticles, "gameplay", DrawMethod.AdditiveSort);
			Graphics.AddDepth(Orbits, "gameplay");

			Graphics.SortDepths();
		}

		public void Unload()
		{
			renderTarget.Dispose();
			device.DeviceReset -= DeviceReset;
		}

		void DeviceReset(object sender, EventArgs e)
		{
			renderTarget.Dispose();
			renderTarget = new RenderTarget2D(device, renderWidth, renderHeight, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
		}

		/// <summary>
		/// Only records the size; no target is created here.
		/// </summary>
		public static void LoadRenderTarget(GraphicsDevice device, int width, int height)
		{
			MicroWorld.renderWidth = width;
			MicroWorld.renderHeight = height;
		}

		/// <summary>
		/// Clearing first removes the previous body, its moon tree and all extra particles before
		/// the new body is loaded at spawnPosition.
		/// </summary>
		public void LoadInSaved(SavedBody savedBody, Vector2 spawnPosition)
		{
			ClearDisplayed();
			displayedBody = SavedBodies.LoadIngameSavedBody(savedBody, spawnPosition, true);
			displayedBody.missionObject = true;
		}

		public void ClearDisplayed()
		{
			if (displayedBody != null)
				ClearBody(displayedBody);
			displayedBody = null;

			BodyExtraParticles.ClearAllParticles();
		}

		public void DisplayedBodyPosition(Vector2 newPos)
		{
			if (displayedBody == null)
				return;

			displayedBody.position = newPos;
		}

		/// <summary>
		/// Removes moons depth-first before the body itself. The while loop ends only because
		/// removing a moon drops it from body.moonOrbits; index 0 is always the next remaining
		/// moon.
		/// </summary>
		public void ClearBody(Body body)
		{
			while (body.moonOrbits.Count > 0)
				ClearBody(body.moonOrbits[0].moon);

			body.Remove();
		}

		/// <summary>
		/// Bodies update in this order: planets, asteroids, multi-stars, stars, black holes. The
		/// particles advance only after all bodies have emitted into them.
		/// </summary>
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
				float biggestOrbit;
				// The biggest orbit size comes back through the out parameter but is not used
				// here.
				Orbits.ArrangeOrbitTree(displayedBody, out biggestOrbit);
			}
		}

		public virtual void DrawRenderTarget(SpriteBatch spriteBatch, Vector2 position, float scale, Matrix menuMatrix)
		{
			// Rebuilds the target when LoadRenderTarget has changed the static size since it was
			// made.
			if (renderTarget.Bounds.Width != renderWidth || renderTarget.Bounds.Height != renderHeight)
			{
				renderTarget.Dispose();
				renderTarget = new RenderTarget2D(spriteBatch.GraphicsDevice, renderWidth, renderHeight, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
			}

			//prepare attached render target, anything drawn between the SetRenderTarget and the
			//displaying of it will be put onto the final 'cutscene image'
			spriteBatch.GraphicsDevice.SetRenderTarget(renderTarget);
			spriteBatch.GraphicsDevice.Clear(Color.Transparent);

			{
				// With XNA row vectors, scale applies first, then the translation, then
				// menuMatrix. At scale 2 and position (100, 50), a point at (10, 0) goes to (20,
				// 0), then to (120, 50), before the menu transform.
				Matrix matrix = Matrix.Identity * Matrix.CreateScale(scale) * Matrix.CreateTranslation(position.X, position.Y, 0) * menuMatrix;
				Graphics.Draw(spriteBatch, matrix, Matrix.Identity);
			}

			//remove the attached render target so that it is now top render target
			spriteBatch.GraphicsDevice.SetRenderTarget(null);
		}

		/// <summary>
		/// Draws the whole target at the origin; multiplying white by alpha fades it, so 0.5 draws
		/// it at half strength.
		/// </summary>
		public virtual void Draw(SpriteBatch spriteBatch, float alpha)
		{
			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
			spriteBatch.Draw(renderTarget, Vector2.Zero, Color.White * alpha);
			spriteBatch.End();
		}



	}
}
