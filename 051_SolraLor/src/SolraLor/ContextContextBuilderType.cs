/*
 * Abstract base whose decorated string is empty for any manager or flags.
 */
using PRIRORA.SolraLor;

namespace SolraLor
{
	abstract class ContextContextBuilderType: INetDecoratable
	{
		public string ToDecoratedString(NetManager netManager, DecoratedStringFlags flags)
		{
			return string.Empty;
		}
	}
}
