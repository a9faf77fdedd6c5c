namespace PRIRORA.SolraLor {
   using System.Collections.Generic;
   using System.Linq;
   using System.Threading;

   /// <summary>
   /// A class that handles indexing an object to a unique number
   /// </summary>
   public abstract class IndexMap {
      /// <summary>
      /// Invalid index
      /// </summary>
      public const int InvalidIndex = -1;

      /// <summary>
      /// Gets all of the allocated IDs currently mapped to objects
      /// </summary>
      public abstract int[] AllocatedIndices {
         get;
      }

      /// <summary>
      /// protected constructor
      /// </summary>
      protected IndexMap() {
      }
   }

   /// <summary>
   /// A class that handles indexing an object to a unique number
   /// </summary>
   /// <remarks>
   /// Due to the class being generic, and thus using an object reference
   /// We don't need to verify that the hashcode and equals methods are properly implemented
   /// so long as the user knows this constraint
   /// </remarks>
   /// <typeparam name="T">
   /// The Type of object to store, this MUST be a reference type
   /// </typeparam>
   public class IndexMap<T> : IndexMap, IEnumerable<T> where T : class {

      /// <summary>
      /// The next candidate ID to allocate.
      /// </summary>
      private int lowestMaximumAvailable;

      /// <summary>
      /// Store of allocated IDs by the object that they identify
      /// </summary>
      private readonly Dictionary<T, int> objectIDStore = new Dictionary<T, int>();

      /// <summary>
      /// Store of objects by their allocated ID
      /// </summary>
      private readonly Dictionary<int, T> idObjectStore = new Dictionary<int, T>();

      /// <summary>
      /// Guards both dictionaries, so the two maps are always updated together and stay mirror
      /// images of each other.
      /// </summary>
      private readonly object handleExclusivity = new object();

      /// <summary>
      /// Creates a new, empty index map
      /// </summary>
      public IndexMap() {
      }

      /// <summary>
      /// Allocates an ID for an object
      /// </summary>
      /// <param name="object">The object you would like unique ID for.</param>
      /// <param name="allocatedIndex">The receiver when allocation has completed; -1 IF fails</param>
      /// <returns>True if allocation was success, false otherwise</returns>
      public bool Allocate(T @object, out int allocatedIndex) {
         bool handler = false;
         try {
            Monitor.Enter(this.handleExclusivity, ref handler);


            // If it's already registered .. just return false
            if (this.objectIDStore.ContainsKey(@object)) {
               allocatedIndex = IndexMap.InvalidIndex;
               return false;
            }

            // Find a free ID
            allocatedIndex = this.RebuildStore();

            // We don't have any ID's available
            if (allocatedIndex == InvalidIndex) {

               return false;
            }

            // Save in store
            this.idObjectStore[allocatedIndex] = @object;
            this.objectIDStore[@object] = allocatedIndex;

            // return true to indicate success
            return true;
         } finally {
            if (handler) {
               Monitor.Exit(this.handleExclusivity);
            }
         }
      }

      /// <summary>
      /// Deallocates an object from the indexer
      /// </summary>
      /// <param name="object">The object to deallocate</param>
      /// <returns>True on success, false otherwise (e.g object didnt exist)</returns>
      public bool Deallocate(T @object) {
         bool handler = false;
         try {
            Monitor.Enter(this.handleExclusivity, ref handler);


            // get the ID of the object
            int removedId;

            // If the object does not exist, return false
            if (!this.objectIDStore.TryGetValue(@object, out removedId)) {

               return false;
            }

            // Remove it from our stores
            this.objectIDStore.Remove(@object);
            this.idObjectStore.Remove(removedId);

            // return true for success
            return true;
         } finally {
            if (handler) {
               Monitor.Exit(this.handleExclusivity);
            }
         }
      }

      /// <summary>
      /// Gets all of the IDs that have been allocated
      /// </summary>
      public override int[] AllocatedIndices {
         get {
            bool handler = false;
            try {
               Monitor.Enter(this.handleExclusivity, ref handler);


               // Returns a copy taken under the lock, so later changes do not affect the array
               // handed out.
               return this.objectIDStore.Values.ToArray();
            } finally {
               if (handler) {
                  Monitor.Exit(this.handleExclusivity);
               }
            }
         }
      }

      /// <summary>
      /// Resolves an object to its unique ID
      /// </summary>
      /// <param name="object">The object we want to find the index of</param>
      /// <param name="index">The ID it is mapped to</param>
      /// <returns>Success or failure</returns>
      public bool Resolve(T @object, out int index) {

         bool handler = false;
         try {
            Monitor.Enter(this.handleExclusivity, ref handler);


            return this.objectIDStore.TryGetValue(@object, out index);
         } finally {
            if (handler) {
               Monitor.Exit(this.handleExclusivity);
            }
         }
      }

      /// <summary>
      /// Looks up an object by its unique ID
      /// </summary>
      /// <param name="index">The unique identifier of the object</param>
      /// <param name="object">The object that was found</param>
      /// <returns>Success or failure</returns>
      public bool Lookup(int index, out T @object) {

         bool handler = false;
         try {
            Monitor.Enter(this.handleExclusivity, ref handler);


            return this.idObjectStore.TryGetValue(index, out @object);
         } finally {
            if (handler) {
               Monitor.Exit(this.handleExclusivity);
            }
         }
      }

      /// <summary>
      /// Finds the next free ID in the store
      /// </summary>
      /// <returns>The free ID, or InvalidIndex if the store is full</returns>
      private int RebuildStore() {

         // Our store is full
         if (this.idObjectStore.Count == int.MaxValue) {
            return InvalidIndex;
         }

         // incremement to the next free ID, wrap
         while (this.idObjectStore.ContainsKey(this.lowestMaximumAvailable)) {
            if (this.lowestMaximumAvailable == int.MaxValue) {
               this.lowestMaximumAvailable = 0;
            } else {
               // The cursor is not advanced past the returned ID, so the next call starts by
               // stepping over it.
               ++this.lowestMaximumAvailable;
            }
         }

         // return the ID that is free
         return this.lowestMaximumAvailable;
      }

      /// <summary>
      /// Gets the enumerator
      /// </summary>
      /// <returns>The enumerator</returns>
      public System.Collections.Generic.IEnumerator<T> GetEnumerator() {
         bool handler = false;
         T[] collection;
         try {
            Monitor.Enter(this.handleExclusivity, ref handler);

            // Keys are copied while the lock is held and the lock is released before returning, so
            // enumeration never holds the lock and is unaffected by later allocations.
            collection = this.objectIDStore.Keys.ToArray();
         } finally {
            if (handler) {
               Monitor.Exit(this.handleExclusivity);
            }
         }
         return collection.AsEnumerable().GetEnumerator();
      }

      /// <summary>
      /// Gets the enumerator
      /// </summary>
      /// <returns>The enumerator</returns>
      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
         return this.GetEnumerator();
      }
   }
}
