/*
 * Supplies an abstract label-format base whose FormatLabel is String.Empty and whose two label
 * arrays are empty, with a new empty array returned on each read.
 */
namespace SolraLor
{
    using System;

    internal abstract class BitmapAttributeServerLayout : PRIRORA.SolraLor.ILabelsFormat
    {
        protected BitmapAttributeServerLayout()
        {
        }

        public string FormatLabel
        {
            get
            {
                return String.Empty;
            }
        }

        public String[] ComponentLabels
        {
            get
            {
                return new String[0];
            }
        }

        public String[] ComponentFullLabels
        {
            get
            {
                return new String[0];
            }
        }
    }
}
