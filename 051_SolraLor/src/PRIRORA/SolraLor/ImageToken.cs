namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Abstract base class for nameable attributes.
    /// </summary>
    internal abstract class ImageToken : INameable
    {
        public string Name
        {
            // Name is always empty, and the setter discards any value, so NameChanged is never
            // raised from here.
            get { return string.Empty; }
            set { return; }
        }
        public abstract event System.EventHandler<NameChangedEventArgs> NameChanged;
        /// <summary>
        /// Class constructor.
        /// </summary>
        protected ImageToken()
        {
        }
    }
}
