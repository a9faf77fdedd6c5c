/*
 * Writes one 32-bit value as a single word and reads it back by taking exactly one word from the
 * enumerator.
 */
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;

namespace PRIRORA.WelveZo.Implementation
{
    static class ClientTable
    {
        /// <summary>
        /// Word count of this part, added into the owner codec's fixed size.
        /// </summary>
        public const UInt16 rootVersion = 1;

        public static IEnumerable<uint> ProcessTextFile( uint value )
        {
            yield return value;
        }

        public static uint BatchBuildPackage( IEnumerator<uint> words )
        {
            return words.Take( 1 )[ 0 ];
        }
    }
}
