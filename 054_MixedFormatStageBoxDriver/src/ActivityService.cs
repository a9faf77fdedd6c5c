/*
 * Collects the device parameter ids tagged with channel or GPO ownership attributes, once per
 * type, and hands each set to a host under its own domain id; a nested matcher checks a device's
 * ownership domain.
 */
using System.Linq;

using PRIRORA.MixedFormatStageBox;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.UtilsLib;


namespace MixedFormatStageBox.Driver {
	internal static partial class ActivityService {

		/// <summary>
		/// Keeps only ids whose attribute value is non-null, so untagged enum members are left out.
		/// </summary>
		static readonly DeviceParameterId[] channelOwnershipParameters = AttributeHelpers.GetFromEnumEntries<DeviceParameterId, ChannelOwnershipMacroAttribute>()
			.Where (entry => entry.Value != null)
			.Select (entry => entry.Key)
			.ToArray ()
			;

		static readonly DeviceParameterId[] gpoOwnershipParameters = AttributeHelpers.GetFromEnumEntries<DeviceParameterId, GpoOwnershipMacroAttribute>()
			.Where (entry => entry.Value != null)
			.Select (entry => entry.Key)
			.ToArray ()
			;

		public static void AddChannelOwnershipDomain<TDevice>(this TDevice host)
			where TDevice: IHostsAccessibleDeviceParameters<DeviceParameterId>, IHostsDanteDeviceIO

		{
			host.AddWindow(DomainId.MixGroup, channelOwnershipParameters);
		}


		/// <summary>
		/// Works like the channel case but pairs the GPO set with the IO group domain.
		/// </summary>
		public static void AddGpoOwnershipDomain<TDevice>(this TDevice host)
			where TDevice: IHostsAccessibleDeviceParameters<DeviceParameterId>, IHostsDanteDeviceIO

		{
			host.AddWindow(DomainId.IoGroup, gpoOwnershipParameters);
		}


		sealed class DomainMatcher<TDevice> where TDevice:
			IHostsAccessibleDeviceParameters<DeviceParameterId>, IHostsDanteDeviceIO {

			public DomainId domainId;


			/// <summary>
			/// A missing or non-DomainId ownership value yields false rather than an error.
			/// </summary>
			internal bool Matches(DanteDeviceIO device)

				=> device.OwnershipDomainId is DomainId foundDomain

				? foundDomain == this.domainId

				: false
				;
		}
	}
}
