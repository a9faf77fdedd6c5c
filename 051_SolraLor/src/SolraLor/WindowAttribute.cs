/*
 * Meets ILabelsFormat with an empty label and empty label arrays.
 */
namespace SolraLor
{
    using PRIRORA.SolraLor;

    internal abstract class WindowAttribute : ILabelsFormat
    {
        protected WindowAttribute() { }

        public string FormatLabel { get { return string.Empty; } }

        /// <summary>
        /// Each read returns a new zero-length array, so callers never share one instance.
        /// </summary>
        public string[] ComponentLabels { get { return new string[0]; } }

        public string[] ComponentFullLabels { get { return new string[0]; } }
    }
}
