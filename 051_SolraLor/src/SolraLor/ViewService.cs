using System;

using PRIRORA.SolraLor;

namespace SolraLor
{
    /// <summary>
    /// Base class whose name is always empty. Values assigned to the name are discarded, and
    /// NameChanged is left to subclasses.
    /// </summary>
    internal abstract class ViewService : INameable
    {
        public abstract event EventHandler<NameChangedEventArgs> NameChanged;

        protected ViewService()
        { }
        public String Name
        {
            get
                => String.Empty;
            set
            { }
        }
    }
}
