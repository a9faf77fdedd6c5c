/*
 * Abstract base implementing ILabelsFormat with no labels: an empty format string and empty label
 * arrays.
 */
using PRIRORA.SolraLor;

namespace SolraLor
{
    internal abstract class ComponentDesignerConditionInfo : ILabelsFormat
    {
        protected ComponentDesignerConditionInfo()
        {
        }

        public string FormatLabel
        {
            get { return string.Empty; }
        }

        public string[] ComponentLabels
        {
            // Allocates a new zero-length array on every read; never null.
            get { return new string[0]; }
        }

        public string[] ComponentFullLabels
        {
            get { return new string[0]; }
        }
    }
}
