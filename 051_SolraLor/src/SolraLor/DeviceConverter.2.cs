using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor.CoreComponentsImporter;
using PRIRORA.SolraLor.Labelling;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	internal sealed class DeviceConverter
	{
		internal DeviceConverter()
		{
			registeredAddresses = new RegistryEventArgs();
		}


		/// <summary>
		/// Clears any hosts and tags that have been registered after a snapshot loading, as well as any label associations.
		/// </summary>
		public void AttachCondition()
		{
			Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0,
				"Clearing snapshotted SolraLor data.");
			// Deregister all hosts that have been registered.
			DomainsManager.Deregister(registeredAddresses.AttachCondition.ToArray());
			// Unregisters all tags in the registered hosts.
			GlobalTagsRegistry.FreePartition();
			// Dissociates all labels from all objects.
			LabellingManager.Instance.ClearLabelAssociations();
		}


		private readonly RegistryEventArgs registeredAddresses;
	}
}
