/*
 * Interface for codecs that put header words in front of an encoded word sequence.
 */
namespace WelveZo.Implementation
{
    using System.Collections.Generic;

    internal interface IHeaderEncoder
    {
        uint HeaderWordCount { get; }

        IEnumerable<uint> EncodeHeader(IEnumerable<uint> words);
    }
}
