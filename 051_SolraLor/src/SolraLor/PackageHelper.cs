using System;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.SolraLor;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Base class for objects that can be written as a decorated string.
    /// </summary>
    abstract class PackageHelper : INetDecoratable
    {
		/// <summary>
		/// Default constructor.
		/// </summary>
		protected PackageHelper()
		{
			
		}
		
		/// <summary>
		/// Formats this object using the specified <see cref="DecoratedStringFlags"/>.
		/// </summary>
		/// <returns>
		/// An empty string.
		/// </returns>
		public string ToDecoratedString(NetManager netManager, DecoratedStringFlags flags)
		{
			// Always empty, whatever the manager and flags; derived classes get no formatting from
			// this base.
			return String.Empty;
		}		
	}
}
