/*
 * Abstract INameable base whose Name always reads as an empty string and discards anything
 * assigned to it. NameChanged stays abstract, so each subclass must supply it.
 */
using System;
using System.Collections.Concurrent;
using PRIRORA.SolraLor;

namespace SolraLor
{
    abstract class SymbolOptionsConditionSet : INameable
    {
        public abstract event EventHandler<NameChangedEventArgs> NameChanged;

        protected SymbolOptionsConditionSet()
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
