/*
 * Abstract base whose explicit IGeneratesIntUids.GenerateNext throws NotSupportedException for any
 * input, including a null or empty set.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using PRIRORA.SolraLor;

namespace SolraLor
{
    abstract class ImageAttributeConditionSet : IGeneratesIntUids
    {
        protected ImageAttributeConditionSet()
        {
        }

        int IGeneratesIntUids.GenerateNext(HashSet<int> wrapperLength)
        {
            throw new NotSupportedException();
        }
    }
}
