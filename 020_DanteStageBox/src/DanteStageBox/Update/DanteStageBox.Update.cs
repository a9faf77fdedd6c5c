using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using PRIRORA.DanteSerialUpdate;
using PRIRORA.WelveZo;
using PRIRORA.DanteStageBox.Update;
using PRIRORA.DanteUpdateServer;
using PRIRORA.TempestDante;

using Version = PRIRORA.WelveZo.Version;

namespace DanteStageBox.Update
{
	[SuppressMessage("ReSharper","UnusedMember.Global"), SuppressMessage("ReSharper","RedundantExportAttribute")]
	[Export(typeof(IProvidesNodeFilters))]
	internal sealed class StageBoxNodeFilterProvider : IProvidesNodeFilters
	{
		public NodeFilter[]	Filters
			=> new[] { new NodeFilter(IsSupportedDevice) };
		/// <summary>
		/// Only a Device carries a model id, so any other kind of network node is rejected here.
		/// </summary>
		private bool IsSupportedDevice(DanteFacade.Browsing.NetworkNode model)
		{
			var modelId	= (model as DanteFacade.Browsing.Device)?.ModelId;
			// A node matches only when its model id equals one of the ids also handed to the
			// device handler, so filtering and updating accept the same models.
			return modelId != null
				&& ModelIdsProvider.SupportedModelIds.Any(id => id.Equals(modelId));
		}
	}

	/// <summary>
	/// Whilst it is expected that all Stagebox devices will share a single minimum version number, 
	/// maintaining this class pattern allows for simple customization in future releases.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "Reflection")]
	sealed class StageBoxDeviceHandler : DanteProgrammableDeviceHandler
	{
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		public StageBoxDeviceHandler() : base()
        {
		}
		/// <summary>
		/// Each entry is a contract version a device may report; the iterator rebuilds the sequence
		/// on every enumeration.
		/// </summary>
		public override IEnumerable<PRIRORA.WelveZo.Version> SupportedDeviceContractVersions
		{
			get
			{
				// The first entry accepts devices that report no contract version at all, ahead of
				// the numbered versions.
				yield return Version.None;				// Device reporting to be n.n.n with no firmware revisions
				yield return new Version(1,0);			// Device reporting to be 1.0.n with no firmware revisions
				yield return new Version(1,1);			// Device reporting to be 1.1.n with no firmware revisions
				yield return new Version(2,0);			// Device reporting to be 2.0.n with no firmware revisions
			}
		}
        protected override IEnumerable<DanteFacade.Id64> SupportedModelIds
            => ModelIdsProvider.SupportedModelIds;
	}
}
