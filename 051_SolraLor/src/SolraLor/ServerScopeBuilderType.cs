/*
 * Abstract base for the MEF domain providers. It receives the shared DomainsManager by property
 * import and offers an overridable OnImportsSatisfied hook that subclasses use once that import is
 * set.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
	internal abstract class ServerScopeBuilderType : IPartImportsSatisfiedNotification
	{
		private DomainsManager domainsManager;

		[Import]
		protected DomainsManager DomainsManager
		{
			get
			{
				return this.domainsManager;
			}
			set
			{
				this.domainsManager = value;
			}
		}

		protected ServerScopeBuilderType()
		{
		}

		public virtual void OnImportsSatisfied()
		{
		}
	}
}
