/*
 * Decides whether a serial-update device is compatible, and is exported through MEF as a shared
 * IChecksDeviceCompatibility. The nested checker looks up the browsed Device's IxsaRio through the
 * serial update manager's messaging gateway. It then wraps that device in a short-lived check
 * object and disposes it after one call. The check first waits on the device's comms contract
 * negotiation, then calls JoinMethod, and reports Compatible only when both pass.
 */
using PRIRORA.DanteSerialUpdate;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Device;
using DanteFacade.Browsing;
using System.ComponentModel.Composition;
using PRIRORA.UtilsLib;
#region

using System.Collections.Generic;
using System.Threading;

#endregion
namespace DanteUpdateServer
{
	sealed partial class DeviceCompatibilityCheck : DisposableObject
	{
		IxsaRio device;
		static IEnumerable<ComponentId> RequiredComponentIds
		{
			get { yield return SerialDataStreamComponent.ComponentId; yield return TreeNodeLoader.rootUrl; }
		}

		DeviceCompatibilityCheck(IxsaRio device)
		{
			this.device = device;
		}

		static bool IsComponentValid(IxsaRioComponent component)
		{
			return component != null && component.IsContractuallyValid;
		}

		/// <summary>
		/// Inconclusive means the negotiation did not settle in time. Incompatible means it settled
		/// but JoinMethod returned false.
		/// </summary>
		public CompatibilityResult CheckCompatibility(ushort waitMilliseconds = 0)
		{
			if (!WaitForAgreement(waitMilliseconds)) return CompatibilityResult.Inconclusive;
			if (!JoinMethod()) return CompatibilityResult.Incompatible;

			return CompatibilityResult.Compatible;
		}

		/// <summary>
		/// A failed negotiation returns false. An in-progress one returns false at once when
		/// waitMilliseconds is 0; with 500 it sleeps 500 ms once and then accepts only Completed.
		/// Any other status returns true.
		/// </summary>
		bool WaitForAgreement(ushort waitMilliseconds)
		{
			switch (device.CommsContractNegotiator.AgreementStatus) {
			case AgreementStatus.NegotiationFailed:
				return false;
			case AgreementStatus.InProgress:
				if (waitMilliseconds == 0) return false;
				Thread.Sleep(waitMilliseconds);
				if (device.CommsContractNegotiator.AgreementStatus != AgreementStatus.Completed) return false;
				 break;}
			return true;
		}

		protected override void Dispose(bool disposing)
		{
			try {
				if (disposing) {
					device = null;
				}
			} finally { base.Dispose(disposing); }
		}
		[Export(typeof(IChecksDeviceCompatibility))]
		[PartCreationPolicy(CreationPolicy.Shared)]
		sealed class CompatibilityChecker : IChecksDeviceCompatibility
		{
			CompatibilityResult IChecksDeviceCompatibility.CheckDeviceCompatibility(Device device, ushort waitMilliseconds)
			{
				IxsaRio d = SerialUpdateManager.Instance.MessagingGateway.GetDevice(device);
				// A device the gateway does not know yields IncompatibleNoAction without building
				// a check.
				if (d == null) return CompatibilityResult.IncompatibleNoAction;

				using (var e = new DeviceCompatibilityCheck(d)) return e.CheckCompatibility(waitMilliseconds);
			}
		}
	}
}
