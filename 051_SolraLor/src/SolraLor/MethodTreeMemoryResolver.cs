/*
 * Abstract ILabelsFormat base that reports an empty format label and empty label arrays; each
 * array read allocates a new zero-length array.
 */
using PRIRORA.SolraLor;

namespace SolraLor
{
    internal abstract class MethodTreeMemoryResolver : ILabelsFormat
    {
        public string FormatLabel
        {
            get { return System.String.Empty; }
        }

        public string[] ComponentLabels
        {
            get { return new string[] {}; }
        }

        public string[] ComponentFullLabels
        {
            get { return new string[] {}; }
        }
    }
}
