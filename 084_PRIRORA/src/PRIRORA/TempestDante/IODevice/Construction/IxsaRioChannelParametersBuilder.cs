using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice.Construction
{
	/// <summary>
	/// PRIRORAConMon device parameters that identify a device channel.
	/// </summary>
	/// <typeparam name="TChannelParamId">
	/// Members of this enumeration type identify the channel parameters that are members of a collection parameter.
	/// </typeparam>
	public sealed class IxsaRioChannelParametersBuilder<TChannelParamId> :
		IBuildsIxsaRioParameters, IDisposable
		where TChannelParamId : struct
	{
		/// <summary>
		/// Not readonly because Dispose clears it. Calling BuildIxsaRioParameters
		/// after Dispose passes a null source to the query.
		/// </summary>
		private EnumeratedParametersCollection<TChannelParamId> enumeratedParameters;
		/// <summary>
		/// Combined with each parameter id to form that group's component id.
		/// </summary>
		private readonly ushort channelNumber;
		/// <summary>
		/// Optional. When null, component ids are built from the parameter id and channel number
		/// only.
		/// </summary>
		private readonly DomainId? ownershipDomainId;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="enumeratedParameters">A container of all channel parameters as members of enum type TChannelParamId.</param>
		/// <param name="channelNumber">The channel number used to build the component ids.</param>
		/// <param name="ownershipDomainId">An optional ownership domain used to build the component ids.</param>
		public IxsaRioChannelParametersBuilder(EnumeratedParametersCollection<TChannelParamId> enumeratedParameters,
			ushort channelNumber, DomainId? ownershipDomainId = null)
		{
			this.enumeratedParameters = enumeratedParameters;
			this.channelNumber = channelNumber;
			this.ownershipDomainId = ownershipDomainId;
		}

		/// <summary>
		/// Built once for each closed TChannelParamId type and shared by all instances. The build
		/// query looks up every channel parameter key here and skips entries whose attribute is
		/// null, so those parameters join no group.
		/// </summary>
		private static readonly Dictionary<TChannelParamId, ParameterIdAttribute> paramIdAttributes =
			AttributeHelpers.GetFromEnumEntries<TChannelParamId, ParameterIdAttribute>();

		/// <summary>
		/// Each group takes its history from its first member, in source order. Other members
		/// sharing that parameter id keep their own histories, and those are not used.
		/// </summary>
		private static readonly Dictionary<TChannelParamId, VersionedActionHistory> versionedActionHistories =
			VersioningExtensions.GetVersionedActionHistories<TChannelParamId>();

		/// <summary>
		/// Creates IxsaRioParameters that identify a channel within that PRIRORAConMon device.
		/// </summary>
		/// <returns>
		/// One PRIRORAConMon device parameter for each parameter id, holding the channel parameters that share it
		/// together with the version history of the first of them.
		/// </returns>
		public IEnumerable<IxsaRioParameter> BuildIxsaRioParameters() =>
			from
				channelParamIdAndParamDriver in enumeratedParameters
			let
				priroraConMonParamIdAttribute = paramIdAttributes[channelParamIdAndParamDriver.Key]
			where
				priroraConMonParamIdAttribute != null
			group
				channelParamIdAndParamDriver by
				priroraConMonParamIdAttribute.ParameterId into
				grp
			let componentId = ComponentId.Build(grp.Key, channelNumber, ownershipDomainId)
			let paramDrivers = grp.ToArray()
			let paramVersionActionHistory = versionedActionHistories[paramDrivers[0].Key]
			select
				new IxsaRioParameter(
					componentId,
					paramDrivers.Select(
						(paramDriver) => paramDriver.Value),
					paramVersionActionHistory);

		#region IDisposable implementation

		/// <summary>
		/// Disposes this construction object.
		/// </summary>
		public void Dispose() => Dispose(true);

		/// <summary>
		/// Only managed state is released, so the finalizer path (disposing false) has nothing to
		/// do.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (!disposing) return;
			// Dropping the reference lets the collection be released while this builder is still
			// referenced.
			enumeratedParameters = null;
		}

		#endregion IDisposable implementation
	}
}
