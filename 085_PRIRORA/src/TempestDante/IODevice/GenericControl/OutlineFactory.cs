/*
 * Text display component that shows a device's model name, read through the VectorConverter base
 * and starting from empty text; the nested builder makes instances keyed by regularity and index.
 */
namespace TempestDante.IODevice.GenericControl;

using PRIRORA.IODevice.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.GenericControl;

internal sealed class OutlineFactory : VectorConverter {

	/// <summary>
	/// This single empty-text value serves as the initial display for every instance.
	/// </summary>
	private static readonly TextValueEventArgs emptyText = new TextValueEventArgs(string.Empty);
	public OutlineFactory(FunctionId functionId) : base(functionId, DisplayAs.TextWithSharpSchemaBrackets, emptyText) {
	}

	protected override void RefreshDisplays() {
		var modelName = GetModelName();
		if (modelName != null) SendToDisplays(new TextValueEventArgs(modelName));
	}

	private string? GetModelName() {
		return RemoveProcess(status => status.ModelName);
	}

	public class DriveToken : IBuildsDeviceControlComponent {
		IDeviceControlComponent IBuildsDeviceControlComponent.Build(AssignerRegularity regularity, int index) {
			return new OutlineFactory(new FunctionId(@"DeviceModel", regularity, index));
		}
	}
}
