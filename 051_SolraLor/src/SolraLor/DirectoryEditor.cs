using PRIRORA.SolraLor;
using PRIRORA.NetworkTypes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolraLor
{
    /// <summary>
    /// A base class for IGeneratesIntUids implementers
    /// </summary>
    internal abstract class DirectoryEditor : IGeneratesIntUids  /* handy to lob this in to db contexts */
    {
        /// <summary>
        /// Ctor
        /// </summary>
        protected DirectoryEditor()
        {
        }

        /// <summary>
        /// Default implementation of this method prevents us from having to write resolvers for this interface
        /// </summary>
        /// <param name="alreadyUsed"></param>
        /// <returns></returns>
        int IGeneratesIntUids.GenerateNext(HashSet<int> alreadyUsed)
        {
            // Any caller asking this base for a new ID always gets NotSupportedException; a
            // derived class that needs IDs must implement the interface again.
            throw new NotSupportedException();
        }
    }
}
