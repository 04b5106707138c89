/*
 * Keeps an ordered list of drawable items and draws each one in list order with the same sprite
 * batch and sheet; because the container is itself drawable, containers can be nested inside one
 * another.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;

namespace Power
{
	public class BasicDepthContainer< T> : IDrawableObject where T : IDrawableObject
	{

		public List< T > objects;
		
		public BasicDepthContainer(int capacity)
		{
			objects= new List< T >(capacity);
		}
		
		public BasicDepthContainer()
		{
			objects= new List< T >(100);
		}

        public void AddObject(T obj)
        {
            objects.Add(obj);
        }

        public void RemoveObject(T obj)
        {
            objects.Remove(obj);
        }

		public virtual void Draw( SpriteBatch spriteBatch, SpriteSheet spriteSheet)
		{
			for( int index=0; index < objects.Count; index++)
			{
				objects[index].Draw( spriteBatch, spriteSheet);
			}
		}
	}
}
