/*
 * Recycles objects: items wait in a queue, GetNextItem moves one into the list of items in use,
 * and ReturnItem or ClearPool moves items back to the queue under a shared lock.
 */
using System.Collections.Generic;

namespace Power
{
	//quick way of recycling objects
	public class GenericPool<T> : List<T>
	{
		Queue<T> waiting = new Queue<T>();
		object obj = new object();

		public GenericPool(T[] ar)
		{
			FillPool(ar);
		}

		public GenericPool()
		{

		}

		public void FillPool(T[] ar)
		{
			// Replaces any waiting items rather than adding to them.
			waiting = new Queue<T>(ar);
			Capacity = ar.Length;
		}

		public T GetNextItem()
		{
			lock (obj)
			{
				// Dequeue throws InvalidOperationException when no item is waiting, so check
				// IsPoolEmpty first.
				T thing = waiting.Dequeue();
				Add(thing);
				return thing;
			}
		}

		public T Peek()
		{
			lock (obj)
			{
				T thing = waiting.Peek();
				return thing;
			}
		}

		public void ReturnItem(T gen)
		{
			lock (obj)
			{
				waiting.Enqueue(gen);
				Remove(gen);
			}
		}

		public bool IsPoolEmpty()
		{
			lock (obj)
			{
				return waiting.Count == 0;
			}
		}

		public void AddToPool(T gen)
		{
			lock (obj)
			{
				waiting.Enqueue(gen);
			}
		}

		public void ClearPool()
		{
			lock (obj)
			{
				for (int i = 0; i < Count; i++)
				{
					waiting.Enqueue(this[i]);
				}
				Clear();
			}
		}
	}
}
