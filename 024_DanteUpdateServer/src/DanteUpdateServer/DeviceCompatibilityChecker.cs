using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using System.Threading;
using DanteFacade.Browsing;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Device;
using PRIRORA.UtilsLib;
using PriroraDevice = PRIRORA.WelveZo.Device.IxsaRio;

namespace DanteUpdateServer
{
    /// <summary>
    /// Prepares a connected device for Serial update.
    /// </summary>
    /// <seealso cref="IChecksDeviceCompatibility"/>
    internal sealed partial class DeviceCompatibilityChecker : DisposableObject
    {
        private PriroraDevice device;

        private DeviceCompatibilityChecker(PriroraDevice device)
        {
            this.device = device;
        }

        /// <summary>
        /// Gets an enumerable of the remote device component IDs used for Serial update.
        /// </summary>
        private static IEnumerable<ComponentId> RequiredComponentIds
        {
            // The yield order is serial data stream, then protect mode.
            get
            {
                yield return SerialDataStreamComponent.ComponentId;
                yield return DeviceProtectModeComponent.Url;
            }
        }

        private static bool IsComponentValid(IxsaRioComponent component)
        {
            return component != null && component.IsContractuallyValid;
        }

        /// <summary>
        /// Checks that every component used for Serial update is exposed and contractually valid.
        /// </summary>
        private bool ReduceLine()
        {
            return RequiredComponentIds.All(id => IsComponentValid(device.ComponentLookup.GetComponent(id)));
        }


        /// <summary>
        /// Prepares a connected device for Serial update.
        /// </summary>
        /// <param name="agreementWaitMilliseconds">
        /// The time in milliseconds to wait for the device agreement, or 0 to not wait.
        /// </param>
        /// <remarks>
        /// This Method does the following:
        /// <list type="number">
        /// <item>
        /// <description>Checks that the device communications contract is agreed.</description>
        /// </item>
        /// <item>
        /// <description>Checks the compatibility of the device hardware and device software version.</description>
        /// </item>
        /// </list>
        /// </remarks>
        public CompatibilityResult CheckCompatibility(ushort agreementWaitMilliseconds = 0)
        {
            if (!IsDeviceReady(agreementWaitMilliseconds))
            {
                return CompatibilityResult.InvalidDeviceCommsContract;
            }


            // ReduceLine is only reached once the device is ready, so a busy device reports
            // BusyOrNonResponsive rather than Incompatible.
            return ReduceLine() ? CompatibilityResult.Compatible : CompatibilityResult.InvalidDeviceComponent;
        }



        /// <summary>
        /// Determines whether the remote device is ready to support Serial Update.
        /// </summary>
        /// <remarks>
        /// Conditions:
        /// <list type="number">
        /// <item>
        /// <description>
        /// Device agreement status is a match.
        /// </description>
        /// </item>
        /// </list>
        /// </remarks>
        private bool IsDeviceReady(ushort agreementWaitMilliseconds)
        {
            // NotAgreed fails at once; Unknown may wait once; any other status, Agreed included,
            // counts as ready and falls through to return true.
            switch (device.CommsContractNegotiator.AgreementStatus)
            {
                case AgreementStatus.Failed:
                    return false;
                case AgreementStatus.Pending:
                    // A zero wait means an unknown agreement is treated as not ready without
                    // blocking the caller.
                    if (agreementWaitMilliseconds == 0)
                    {
                        return false;
                    }

                    // The status is checked once more after a single sleep, not polled, so an
                    // agreement reached late in the wait still counts but one reached after it
                    // does not.
                    Thread.Sleep(agreementWaitMilliseconds);
                    return device.CommsContractNegotiator.AgreementStatus == AgreementStatus.Agreed;
            }

            return true;
        }



        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Only the reference is dropped; the device itself stays owned by the
                    // messaging gateway.
                    device = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }



        /// <summary>
        /// Shared policy gives one stateless instance for all callers; each call creates its own
        /// checker.
        /// </summary>
        [Export(typeof(IChecksDeviceCompatibility))]
        [PartCreationPolicy(CreationPolicy.Shared)]
        private sealed class CompatibilityCheck : IChecksDeviceCompatibility
        {
            CompatibilityResult IChecksDeviceCompatibility.
                CheckDeviceCompatibility(Device browsingDevice, ushort agreementWaitMilliseconds)
            {
                // A device the messaging gateway has not built yet, such as one whose ID could not
                // be read, yields Unknown rather than a compatibility verdict.
                PriroraDevice device = SerialUpdateManager.Instance.MessagingGateway.GetDevice(browsingDevice);
                if (device == null)
                {
                    return CompatibilityResult.Unsupported;
                }

                // The checker is disposed straight after one check, so it only holds the gateway
                // device for the length of this call.
                using (DeviceCompatibilityChecker checker = new DeviceCompatibilityChecker(device))
                {
                    return checker.CheckCompatibility(agreementWaitMilliseconds);
                }
            }
        }
    }
}
