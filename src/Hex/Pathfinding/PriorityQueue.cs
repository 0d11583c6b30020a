using System.Collections.Generic;

namespace DalreLor.Shared.Hex.Pathfinding
{
	/// <summary>
	/// A queue that always gives back a value of the lowest priority first; values of equal
	/// priority come out in the order they went in. Note the order of the type parameters:
	/// priority first.
	/// </summary>
	public class PriorityQueue<P, V>
	{
		private SortedDictionary<P, Queue<V>> _queues = new SortedDictionary<P, Queue<V>>();

		public bool IsEmpty
		{
			get { return _queues.Count == 0; }
		}

		public void Enqueue(P priority, V value)
		{
			Queue<V> queue;
			if (!_queues.TryGetValue(priority, out queue))
			{
				queue = new Queue<V>();
				_queues.Add(priority, queue);
			}
			queue.Enqueue(value);
		}

		/// <summary>Removes and returns a value of the lowest priority; the queue must not be empty.</summary>
		public V Dequeue()
		{
			using (SortedDictionary<P, Queue<V>>.Enumerator first = _queues.GetEnumerator())
			{
				first.MoveNext();
				KeyValuePair<P, Queue<V>> pair = first.Current;
				V value = pair.Value.Dequeue();
				if (pair.Value.Count == 0)
				{
					_queues.Remove(pair.Key);
				}
				return value;
			}
		}
	}
}
