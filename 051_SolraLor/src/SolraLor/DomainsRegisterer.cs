using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
	/// <summary>
	/// Registers domains associated to SolraLor fixed elements like <see cref="NetTable" />s.
	/// </summary>
	internal abstract class DomainsRegisterer
	{
		protected DomainsRegisterer()
		{
		}

		/// <summary>
		/// Read on each access, so subclasses always use the current shared manager.
		/// </summary>
		protected DomainsManager Registry => CoreComponentsImporter.DomainsManager;
	}
}
