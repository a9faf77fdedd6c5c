using PRIRORA.SolraLor;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
    /// <summary>
    /// A base class for format labellers
    /// </summary>
	internal abstract class ActivatorAttribute : ILabelsFormat
	{
		/// <summary>
		/// Ctor
		/// </summary>
		protected ActivatorAttribute() { }

        /// <summary>
        /// Override to return the format of the image or stream.
        /// </summary>
        public virtual string FormatLabel { get { return string.Empty ; } }
        /// <summary>
        /// Override this to return the labels of your components. Note that this must be the same as the non-empty members of ComponentFullNames. This is used for the compresed component positions.
        /// </summary>
        public virtual string[] ComponentLabels { get { return new string[0] ; } }
        /// <summary>
        /// Override this to return the full labels of your components. Note that this must be the same as the non-empty members of ComponentNames. This is used for the full component positions.
        /// </summary>
        public virtual string[] ComponentFullLabels { get { return new string[0] ; } }
    }
}
