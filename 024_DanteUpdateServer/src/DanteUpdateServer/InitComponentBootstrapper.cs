/*
 * Exports one server bootstrap component that gets its import of IInitComponent parts from the
 * base importer and traces its own construction.
 */
using PRIRORA.DanteUpdateServer;
using PRIRORA.UtilsLib.Platform.Composition;
using System.ComponentModel.Composition;

namespace DanteUpdateServer
{
	[Export(typeof(IServerBootstrapComponent))]
	sealed class InitComponentBootstrapper : InitComponentImporter<IInitComponent>, IServerBootstrapComponent
	{
		InitComponentBootstrapper()
		{
			TraceConstruction();
		}

		public void TraceConstruction()
		{
			this.TraceConstructionExtension();
		}
	}
}
