/*
 * Abstract base implementing IProvidesFormatLabellers explicitly. Asking it for any format's
 * labeller throws NotSupportedException.
 */
using System;
using PRIRORA.SolraLor;

namespace SolraLor
{
	internal abstract class ReferenceDictionaryBuilderType : IProvidesFormatLabellers
	{
		protected ReferenceDictionaryBuilderType()
		{
		}

		ILabelsFormat IProvidesFormatLabellers.GetLabellerForFormat(PRIRORA.NetworkTypes.FormatId formatId)
		{
			throw new NotSupportedException();
		}
	}
}
