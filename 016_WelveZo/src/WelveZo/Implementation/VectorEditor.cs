/*
 * Abstract codec base whose Encode yields an empty word sequence for any object.
 */
using System.Collections.Generic;
using PRIRORA.WelveZo.Implementation.Streaming;

namespace WelveZo.Implementation
{
    internal abstract class VectorEditor : TypeCodec
    {
        public override IEnumerable<uint> Encode(object obj)
        {
            yield break;
        }
    }
}
