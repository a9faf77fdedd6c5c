using System;

using PRIRORA.SolraLor;

namespace SolraLor
{
    /// <summary>
    /// Base class that always returns an empty format label and a new empty label array on each
    /// call.
    /// </summary>
    internal abstract class PaneHelper : ILabelsFormat
    {
        protected PaneHelper()
        { }
        public String FormatLabel
            => String.Empty;

        public String[] ComponentLabels
            => new String[0];

        public String[] ComponentFullLabels
            => new String[0];
    }
}
