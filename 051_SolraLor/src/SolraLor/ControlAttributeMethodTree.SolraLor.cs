/*
 * Abstract ILabelsFormat that gives an empty format label and a new empty array for each label
 * list on every read.
 */
namespace SolraLor
{
    using PRIRORA.SolraLor;

    internal abstract class ControlAttributeMethodTree : ILabelsFormat
    {
        protected ControlAttributeMethodTree()
        {
        }

        public string FormatLabel => string.Empty;

        public string[] ComponentLabels => new string[0];

        public string[] ComponentFullLabels => new string[0];
    }
}
