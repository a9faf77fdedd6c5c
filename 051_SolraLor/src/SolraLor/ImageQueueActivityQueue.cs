/*
 * Abstract base that satisfies ILabelsFormat with blank data: the format label is empty and both
 * label lists are empty arrays.
 */
namespace SolraLor
{
    using PRIRORA.SolraLor;

    /// <summary>
    /// Ultra-Simple Wrapper of an Ilabelsformat Instance - but with no functionality
    /// </summary>
    internal abstract class ImageQueueActivityQueue : ILabelsFormat
    {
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
                // A new empty array is allocated on every read, so callers never share an
                // instance.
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

        protected ImageQueueActivityQueue()
        {
        }
    }
}
