namespace SolraLor {
   using PRIRORA.SolraLor;

   /// <summary>
   /// The Scope when it's in StateMachine mode
   /// </summary>
   /// <typeparam name="C">The Type of the snapshot</typeparam>
   internal abstract class FormScope<C> : ISnapshotable<C>, IHasMutableData where C : class {
      /// <summary>
      /// Gets the current snapshot
      /// </summary>
      public abstract C CurrentSnapshot {
         get;
      }

      /// <summary>
      /// Clears the current StateMachine's snapshot
      /// </summary>
      public abstract void ClearSnapshotableData();

      /// <summary>
      /// Loads a snapshot; there is no data to load, so just return false
      /// </summary>
      /// <param name="snapshot">The snapshot to load</param>
      /// <returns>False</returns>
      public bool LoadSnapshot(C snapshot) {
         // Every snapshot is refused and nothing is changed, so callers must treat false as a
         // normal outcome here rather than a failure of the snapshot itself.
         return false;
      }

      /// <summary>
      /// Gets whether the data has changed since it was last reset
      /// </summary>
      public abstract bool DataChanged { get; }

      /// <summary>
      /// Resets whether the data has changed
      /// </summary>
      public abstract void ResetDataChanged();

      /// <summary>
      /// protected constructor
      /// </summary>
      protected FormScope() {
      }
   }
}
