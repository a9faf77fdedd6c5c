/*
 * Encodes an Owner as a fixed block of words, id then name then level, and decodes that block in
 * the same order. Each part is handled by a helper whose rootVersion constant gives the number of
 * words it uses.
 */
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.WelveZo.Ownership;
using System;
using System.Collections.Generic;
using PRIRORA.UtilsLib;
using System.Linq;
using PRIRORA.WelveZo.Implementation.Operations.Requests;
using PRIRORA.WelveZo.Attributes;
using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.WelveZo.Implementation.Streaming
{
    [Type( typeof( Owner ) )]
    sealed class TemplateDictionary : TypeCodec
    {
        /// <summary>
        /// The sum is 2 + 8 + 1 = 11 words, the minimum decode demands and the count it reports.
        /// </summary>
        const UInt16 EncodedWords =
            MethodOptions.rootVersion +
            TreeNodeStack.rootVersion +
            ClientTable.rootVersion;
            
        new static readonly TraceSource trace = new SeverityTraceSource( "WelveZo.Implementation.Streaming.Ownership.OwnerTypeCodec" );

        public override IEnumerable<uint> Encode( object obj )
        {
            var encodable = obj as Owner;

            if (encodable == null)
                throw new InvalidOperationException();

            // ToArray enumerates all three parts immediately instead of returning a lazy sequence.
            return Enumerables.Flatten(
                MethodOptions.ProcessTextFile( encodable.Id ),
                TreeNodeStack.ProcessTextFile( encodable.Name ),
                ClientTable.ProcessTextFile( encodable.Level ) )
                            .ToArray();
        }

        public override uint Decode( IEnumerator<uint> words, uint maxWords, out object output )
        {
            if (maxWords < EncodedWords)
                throw new InvalidOperationException( "Insufficient words to decode a " + typeof( Owner ) );

            byte[] name;

            // The order must match Encode, because each helper pulls its words from the one shared
            // enumerator.
            var id = MethodOptions.GenerateSolution( words );
            var ownerName = TreeNodeStack.BatchBuildPackage( words, out name );
            var ownerLevel = ClientTable.BatchBuildPackage( words );

            // An invalid name yields null output and a warning showing the bytes up to the first
            // zero. All 11 words are still reported as consumed, so the caller stays aligned.
            if ( ownerName == null)
            {
                output = null;
                trace.TraceEvent( TraceEventType.Warning, 0, "Failed to decode valid owner name from {0}.", name.TakeWhile( b => b != 0 ).AsString( false, false, " " ) );
            }     
            else
                output = new Owner( id, ownerName, ownerLevel );

            return EncodedWords;
        }
    }
}
