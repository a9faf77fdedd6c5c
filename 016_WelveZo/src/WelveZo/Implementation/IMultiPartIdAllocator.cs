/*
 * Exposes the next multipart message id and a filter over a sequence of uint ids.
 */
using System.Collections.Generic;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.WelveZo.Implementation.Streaming;

namespace WelveZo.Implementation
{
    internal interface IMultiPartIdAllocator
    {
        uint NextId { get; }
        IEnumerable<uint> Filter( IEnumerable<uint> ids );
    }
}
