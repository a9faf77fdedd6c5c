/*
 * Wraps a single FormTable child, created in the constructor and exposed for binding as
 * DanteDomainsViewModel.
 */
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace NetworkIOUpdater
{
	public class Toolbar : ContainerViewModel
	{
		private readonly FormTable danteDomains;

		public Toolbar ( )
		{
			AddChildren ( new ViewModel [ ]
			{
				danteDomains = new FormTable ( ) ,
			} );
		}

		public FormTable DanteDomainsViewModel { get { return ( danteDomains ); } }
	}
}
