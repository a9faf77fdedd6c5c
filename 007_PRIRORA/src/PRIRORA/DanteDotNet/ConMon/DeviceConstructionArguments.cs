/*
 * Carries what the gateway needs to build a device: a non-empty initial name that becomes the
 * device's Name, the Client that selects the per-client controller, and an optional context
 * object, which here appears only in ToString.
 */
namespace PRIRORA.DanteDotNet.ConMon
{
    using DanteFacade;
    using UtilsLib;

    public class DeviceConstructionArguments
    {
        public DeviceConstructionArguments(string initialDeviceName, Client conMonClient,
            object deviceContext = null)
        {
            PriroraAssert.Assert(!string.IsNullOrEmpty(initialDeviceName));
            PriroraAssert.Assert(conMonClient != null);

            this.InitialDeviceName = initialDeviceName;
            this.ConMonClient = conMonClient;
            this.DeviceContext = deviceContext;
        }

        public string InitialDeviceName { get; }

        public Client ConMonClient { get; private set; }

        public object DeviceContext { get; private set; }

        /// <summary>
        /// A null context prints as "no context".
        /// </summary>
        public override string ToString() => $"DeviceConstructionArguments[\"{this.InitialDeviceName}\"][{this.DeviceContext ?? "no context"}]";
    }
}
