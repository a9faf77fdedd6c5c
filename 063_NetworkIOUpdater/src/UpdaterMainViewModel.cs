using PRIRORA.DanteUpdateClient;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Versioning;

namespace NetworkIOUpdater
{
	/// <summary>
	/// Provides a common access point to the top level settings and versioning dialog controls.
	/// </summary>
	internal sealed class UpdaterMainViewModel : ContainerViewModel
	{
		public UpdaterMainViewModel()
		{
			// Settings and Versions are assigned inside the AddChildren call, so each child is
			// registered the moment its property is set.
			AddChildren(
				Settings = new UpdaterSettingsViewModel(),
				Versions = new UpdateViewModel(
					new DanteUpdater(
						new LineContext())
					));
		}

		public UpdaterSettingsViewModel Settings { get; }

		public UpdateViewModel Versions { get; }
	}
}
