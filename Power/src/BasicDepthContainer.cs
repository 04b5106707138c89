/*
 * Keeps drawable objects in a list and draws them in list order, which is the order they were
 * added. Draw is virtual, so derived containers can change that order.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;

namespace Power
{
	public class BasicDepthContainer<T> : IDrawableObject where T : IDrawableObject
	{
		public List<T> objects;
		
		public BasicDepthContainer( int capacity )
		{
			objects = new List<T>( capacity );
		}

		public BasicDepthContainer()
		{
			// Starts with room for 100 objects; the list still grows past it.
			objects = new List<T>( 100 );
		}
		
		public void AddObject( T obj )
		{
			objects.Add( obj );
		}
		
		public void RemoveObject( T obj )
		{
			objects.Remove( obj );
		}
		
		public virtual void Draw( SpriteBatch spriteBatch, SpriteSheet spriteSheet )
		{
			for ( int i = 0; i < objects.Count; i++ )
			{
				objects[i].Draw( spriteBatch, spriteSheet );
			}
		}
	}
}
