using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace NetworkIOUpdater
{
	public class MenuItemOptions : ContainerViewModel
	{
		private readonly ClientInvoker currentOptions;

		public MenuItemOptions()
		{
			AddChildren(
				currentOptions = new ClientInvoker());
		}

		/// <summary>
		/// Exposes the single ClientInvoker created in the constructor; it never changes
		/// afterwards.
		/// </summary>
		public ClientInvoker DanteDomainsViewModel
		{
			get
			{
				return currentOptions;
			}
		}
	}
}
