using System;

namespace PRIRORA.SolraLor {
    /// <summary>
    /// Id event args.
    /// </summary>
    public class IdEventArgs<TId> : EventArgs, IHasId<TId> where TId : struct {
        /// <summary>
        /// Initializes a new instance of the <see cref="IdEventArgs{Id}"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        public IdEventArgs(TId id) {
            // The id is a value type, so handlers get their own copy.
            this.Id = id;
        }

        /// <summary>
        /// Id the specified ids event fires for.
        /// </summary>
        /// <value>The id.</value>
        public TId Id { get; private set; }
    }
}
