/*
 * Tracks Dante devices on the shared DevicesHost and reports which indices are in use.
 * AllocatedIndicesChanged is raised after the base class has handled each controller connect or
 * disconnect, so listeners read the updated indices.
 */
namespace TempestDante.IODevice.GenericControl;

using System.Linq;

using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.SolraLor;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestDante.IODevice;

internal sealed class RegistryQueue : DevicesMonitor, IReportsAllocatedIndices {
	/// <summary>
	/// The constant has the same name as its type, so the type is fully qualified here.
	/// </summary>
	public const AssignerRegularity AssignerRegularity = PRIRORA.NetworkTypes.AssignerRegularity.Dante;

	public RegistryQueue() : base(DevicesHost.Instance, AssignerRegularity) {
		// The new monitor receives this instance as its source; no reference to it is kept here.
		new DeviceRangeIndicesMonitor(AssignerRegularity, this);
	}

	#region Device usage
	protected override void HandleControllerConnected(DeviceDriverBase deviceDriver) {
		base.HandleControllerConnected(deviceDriver);
		RaiseAllocatedIndicesChanged();
	}

	protected override void HandleControllerDisconnected(DeviceDriverBase deviceDriver) {
		base.HandleControllerDisconnected(deviceDriver);
		RaiseAllocatedIndicesChanged();
	}
	#endregion

	#region IReportsAllocatedIndices
	int[] IReportsAllocatedIndices.AllocatedIndices {
		// Each read builds a new array from ControlledIndices.
		get { return ControlledIndices.ToArray(); }
	}

	public event EventHandler? AllocatedIndicesChanged;
	#endregion

	private void RaiseAllocatedIndicesChanged() {
		// Copying the delegate to a local means an unsubscribe between the null check and the call
		// cannot make it null.
		var handler = AllocatedIndicesChanged;
		if (handler != null) handler(this, EventArgs.Empty);
	}
}
