using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace NetworkIOUpdater
{
	public class UpdaterSettingsViewModel : ContainerViewModel
	{
		private readonly DanteDomainsSettingsViewModel danteDomains;

		public UpdaterSettingsViewModel()
		{
			AddChildren(
				danteDomains = new DanteDomainsSettingsViewModel());
		}

		/// <summary>
		/// Exposes the single DanteDomainsSettingsViewModel created in the constructor; it never changes
		/// afterwards.
		/// </summary>
		public DanteDomainsSettingsViewModel DanteDomainsViewModel
		{
			get
			{
				return danteDomains;
			}
		}
	}
}
