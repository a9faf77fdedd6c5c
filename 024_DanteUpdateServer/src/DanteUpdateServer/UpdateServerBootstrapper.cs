/*
 * MEF part exported as IServerBootstrapComponent and derived from
 * InitComponentImporter<IInitComponent>. MEF creates it through the private constructor, which
 * only traces the construction.
 */
using System.ComponentModel.Composition;
using PRIRORA.DanteUpdateServer;
using PRIRORA.UtilsLib.Platform.Composition;

namespace DanteUpdateServer
{
    /// <summary>
    /// Initializes the SERIAL Update Server process functionality.
    /// </summary>
    [Export(typeof(IServerBootstrapComponent))]
    internal sealed class UpdateServerBootstrapper : InitComponentImporter<IInitComponent>, IServerBootstrapComponent
    {
        private UpdateServerBootstrapper()
        {
            TraceConstruction();
        }

        public void TraceConstruction() => this.TraceConstructionExtension();
    }
}
