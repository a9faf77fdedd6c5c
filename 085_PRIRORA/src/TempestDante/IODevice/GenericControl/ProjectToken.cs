/*
 * LED component that lights once the current Dante device driver has been browsed. When the driver
 * is swapped, it moves its HasBeenBrowsedChanged subscription from the old driver to the new one,
 * and each such event calls Refresh.
 */
namespace TempestDante.IODevice.GenericControl;

using PRIRORA.IODevice.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.GenericControl;

internal sealed class ProjectToken : DeviceStatusAssignerFunction {

	public ProjectToken(FunctionId functionId) : base(functionId, DisplayAs.LedIndicator, LedValueEventArgs.Off) { }

	#region Device member

	protected override void HandleDeviceChanged(DanteDeviceDriver? oldDeviceDriver) {
		base.HandleDeviceChanged(oldDeviceDriver);

		// Detaching from the old driver stops that driver's events from refreshing this component,
		// and stops the old driver from holding a reference to it.
		if (oldDeviceDriver != null) oldDeviceDriver.HasBeenBrowsedChanged -= HandleHasBeenBrowsedChanged;

		var deviceDriver = DanteDeviceDriver;
		if (deviceDriver != null) deviceDriver.HasBeenBrowsedChanged += HandleHasBeenBrowsedChanged;
	}

	private void HandleHasBeenBrowsedChanged(object? sender, EventArgs e) {
		Refresh();
	}
	#endregion

	protected override void RefreshDisplays() {
		SendToDisplays(GetLedValue());
	}

	private LedValueEventArgs GetLedValue() {
		var deviceDriver = DanteDeviceDriver;
		// Having no driver and having a driver that is not yet browsed both show Off; only a
		// browsed driver shows On.
		if (deviceDriver == null) return LedValueEventArgs.Off;
		if (!deviceDriver.HasBeenBrowsed) return LedValueEventArgs.Off;
		return LedValueEventArgs.On;
	}

	public class ConfigService : IBuildsDeviceControlComponent {
		IDeviceControlComponent IBuildsDeviceControlComponent.Build(AssignerRegularity regularity, int index) {
			return new ProjectToken(new FunctionId(@"DeviceHasBeenBrowsed", regularity, index));
		}
	}
}
