/*
 * Encodes a Domain as three words in the order id, index, tier, and rebuilds it by reading the
 * same three words in that order.
 */
using PRIRORA.WelveZo.Ownership;
using System.Collections.Generic;
using PRIRORA.UtilsLib;
using PRIRORA.WelveZo.Implementation;
using System.Linq;
using PRIRORA.WelveZo.Implementation.Operations;
using System.Runtime.CompilerServices;
using System;

namespace PRIRORA.WelveZo.Implementation
{
    static class MemoryHelper
    {
        public const UInt16 rootVersion = 3;

        public static IEnumerable<uint> ProcessTextFile( Domain domain )
        {
            yield return (uint) domain.Id;
            yield return domain.Index;
            yield return domain.Tier;
        }

        public static Domain BatchBuildPackage( IEnumerator<uint> words, ref uint wordCount )
        {
            uint[] values = words.Take( 3 );
            // The caller's running count advances by exactly the three words consumed, so later
            // reads from the same stream can be tallied.
            wordCount += 3;
            return Domain.Build( (DomainId) values[ 0 ], values[ 1 ], values[ 2 ] );
        }
    }
}
