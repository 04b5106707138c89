using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Power
{
	/// <summary>
	/// Collects debug lines, circles and spheres during a frame and draws them all as one line
	/// list in Draw. A shape is drawn by the next Draw and then dropped.
	/// </summary>
	public static class DebugShapeRenderer
	{
		/// <summary>
		/// Segments used for a circle; a sphere is drawn as three such circles.
		/// </summary>
		const int CircleResolution = 30;

		static GraphicsDevice graphics;
		static BasicEffect effect;

		static readonly List<VertexPositionColor> lineVertices = new List<VertexPositionColor>(256);
		static VertexPositionColor[] drawVertices = new VertexPositionColor[256];

		/// <summary>
		/// Must run once, after the graphics device exists, before Draw.
		/// </summary>
		public static void Initialize(GraphicsDevice graphicsDevice)
		{
			graphics = graphicsDevice;
			effect = new BasicEffect(graphicsDevice);
			effect.VertexColorEnabled = true;
			effect.TextureEnabled = false;
			effect.LightingEnabled = false;
		}

		public static void AddLine(Vector2 a, Vector2 b, Color color)
		{
			AddLine(new Vector3(a, 0), new Vector3(b, 0), color);
		}

		static void AddLine(Vector3 a, Vector3 b, Color color)
		{
			lineVertices.Add(new VertexPositionColor(a, color));
			lineVertices.Add(new VertexPositionColor(b, color));
		}

		/// <summary>
		/// A circle in the XY plane.
		/// </summary>
		public static void AddCircle(Vector2 center, float radius, Color color)
		{
			AddRing(new Vector3(center, 0), Vector3.UnitX * radius, Vector3.UnitY * radius, color);
		}

		/// <summary>
		/// Three circles, one around each axis.
		/// </summary>
		public static void AddBoundingSphere(BoundingSphere sphere, Color color)
		{
			float r = sphere.Radius;
			AddRing(sphere.Center, Vector3.UnitX * r, Vector3.UnitY * r, color);
			AddRing(sphere.Center, Vector3.UnitX * r, Vector3.UnitZ * r, color);
			AddRing(sphere.Center, Vector3.UnitY * r, Vector3.UnitZ * r, color);
		}

		static void AddRing(Vector3 center, Vector3 axisA, Vector3 axisB, Color color)
		{
			float step = MathHelper.TwoPi / CircleResolution;
			Vector3 previous = center + axisA;
			for (int i = 1; i <= CircleResolution; i++)
			{
				float angle = step * i;
				Vector3 next = center + axisA * (float)Math.Cos(angle) + axisB * (float)Math.Sin(angle);
				AddLine(previous, next, color);
				previous = next;
			}
		}

		/// <summary>
		/// Draws every shape added since the last Draw with the given view and projection, then
		/// clears them. Every shape lasts exactly one Draw, so elapsed is not used.
		/// </summary>
		public static void Draw(float elapsed, Matrix view, Matrix projection)
		{
			int vertexCount = lineVertices.Count;
			if (vertexCount == 0)
				return;

			if (drawVertices.Length < vertexCount)
				drawVertices = new VertexPositionColor[Math.Max(vertexCount, drawVertices.Length * 2)];
			lineVertices.CopyTo(drawVertices);
			lineVertices.Clear();

			effect.World = Matrix.Identity;
			effect.View = view;
			effect.Projection = projection;

			graphics.BlendState = BlendState.AlphaBlend;
			graphics.DepthStencilState = DepthStencilState.None;
			graphics.RasterizerState = RasterizerState.CullNone;

			foreach (EffectPass pass in effect.CurrentTechnique.Passes)
			{
				pass.Apply();
				graphics.DrawUserPrimitives(PrimitiveType.LineList, drawVertices, 0, vertexCount / 2);
			}
		}
	}
}
