/*
 * A MEF-exported server bootstrap component that gets its init-component importing from its base
 * class. When MEF builds it through the private constructor, it forwards to the
 * TraceConstructionExtension helper.
 */
namespace DanteUpdateServer
{
    using System.ComponentModel.Composition;

    using PRIRORA.DanteUpdateServer;
    using PRIRORA.UtilsLib.Platform.Composition;

    [Export(typeof(IServerBootstrapComponent))]
    internal sealed class ActionHelper : InitComponentImporter<IInitComponent>, IServerBootstrapComponent
    {
        private ActionHelper()
        {
            this.TraceConstruction();
        }

        public void TraceConstruction()
        {
            this.TraceConstructionExtension();
        }
    }
}
