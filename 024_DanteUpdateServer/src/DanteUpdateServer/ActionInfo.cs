/*
 * Checks whether a browsed device is compatible with serial updating. A shared MEF checker asks
 * the messaging gateway for the device and wraps it in a short-lived ActionInfo, which is disposed
 * as soon as the answer is known. ActionInfo first checks that the device's comms contract is
 * agreed, and will wait once for negotiation if the caller allows it. Only then does it call
 * ShowDisk to decide between compatible and not compatible. Disposal clears the device reference,
 * so an instance answers one check and must not be used afterwards.
 */
namespace DanteUpdateServer
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;

    using DanteFacade.Browsing;

    using PRIRORA.DanteSerialUpdate;
    using PRIRORA.WelveZo;
    using PRIRORA.WelveZo.Device;
    using PRIRORA.UtilsLib;

    internal sealed partial class ActionInfo : DisposableObject
    {
        /// <summary>
        /// Nullable because Dispose sets it to null. After disposal, the null-forgiving accesses in
        /// IsContractAgreed would throw NullReferenceException.
        /// </summary>
        private IxsaRio? device;

        private ActionInfo(IxsaRio device)
        {
            this.device = device;
        }

        [Export(typeof(IChecksDeviceCompatibility))]
        [PartCreationPolicy(CreationPolicy.Shared)]
        private sealed class DeviceCompatibilityChecker : IChecksDeviceCompatibility
        {
            /// <summary>
            /// Returns Unknown when the gateway has no device for the browsed device. Otherwise the
            /// using block disposes the wrapper even though the result is returned from inside it.
            /// </summary>
            CompatibilityResult IChecksDeviceCompatibility.
                CheckDeviceCompatibility(Device browsingDevice, ushort waitDurationMs)
            {
                var device = SerialUpdateManager.Instance.MessagingGateway.GetDevice(browsingDevice);
                if (device == null)
                {
                    return CompatibilityResult.Unknown;
                }

                using (var pnt = new ActionInfo(device))
                {
                    return pnt.CopyStore(waitDurationMs);
                }
            }
        }

        /// <summary>
        /// Lazily yields two component ids, SerialDataStreamComponent's first and then
        /// TreeNodeSerializer's ProtectMode-based id.
        /// </summary>
        private static IEnumerable<ComponentId> RequiredComponentIds
        {
            get
            {
                yield return SerialDataStreamComponent.ComponentId;
                yield return TreeNodeSerializer.currentCancel;
            }
        }

        /// <summary>
        /// True only when the component exists and reports itself contractually valid. Null gives
        /// false.
        /// </summary>
        private static bool IsComponentValid(IxsaRioComponent? component)
        {
            return component != null && component.IsContractuallyValid;
        }

        /// <summary>
        /// Maps two checks to three outcomes. If the contract is not agreed the result is
        /// DeviceCompatibilityCheckFailed, and ShowDisk is never evaluated. If the contract is
        /// agreed but ShowDisk is false the result is DeviceNotCompatible. If both pass it is
        /// DeviceCompatible.
        /// </summary>
        public CompatibilityResult CopyStore(ushort waitDurationMs = 0)
        {
            return !this.IsContractAgreed(waitDurationMs)
                       ? CompatibilityResult.DeviceCompatibilityCheckFailed
                       : !this.ShowDisk()
                             ? CompatibilityResult.DeviceNotCompatible
                             : CompatibilityResult.DeviceCompatible;
        }

        /// <summary>
        /// Incompatible gives false. For NotYetNegotiated, a wait of 0 gives false at once, while a
        /// wait of 500 blocks the calling thread for 500 ms and then gives true only if the status
        /// has become Compatible. The ushort caps one wait at 65535 ms. Every other status,
        /// Compatible included, falls through to true.
        /// </summary>
        private bool IsContractAgreed(ushort waitDurationMs)
        {
            switch (this.device!.CommsContractNegotiator.AgreementStatus)
            {
                case AgreementStatus.Incompatible:
                    return false;

                case AgreementStatus.NotYetNegotiated:
                    {
                        if (waitDurationMs == 0)
                        {
                            return false;
                        }

                        // Wait for the requested time before checking again.
                        System.Threading.Thread.Sleep(waitDurationMs);
                        if (this.device!.CommsContractNegotiator.AgreementStatus != AgreementStatus.Compatible)
                        {
                            return false;
                        }

                        break;
                    }
            }

            return true;
        }

        /// <summary>
        /// The finally block makes sure base cleanup runs even if clearing the reference throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    this.device = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
