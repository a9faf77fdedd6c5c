/*
 * MEF-exported IEnvironment whose service container holds the NetManager singleton; the Shared
 * policy makes the MEF container supply one instance.
 */
using System.ComponentModel.Composition;
using PRIRORA.SolraLor;
using PRIRORA.IODevice;
using PRIRORA.UtilsLib;

namespace PRIRORA.Controller
{
    /// <summary>
    /// Environmental configuration for a Network I/O Controller device.
    /// </summary>
    [Export(typeof(IEnvironment))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class DeviceEnvironment : IEnvironment
    {
        private readonly Container _services = new Container();

        public DeviceEnvironment()
        {
            // Registration happens in the constructor, so Services already holds NetManager when
            // first read.
            _services.Register<NetManager>(NetManager.Instance);
        }

        #region IEnvironment Members
        Container IEnvironment.Services
        {
            get { return _services; }
        }
        #endregion
    }
}
