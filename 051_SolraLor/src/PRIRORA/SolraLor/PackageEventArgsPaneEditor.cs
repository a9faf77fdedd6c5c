/*
 * Abstract ILabelsFormat base that reports an empty format label and empty label arrays; each
 * array getter returns a new zero-length array on every call.
 */
namespace PRIRORA.SolraLor
{
    abstract class PackageEventArgsPaneEditor : ILabelsFormat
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
                return new string[] { };
            }
        }
        public string[] ComponentFullLabels
        {
            get
            {
                return new string[] { };
            }
        }

    }
}
