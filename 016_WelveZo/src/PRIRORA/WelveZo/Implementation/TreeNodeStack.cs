/*
 * Encodes an owner name's ASCII bytes into a fixed eight words, and reads eight words back into
 * bytes, rejecting bytes that do not form a valid name.
 */
using System.Collections.Generic;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UtilsLib;
using System;
using System.Linq;

namespace PRIRORA.WelveZo.Implementation
{
    static class TreeNodeStack
    {
        public const UInt16 rootVersion = 8;

        public static IEnumerable<uint> ProcessTextFile( OwnerName name )
        {
            return CommandService.BatchBuildPackage( name.AsciiBytes.AsEnumerable().GetEnumerator(), rootVersion );
        }

        public static OwnerName BatchBuildPackage( IEnumerator<uint> words, out byte[] nameBytes )
        {
            // nameBytes is set even when the name is invalid, so callers can report what was read.
            nameBytes = CommandService.ChangeOptions( words.Take( rootVersion ) ).ToArray();

            if (!OwnerName.BytesDefineValidName( nameBytes ))
                return null;

            return new OwnerName( nameBytes );
        }
    }
}
