/*
 * Draws debug shapes through DebugShapeRenderer using the world camera's projection, ignoring the
 * sprite batch and sheet it receives.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;
using SpriteSheetRuntime;

namespace Solar2
{
	public class FullOrbitHelper : IDrawableObject
	{
		World world;
		public FullOrbitHelper(World world)
		{
			this.world = world;
		}

		public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
		{
			// An identity view matrix means only the camera's projection transforms the shapes.
			DebugShapeRenderer.Draw(0.016666668f, Matrix.Identity,
				world.Camera.GetProjectionMatrix());
		}
	}
}
