/*
 * Builds one fixed local host description at construction and returns the same Host and GroupingID
 * objects from both properties for the provider's lifetime.
 */
namespace PRIRORA.Controller
{
    using SolraLor;
    using SolraLor.Domains;
    using SolraLor.Groups;
    using NetworkTypes.IODevice;
    using UtilsLib;

    /// <summary>
    /// Network location details for a Network I/O Controller.
    /// </summary>
    public class ControllerLocalHostProvider : IProvidesLocalHost
    {
        private readonly Host _host;
        private readonly GroupingID _groupingId;

        public ControllerLocalHostProvider()
        {
            // Each provider instance creates a separate GroupingID object.
            _groupingId = new GroupingID();
            // Name, device ID and classification are constants, not read from configuration.
            _host = new Host("Controller",
                new DeviceID("None"),
                new Classification("Network I/O Controller", false));
        }

        #region IProvidesLocalHost Members
        public Host LocalHost
        {
            get { return _host; }
        }

        public GroupingID HostGroupingId
        {
            get { return _groupingId; }
        }
        #endregion
    }
}
