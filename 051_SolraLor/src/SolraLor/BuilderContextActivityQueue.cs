/*
 * Abstract base whose Name always reads as empty and silently drops assignments, leaving the
 * NameChanged event for subclasses to implement.
 */
namespace SolraLor
{
    using System;
    using PRIRORA.SolraLor;

    internal abstract class BuilderContextActivityQueue : INameable
    {
        public string Name
        {
            get
            {
                return String.Empty;
            }
            set
            {
            }
        }
        public abstract event EventHandler<NameChangedEventArgs> NameChanged;

        protected BuilderContextActivityQueue()
        {
        }
    }
}
