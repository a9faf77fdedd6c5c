using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor
{
  /// <summary>
  /// Provides a thread-safe list that exposes much of the functionality of the built in <see cref="System.Collections.Generic.List{T}" />.
  /// </summary>
  /// <typeparam name="T">Type of element in the list.</typeparam>
  public class SynchronizedList<T> : IList<T>
  {
    private readonly List<T> m_Backer;
    /// <summary>
    /// Defaults to NoRecursion, so re-entering the lock from the same thread throws unless another
    /// policy is passed in.
    /// </summary>
    private readonly ReaderWriterLockSlim m_accessLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);

    /// <summary>
    /// Creates a new instance of <see cref="SynchronizedList{T}" />.
    /// </summary>
    public SynchronizedList()
    {
      m_Backer = new List<T>();
    }

    /// <summary>
    /// Creates a new instance of <see cref="SynchronizedList{T}" />.
    /// </summary>
    public SynchronizedList(LockRecursionPolicy lockRecursionPolicy)
    {
      m_Backer = new List<T>();
      m_accessLock = new ReaderWriterLockSlim(lockRecursionPolicy);
    }

    /// <summary>
    /// Creates a new instance of <see cref="SynchronizedList{T}" />.
    /// </summary>
    /// <param name="collection">The collection of items to populate the list initially.</param>
    public SynchronizedList(IEnumerable<T> collection)
    {
      // Items are copied from collection here, so later changes to that source do not show in this
      // list.
      m_Backer = new List<T>(collection);
    }

    /// <summary>
    /// Creates a new instance of <see cref="SynchronizedList{T}" />.
    /// </summary>
    /// <param name="collection">The collection of items to populate the list initially.</param>
    public SynchronizedList(IEnumerable<T> collection, LockRecursionPolicy lockRecursionPolicy)
      : this(collection)
    {
      // Replaces the default lock built by the chained constructor before the instance is shared.
      m_accessLock = new ReaderWriterLockSlim(lockRecursionPolicy);
    }

    /// <summary>
    /// Creates a new instance of <see cref="SynchronizedList{T}" />.
    /// </summary>
    /// <param name="capacity">The minmum size of the list while initializing, auto-resizes capacity larger if Count exceeds capacity.</param>
    public SynchronizedList(int capacity)
    {
      m_Backer = new List<T>(capacity);
    }

    /// <summary>
    /// Creates a new instance of <see cref="SynchronizedList{T}" />.
    /// </summary>
    /// <param name="capacity">The minmum size of the list while initializing, auto-resizes capacity larger if Count exceeds capacity.</param>
    public SynchronizedList(int capacity, LockRecursionPolicy lockRecursionPolicy)
      : this(capacity)
    {
      m_accessLock = new ReaderWriterLockSlim(lockRecursionPolicy);
    }

    /// <summary>
    /// Gets or sets the total number of elements the internal data structure can hold without resizing.
    /// </summary>
    public int Capacity
    {
      get
      {
        m_accessLock.EnterReadLock();
        try
        {
          return m_Backer.Capacity;
        }
        finally
        {
          m_accessLock.ExitReadLock();
        }
      }

      set
      {
        m_accessLock.EnterWriteLock();
        try
        {
          m_Backer.Capacity = value;
        }
        finally
        {
          m_accessLock.ExitWriteLock();
        }
      }
    }

    /// <summary>
    /// Returns the number of elements contained in the <see cref="SynchronizedList{T}" />.
    /// </summary>
    public int Count
    {
      get
      {
        m_accessLock.EnterReadLock();
        try
        {
          return m_Backer.Count;
        }
        finally
        {
          m_accessLock.ExitReadLock();
        }
      }
    }

    /// <summary>
    /// Gets or sets whether this list is read-only. Always false for a <see cref="SynchronizedList{T}" />.
    /// </summary>
    public bool IsReadOnly
    {
      get { return false; }
    }

    /// <summary>
    /// Gets the number of threads that are currently reading data from the internal lock.
    /// </summary>
    public int ReaderCount
    {
      // A lock diagnostic only; the count may change as soon as it is read.
      get { return m_accessLock.CurrentReadCount; }
    }

    /// <summary>
    /// Gets the recursion policy used in this list's lock.
    /// </summary>
    public LockRecursionPolicy RecursionPolicy
    {
      get { return m_accessLock.RecursionPolicy; }
    }

    /// <summary>
    /// Gets or sets the item at the given index.
    /// </summary>
    /// <param name="index">The index within the list to get or set.</param>
    /// <returns>The item at the specified index.</returns>
    public T this[int index]
    {
      get
      {
        m_accessLock.EnterReadLock();
        try
        {
          return m_Backer[index];
        }
        finally
        {
          m_accessLock.ExitReadLock();
        }
      }

      set
      {
        m_accessLock.EnterWriteLock();
        try
        {
          m_Backer[index] = value;
        }
        finally
        {
          m_accessLock.ExitWriteLock();
        }
      }
    }

    /// <summary>
    /// Adds an item to the end of the list.
    /// </summary>
    public void Add(T item)
    {
      m_accessLock.EnterWriteLock();
      try
      {
        m_Backer.Add(item);
      }
      finally
      {
        m_accessLock.ExitWriteLock();
      }
    }

    /// <summary>
    /// Adds a collection of items to the end of the list.
    /// </summary>
    /// <param name="collection">The collection of items to be added.</param>
    public void AddRange(IEnumerable<T> collection)
    {
      PriroraAssert.Assert(collection != null);

      m_accessLock.EnterWriteLock();
      try
      {
        m_Backer.AddRange(collection);
      }
      finally
      {
        m_accessLock.ExitWriteLock();
      }
    }

    /// <summary>
    /// Clears the contents of the <see cref="SynchronizedList{T}" />.
    /// </summary>
    public void Clear()
    {
      // Takes an upgradeable lock so the emptiness check and the clear happen without another
      // writer in between; an empty list never takes the write lock.
      m_accessLock.EnterUpgradeableReadLock();
      try
      {
        if (m_Backer.Count > 0)
        {
          m_accessLock.EnterWriteLock();
          try
          {
            m_Backer.Clear();
          }
          finally
          {
            m_accessLock.ExitWriteLock();
          }
        }
      }
      finally
      {
        m_accessLock.ExitUpgradeableReadLock();
      }
    }

    /// <summary>
    /// Determines whether an element is in the <see cref="SynchronizedList{T}" />.
    /// </summary>
    /// <param name="item">The item to be tested.</param>
    /// <returns>Whether the item is contained in the list.</returns>
    public bool Contains(T item)
    {
      m_accessLock.EnterReadLock();
      try
      {
        return m_Backer.Contains(item);
      }
      finally
      {
        m_accessLock.ExitReadLock();
      }
    }

    /// <summary>
    /// Copies the entire <see cref="SynchronizedList{T}" /> to a compatible one-dimensional array, starting at the beginning of the target array.
    /// </summary>
    /// <param name="array">The one-dimensional System.Array that is the destination of the elements copied from <c>List&lt;T&gt;</c>. The System.Array
    /// must have zero-based indexing.
    /// </param>
    public void CopyTo(T[] array)
    {
      PriroraAssert.Assert(array != null);
      // Count takes its own read lock, so the list can grow between this check and the copy.
      PriroraAssert.Assert(array.Length >= Count);

      m_accessLock.EnterReadLock();
      try
      {
        m_Backer.CopyTo(array);
      }
      finally
      {
        m_accessLock.ExitReadLock();
      }
    }

    /// <summary>
    /// Copies a range of elements from the <see cref="SynchronizedList{T}" /> to a compatible one-dimensional array, starting at the specified index
    /// of the target array.
    /// </summary>
    /// <param name="array">The one-dimensional System.Array that is the destination of the elements copied from <c>List&lt;T&gt;</c>. The System.Array
    /// must have zero-based indexing.
    /// </param>
    /// <param name="arrayIndex">The zero-based index in array at which copying begins.</param>
    public void CopyTo(T[] array, int arrayIndex)
    {
      m_accessLock.EnterReadLock();
      try
      {
        m_Backer.CopyTo(array, arrayIndex);
      }
      finally
      {
        m_accessLock.ExitReadLock();
      }
    }

    /// <summary>
    /// Determines whether the <see cref="SynchronizedList{T}" /> contains elements that match the conditions defined by the specified predicate.
    /// </summary>
    /// <param name="match">The System.Predicate delegate that defines the conditions of the elements to search for.</param>
    /// <returns>Whether the list contains elements that match the conditions defined by the specified predicate.</returns>
    public bool Exists(Predicate<T> match)
    {
      PriroraAssert.Assert(match != null);

      m_accessLock.EnterReadLock();
      try
      {
        return m_Backer.Exists(match);
      }
      finally
      {
        m_accessLock.ExitReadLock();
      }
    }

    /// <summary>
    /// Searches for an element that matches the conditions defined by the specified predicate, and returns the first occurrence within the entire <see cref="SynchronizedList{T}" />.
    /// </summary>
    /// <param name="match">The System.Predicate delegate that defines the conditions of the element to search for.</param>
    /// <returns>Returns the first element that matches the conditions defined by the specified predicate, if found; otherwise, the default value for
    /// type T.
    /// </returns>
    public T Find(Predicate<T> match)
    {
      PriroraAssert.Assert(match != null);

      m_accessLock.EnterReadLock();
      try
      {
        return m_Backer.Find(match);
      }
      finally
      {
        m_accessLock.ExitReadLock();
      }
    }

    /// <summary>
    /// Retrieves all the elements that match the conditions defined by the specified predicate.
    /// </summary>
    /// <param name="match">The System.Predicate delegate that defines the conditions of the element to search for.</param>
    /// <returns>A <c>List&lt;T&gt;</c> containing all the elements that match the conditions defined by the specified predicate, if found; otherwise,
    /// an empty <c>List&lt;T&gt;</c>.
    /// </returns>
    public List<T> FindAll(Predicate<T> match)
    {
      PriroraAssert.Assert(match != null);

      m_accessLock.EnterReadLock();
      try
      {
        return m_Backer.FindAll(match);
      }
      finally
      {
        m_accessLock.ExitReadLock();
      }
    }

    /// <summary>
    /// Performs the specified action on each element of the <see cref="SynchronizedList{T}" />.
    /// </summary>
    /// <param name="action">The System.Action delegate to perform on each element of the <see cref="SynchronizedList{T}" />.</param>
    public void ForEach(Action<T> action)
    {
      PriroraAssert.Assert(action != null);

      m_accessLock.EnterReadLock();
      try
      {
        // The action runs while the read lock is held; under NoRecursion, calling a write method
        // on this list from it throws.
        m_Backer.ForEach(action);
      }
      finally
      {
        m_accessLock.ExitReadLock();
      }
    }

    /// <summary>
    /// Returns an enumerator that iterates through the list.
    /// </summary>
    /// <returns>An enumerator that iterates through the list.</returns>
    public IEnumerator<T> GetEnumerator()
    {
      // The enumerator is tied to the same lock as the other members of this list.
      return ThreadSafeEnumeration.GetLockedReader<T>(m_Backer, m_accessLock);
    }

    System.Collections.IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    /// <summary>
    /// Searches for the specified object and returns the zero-based index of the first occurrence within the entire <see cref="SynchronizedList{T}" />.
    /// </summary>
    /// <param name="item">The object to locate in the <see cref="SynchronizedList{T}" />. The value can be null for reference types.</param>
    /// <returns>The zero-based index of the first occurrence of item within the list, if found; otherwise, -1.</returns>
    public int IndexOf(T item)
    {
      m_accessLock.EnterReadLock();
      try
      {
        return m_Backer.IndexOf(item);
      }
      finally
      {
        m_accessLock.ExitReadLock();
      }
    }

    /// <summary>
    /// Inserts an element into the <see cref="SynchronizedList{T}" /> at the specified index.
    /// </summary>
    /// <param name="index">The zero-based index at which item should be inserted.</param>
    /// <param name="item">The object to insert. The value can be null for reference types.</param>
    public void Insert(int index, T item)
    {
      m_accessLock.EnterWriteLock();
      try
      {
        m_Backer.Insert(index, item);
      }
      finally
      {
        m_accessLock.ExitWriteLock();
      }
    }

    /// <summary>
    /// Removes the first occurrence of a specific object from the <see cref="SynchronizedList{T}" />.
    /// </summary>
    /// <param name="item">The object to remove from the list. The value can be null for reference types.</param>
    /// <returns>True if the element is successfully removed; otherwise, false. This method also returns false if item was not found in the <see cref="SynchronizedList{T}" />.</returns>
    public bool Remove(T item)
    {
      // The upgradeable lock keeps the found index valid until RemoveAt runs; only one thread at a
      // time can hold it.
      m_accessLock.EnterUpgradeableReadLock();
      try
      {
        int updateIndex = m_Backer.IndexOf(item);
        // Returns false without taking the write lock when the item is absent.
        if (updateIndex == -1)
          return false;

        m_accessLock.EnterWriteLock();
        try
        {
          m_Backer.RemoveAt(updateIndex);
          return true;
        }
        finally
        {
          m_accessLock.ExitWriteLock();
        }
      }
      finally
      {
        m_accessLock.ExitUpgradeableReadLock();
      }
    }

    /// <summary>
    /// Removes the element at the specified index of the <see cref="SynchronizedList{T}" />.
    /// </summary>
    /// <param name="index">The zero-based index of the item to remove.</param>
    public void RemoveAt(int index)
    {
      m_accessLock.EnterWriteLock();
      try
      {
        m_Backer.RemoveAt(index);
      }
      finally
      {
        m_accessLock.ExitWriteLock();
      }
    }

    /// <summary>
    /// Sets the collection of items to be the contents of the <see cref="SynchronizedList{T}" />.
    /// </summary>
    /// <param name="collection">The collection of items to replace the list's current contents.</param>
    public void SetContents(IEnumerable<T> collection)
    {
      PriroraAssert.Assert(collection != null);

      m_accessLock.EnterWriteLock();
      try
      {
        // Clear and AddRange run under one write lock, so readers never see the list empty partway
        // through.
        m_Backer.Clear();
        m_Backer.AddRange(collection);
      }
      finally
      {
        m_accessLock.ExitWriteLock();
      }
    }

    /// <summary>
    /// Sorts the elements in the entire <see cref="SynchronizedList{T}" /> using the default comparer.
    /// </summary>
    public void Sort()
    {
      m_accessLock.EnterWriteLock();
      try
      {
        m_Backer.Sort();
      }
      finally
      {
        m_accessLock.ExitWriteLock();
      }
    }

    /// <summary>
    /// Determines whether every element in the <see cref="SynchronizedList{T}" /> matches the conditions defined by the specified
    /// predicate.
    /// </summary>
    /// <param name="match">The System.Predicate delegate that defines the conditions to check against the elements.</param>
    /// <returns>True if every element in the list matches the conditions defined by the specified predicate; otherwise, false. If the list has no elements, the return value is true.</returns>
    public bool TrueForAll(Predicate<T> match)
    {
      PriroraAssert.Assert(match != null);

      m_accessLock.EnterReadLock();
      try
      {
        return m_Backer.TrueForAll(match);
      }
      finally
      {
        m_accessLock.ExitReadLock();
      }
    }
  }
}
