using System.Collections.Generic;

namespace Arands.Core
{
    /// <summary>
    /// Pool of spare objects handed out in the order they were put back.
    /// </summary>
    public class CacheQueue<T>
    {
        readonly LinkedList<T> items = new LinkedList<T>();

        public int Count
        {
            get { return items.Count; }
        }

        public void Insert(T item)
        {
            items.AddLast(item);
        }

        /// <summary>The oldest spare object, or null when there is none.</summary>
        public T Fetch()
        {
            if (items.Count == 0)
                return default(T);
            T item = items.First.Value;
            items.RemoveFirst();
            return item;
        }

        /// <summary>Takes this object out of the pool; null when it is not in it.</summary>
        public T Fetch(T item)
        {
            return items.Remove(item) ? item : default(T);
        }
    }

    /// <summary>
    /// Pool of spare objects in no particular order.
    /// </summary>
    public class Cache<T>
    {
        readonly Stack<T> items = new Stack<T>();

        public int Count
        {
            get { return items.Count; }
        }

        public void Insert(T item)
        {
            items.Push(item);
        }

        /// <summary>A spare object, or null when there is none.</summary>
        public T Fetch()
        {
            return items.Count > 0 ? items.Pop() : default(T);
        }
    }
}
