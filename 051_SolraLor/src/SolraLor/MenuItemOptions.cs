using PRIRORA.SolraLor;
using System;

namespace SolraLor
{
    /// <summary>
    /// A base class for INameable implementers.
    /// </summary>
    internal abstract class MenuItemOptions: INameable
    {
        /// <summary>
        /// Raised when the name changes
        /// </summary>
        public abstract event EventHandler<NameChangedEventArgs> NameChanged;

        /// <summary>
        /// Ctor
        /// </summary>
        protected MenuItemOptions () { }

        /// <summary>
        /// We provide this as an empty method so that standard resolvers will handle this. Override if you need to append labels.
        /// </summary>
        public string Name
        {
            // Always empty and the setter discards values, so NameChanged is never raised by a
            // name change made through this property.
            get { return string.Empty; }
            set { }
        }

    }
}
