namespace WelveZo.Implementation
{
    using System.Collections.Generic;

    internal interface ImageLoader
    {
        /// <summary>
        /// A word count exposed by implementers.
        /// </summary>
        uint CheckView { get; }

        /// <summary>
        /// Takes a word sequence and yields a word sequence.
        /// </summary>
        IEnumerable<uint> BatchBuildPciture(IEnumerable<uint> words);
    }
}
