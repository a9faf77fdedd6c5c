/*
 * Abstract ILabelsFormat base that reports no labels: FormatLabel is an empty string and both
 * label arrays are empty.
 */
namespace SolraLor
{
    using PRIRORA.SolraLor;

    internal abstract class SolutionHelperSymbolSite : ILabelsFormat
    {
        protected SolutionHelperSymbolSite()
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
                // Returns a new empty array on each read, so callers cannot share or change a
                // common instance.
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
