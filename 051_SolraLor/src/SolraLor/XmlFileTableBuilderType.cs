/*
 * Abstract INetDecoratableParts base whose explicit GetStandardParts and GetVerboseParts return
 * empty sequences for any manager and flags, so subclasses contribute no decorated parts.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.SolraLor;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	internal abstract class XmlFileTableBuilderType : INetDecoratableParts
	{
		protected XmlFileTableBuilderType()
		{
		}

		IEnumerable<string> INetDecoratableParts.GetStandardParts(NetManager manager, DecoratedStringFlags flags)
		{
			yield break;
		}

		IEnumerable<string> INetDecoratableParts.GetVerboseParts(NetManager manager, DecoratedStringFlags flags)
		{
			yield break;
		}
	}
}
