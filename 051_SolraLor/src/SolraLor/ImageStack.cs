using PRIRORA.SolraLor;
using PRIRORA.NetworkTypes;
using System;

namespace SolraLor
{
    /// <summary>
    /// A base class for IProvidesFormatLabellers
    /// </summary>
	internal abstract class ImageStack : IProvidesFormatLabellers
	{
		/// <summary>
		/// ctor
		/// </summary>
		protected ImageStack () { }

        /// <summary>
        /// Not supported by this base class
        /// </summary>
        /// <param name="format">format to 'resolve'</param>
        /// <returns>never returns</returns>
        ILabelsFormat IProvidesFormatLabellers.GetLabellerForFormat(FormatId format)
        {
            // Every format is rejected; callers must expect NotSupportedException unless a derived
            // class replaces this implementation.
            throw new NotSupportedException() ;
        }
    }
}
