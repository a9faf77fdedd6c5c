/*
 * Abstract ILabelsFormat base that reports an empty format label and returns a fresh empty array
 * from each label-array property on every read.
 */
using PRIRORA.SolraLor;

namespace SolraLor
{
    internal abstract class OptionsSerializerOutlineAttribute :
        ILabelsFormat
    {
        protected OptionsSerializerOutlineAttribute() : base()
        {
        }

        public string FormatLabel => string.Empty;
        public string[] ComponentLabels => new string[0];
        public string[] ComponentFullLabels => new string[0];
    }
}
