/*
 * Splits a 64-bit owner id into two words, high half first, and joins two words read in that same
 * order back into an id.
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
    static class MethodOptions
    {
        public const UInt16 rootVersion = 2;

        public static IEnumerable<uint> ProcessTextFile( OwnerId id )
        {
            yield return HighWord( id );
            yield return LowWord( id );
        }
        private static uint HighWord(OwnerId id)
        {
            return (UInt32) (id.Value >> 32);
        }
        private static uint LowWord( OwnerId id )
        {
            return (UInt32) id.Value;
        }

        public static OwnerId GenerateSolution( IEnumerator<uint> words )
        {
            uint[] values = words.Take( 2 );
            return JoinComponent( values[ 0 ], values[ 1 ] );
        }

        public static OwnerId JoinComponent( uint high, uint low )
        {
            // An all-zero pair decodes as OwnerId.None, so an id whose value is zero comes back as
            // None rather than as a newly built id.
            if (high == 0 && low == 0)
                return OwnerId.None;
            else
                return new OwnerId( (UInt64) high << 32 | low );
        }  
    }
}
