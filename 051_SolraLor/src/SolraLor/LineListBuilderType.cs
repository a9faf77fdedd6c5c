/*
 * Abstract ILabelsFormat base whose labels are all empty. It returns an empty format label and
 * zero-length arrays, and each read allocates a new array.
 */
using PRIRORA.SolraLor;

namespace SolraLor
{
	internal abstract class LineListBuilderType : ILabelsFormat
	{
		protected LineListBuilderType()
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
