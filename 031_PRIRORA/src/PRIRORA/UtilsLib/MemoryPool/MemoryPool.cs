using System.Collections.Generic;

namespace PRIRORA.UtilsLib.MemoryPool
{
    /// <summary>
    /// Keeps freed objects for reuse, so that frequently made objects are not rebuilt and
    /// collected each time. Get takes a freed object, or makes a new one when none is left; Free
    /// resets the object and keeps it for the next Get.
    /// </summary>
    public class MemoryPool<T> where T : class, IMemoryPoolable, new()
    {
        private readonly Stack<T> free = new Stack<T>();
        private readonly bool threadSafe;

        public MemoryPool()
            : this(false)
        {
        }

        /// <param name="threadSafe">True when several threads get and free objects of this pool.</param>
        public MemoryPool(bool threadSafe)
        {
            this.threadSafe = threadSafe;
        }

        public T Get()
        {
            if (threadSafe)
            {
                lock (free)
                {
                    return Take();
                }
            }
            return Take();
        }

        public void Free(T item)
        {
            if (item == null)
            {
                return;
            }
            item.Reset();
            if (threadSafe)
            {
                lock (free)
                {
                    free.Push(item);
                }
                return;
            }
            free.Push(item);
        }

        private T Take()
        {
            return free.Count > 0 ? free.Pop() : new T();
        }
    }
}
