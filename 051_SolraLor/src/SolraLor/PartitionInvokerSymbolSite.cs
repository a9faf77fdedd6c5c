/*
 * Abstract INameable base whose Name always reads as an empty string and silently ignores
 * assignments. NameChanged is left abstract for subclasses.
 */
namespace SolraLor
{
    using System;
    using PRIRORA.SolraLor;

    internal abstract class PartitionInvokerSymbolSite : INameable
    {
        protected PartitionInvokerSymbolSite()
        {
        }

        public abstract event EventHandler<NameChangedEventArgs> NameChanged;

        public string Name
        {
            get
            {
                return string.Empty;
            }
            // Assigned values are discarded, so NameChanged has nothing here to signal.
            set
            {
            }
        }
    }
}
