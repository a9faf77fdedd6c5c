/*
 * Abstract ILabelsFormat base whose format label is empty and whose label arrays are new and empty
 * on every read.
 */
using Utils;
using PRIRORA.SolraLor;

namespace SolraLor
{
    internal abstract class ComponentLoader : ILabelsFormat
    {
        public string FormatLabel { get { return string.Empty; } }

        public string[] ComponentLabels { get { return new string[0]; } }

        public string[] ComponentFullLabels { get { return new string[0]; } }
    }
}
