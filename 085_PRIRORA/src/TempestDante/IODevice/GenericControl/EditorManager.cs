/*
 * Text display component that shows a device's manufacturer name, read from device status through
 * the VectorConverter base and starting from an empty text. The nested builder creates one
 * instance for each regularity and index, under the function name DeviceManufacturer.
 */
namespace TempestDante.IODevice.GenericControl;

using PRIRORA.IODevice.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.GenericControl;

internal sealed class EditorManager : VectorConverter {

	private static readonly TextValueEventArgs emptyText = new TextValueEventArgs(string.Empty);
	public EditorManager(FunctionId functionId) : base(functionId, DisplayAs.TextWithSharpSchemaBrackets, emptyText) {
	}

	protected override void RefreshDisplays() {
		var manufacturerName = GetManufacturerName();
		// A null name sends nothing, so the displays keep the last text they received.
		if (manufacturerName != null) SendToDisplays(new TextValueEventArgs(manufacturerName));
	}

	private string? GetManufacturerName() {
		return RemoveProcess(status => status.ManufacturerName);
	}

	#region Nested classes

	public class Stub : IBuildsDeviceControlComponent {
		IDeviceControlComponent IBuildsDeviceControlComponent.Build(AssignerRegularity regularity, int index) {
			return new EditorManager(new FunctionId(@"DeviceManufacturer", regularity, index));
		}
	}
	#endregion
}
