using System;
using PRIRORA.SolraLor;

namespace SolraLor
{
	/// <summary>
	/// An object that can serialize itself to a string including the names of
	/// any referenced Domains or Traits for use in debugging.
	/// </summary>
	internal abstract class PcitureInvokerRegistryTree : INetDecoratable
	{
        /// <summary>
        /// Produces a decorated string representation of the current object.
        /// </summary>
        /// <param name="netManager">
        /// The <see cref="NetManager"/> to use to format items that reference
        /// Domains and/or Traits.
        /// </param>
        /// <param name="flags">Options relevant to decoration.</param>
        /// <returns>
        /// An empty string.
        /// </returns>
        public String ToDecoratedString(NetManager netManager, DecoratedStringFlags flags)
		{
			// Ignores both arguments, so a null manager does no harm here.
			return String.Empty;
		}
	}
}
