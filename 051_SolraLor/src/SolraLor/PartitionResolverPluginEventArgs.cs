/*
 * Abstract INameable base in which subclasses must supply the NameChanged event. Name always reads
 * as string.Empty, and its setter discards any value without raising NameChanged.
 */
namespace SolraLor
{
    using System;
    using PRIRORA.SolraLor;

    internal abstract class PartitionResolverPluginEventArgs : INameable
    {
        public abstract event EventHandler<NameChangedEventArgs> NameChanged;

        protected PartitionResolverPluginEventArgs()
        {
        }

        public string Name
        {
            get
            {
                return string.Empty;
            }

            set
            {
            }
        }
    }
}
