/*
 * Abstract ILabelsFormat base returning fixed empty values. FormatLabel is string.Empty, and each
 * read of ComponentLabels or ComponentFullLabels allocates a new zero-length array, so callers
 * never share one.
 */
namespace SolraLor
{
    using PRIRORA.SolraLor;

    internal abstract class StreamLoaderPluginEventArgs : ILabelsFormat
    {
        protected StreamLoaderPluginEventArgs()
        {
        }

        public string FormatLabel
        {
            get
            {
                return string.Empty;
            }
        }

        public string[] ComponentLabels
        {
            get
            {
                return new string[0];
            }
        }

        public string[] ComponentFullLabels
        {
            get
            {
                return new string[0];
            }
        }
    }
}
