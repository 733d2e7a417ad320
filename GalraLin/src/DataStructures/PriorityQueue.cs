using System;

namespace GalraLin.DataStructures
{
    /// <summary>
    /// Queue that hands out its smallest item first, by the items' own CompareTo; equal items
    /// may be queued more than once.
    /// </summary>
    public class PriorityQueue<T> where T : IComparable<T>
    {
        private System.Collections.Generic.PriorityQueue<T, T> _queue =
            new System.Collections.Generic.PriorityQueue<T, T>();

        public int Count
        {
            get
            {
                return _queue.Count;
            }
        }

        public void Enqueue(T item)
        {
            _queue.Enqueue(item, item);
        }

        public T Dequeue()
        {
            return _queue.Dequeue();
        }

        public void Clear()
        {
            _queue.Clear();
        }
    }
}
