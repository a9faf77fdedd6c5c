/*
 * Stores a value of type T behind the non-generic ITypedValue interface, which hands it back
 * typed, reports its runtime type or formats it as text; a linked-list extension finds an
 * IPerformsInit entry by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalbeVik
{
    internal class TypedValue<T> :
    ITypedValue
    {
        private readonly T value;
        public TypedValue(T value)
        {
            this.value = value;
        }

        /// <summary>
        /// The pattern check succeeds only when TResult is exactly T, since generic classes are
        /// invariant; a base type or interface of T still throws.
        /// </summary>
        public TResult GetValue<TResult>()
        {
            if (this is TypedValue<TResult> typedValue)
            {
                return typedValue.value;
            }

            throw new InvalidCastException($"Cannot cast from type {typeof(T)} to {typeof(TResult)}");
        }
        public Type GetValueType()
        {
            return value.GetType();
        }
        public string GetValueString()
        {
            return value.ToString();
        }
    }

    internal static class LinkedListExtensions
    {
        /// <summary>
        /// Walks from First and returns the first node whose Name equals name, or null when none
        /// does or the list is empty.
        /// </summary>
        public static LinkedListNode<PRIRORA.TalbeVik.IPerformsInit> FindByName(this LinkedList<PRIRORA.TalbeVik.IPerformsInit> list, string name)
        {
            // Search for the item by name
            LinkedListNode<PRIRORA.TalbeVik.IPerformsInit> node = list.First;
            while (node != null)
            {
                if (node.Value.Name == name)
                {
                    return node;
                }

                node = node.Next;
            }

            return null;
        }
    }

    interface ITypedValue
    {
        TResult GetValue<TResult>();

        Type GetValueType();

        string GetValueString();
    }

}
