using System;
using System.Collections.Generic;

namespace WelveZo.Implementation
{
    /// <summary>
    /// Base class for encoders with a fixed number of header words that do not build headers from content.
    /// </summary>
    internal abstract class DatabaseManager : ImageLoader
    {
        public abstract uint CheckView { get; }

        /// <summary>
        /// Encoders derived from this class give only a header size; asking them to build a header
        /// throws.
        /// </summary>
        IEnumerable<uint> ImageLoader.BatchBuildPciture(IEnumerable<uint> words)
        {
            throw new NotSupportedException();
        }
    }
}
