/*
 * Abstract INameable base whose Name always reads as an empty string and ignores assignments,
 * while NameChanged is left to subclasses.
 */
using System;
using PRIRORA.SolraLor;
using PRIRORA.Utils;
using PRIRORA.Utils.Composition;

namespace SolraLor
{
    internal abstract class OptionsEventArgsConditionInfo : INameable
    {
        public abstract event EventHandler<NameChangedEventArgs> NameChanged;
        protected OptionsEventArgsConditionInfo()
        {
        }
        public string Name { get { return string.Empty; } set { } }
    }
}
