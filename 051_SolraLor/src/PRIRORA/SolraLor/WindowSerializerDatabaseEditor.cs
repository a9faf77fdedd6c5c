/*
 * Implements the integer-id generator interface only as a stub, so any request for a next id
 * fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using PRIRORA.NetworkTypes;
namespace PRIRORA.SolraLor
{
    internal abstract class WindowSerializerDatabaseEditor : IGeneratesIntUids
    {
        protected WindowSerializerDatabaseEditor()
        {
        }
        /// <summary>
        /// The set argument is never read; every call throws NotSupportedException, so callers must
        /// not depend on this implementation for ids.
        /// </summary>
        int IGeneratesIntUids.GenerateNext(HashSet<int> outputID) => throw new NotSupportedException();
    }
}
