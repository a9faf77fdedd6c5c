namespace PRIRORA.SolraLor {
    /// <summary>
    /// Layers event args.
    /// </summary>
    public class LayersEventArgs<TId> : IdEventArgs<TId> where TId : struct {
        /// <summary>
        /// Initializes a new instance of the <see cref="LayersEventArgs{Id}"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="layers">The layers.</param>
        public LayersEventArgs(TId id, Layers layers) : base(id) {
            // The layers are stored with the id given to the base, for handlers that need both.
            this.Layers = layers;
        }

        /// <summary>
        /// Gets the layers.
        /// </summary>
        /// <value>The layers.</value>
        public Layers Layers { get; private set; }
    }
}
