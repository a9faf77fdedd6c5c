/*
 * MEF-exported IEnvironment whose service container holds NetManager.Instance, registered once in
 * the constructor. The Shared policy gives one instance per composition container.
 */
using System.ComponentModel.Composition;
using SolraLor;
using IODevice;
using UtilsLib;

namespace NetworkIOController
{
    [Export(typeof(IEnvironment))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class NetworkInfo : IEnvironment
    {
        private readonly Container _services = new Container();

        public NetworkInfo()
        {
            _services.Register(NetManager.Instance);
        }

        Container IEnvironment.Services
        {
            get { return _services; }
        }
    }
}
