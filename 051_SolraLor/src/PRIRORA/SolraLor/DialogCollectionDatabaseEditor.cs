/*
 * Gives derived classes a name that reads as an empty string and ignores every assignment, leaving
 * the change event abstract.
 */
using System;
using System.ComponentModel.Composition;
namespace PRIRORA.SolraLor
{
    internal abstract class DialogCollectionDatabaseEditor : INameable
    {
        protected DialogCollectionDatabaseEditor()
        {
        }
        /// <summary>
        /// Setting Name has no effect, so it never changes and the getter always returns
        /// string.Empty.
        /// </summary>
        public string Name { get => string.Empty; set {} }
        public abstract event EventHandler<NameChangedEventArgs> NameChanged;
    }
}
