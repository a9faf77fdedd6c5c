/*
 * Abstract ILabelsFormat base whose labels are all empty: the format label is an empty string, and
 * both label arrays are new zero-length arrays on every read, never null.
 */
using PRIRORA.SolraLor;

namespace SolraLor
{
    internal abstract class PluginListEditorSerializer : ILabelsFormat
    {
        protected PluginListEditorSerializer()
        { }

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
